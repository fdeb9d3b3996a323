/*
 * Adds an Air pressure data property to the shared component data, registers it once as a property
 * definition with metadata, lists it among the available properties and carries it through
 * serialization, cloning and deserialization under the key "Air".
 */
using System;
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;

namespace LorsaRa.Products.HVAC.Components.Silencer
{
	public abstract class
		Data : Components.Data
	{
		#region Air [Property]
	
		public static readonly IProperty AirProperty;

		static Data()
		{
			// The static constructor runs once, before the first instance is created or
			// AirProperty is read, so the definition and its metadata flags are ready for
			// AvailableProperties.
			IProperty property = AirProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("Air", true, false, null);

			LorsaRa.Common.Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnlyValue[property.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = false;
			LorsaRa.Common.Metadata.Name[property.Metadata] = LorsaRa.Common.Properties.Resources.Air_Name;
		}
	
		private PressureData _air;
		
		public PressureData 
			Air
		{ 
			get 
			{
				return _air;
			}
			set 
			{
				SetValue("Air", value != _air, value, ref _air);
			}
		}
		#endregion

		public override IEnumerable<IProperty> AvailableProperties
		{
			get
			{
				// Air is appended after all of the base properties.
				return base.AvailableProperties.Concat(AirProperty);
			}
		}

		public override void Serialize(ISerializationData data)
		{
			base.Serialize(data);

			data.AddReferenceType(_air, "Air");
		}

		protected override object DoClone(object context)
		{
			Data clone = base.DoClone(context) as Data;

			// Air is cloned with the same context instead of the clone sharing the reference.
			clone._air = _air.CloneWithContext(context);

			return clone;
		}

		public abstract class Activator : Components.Data.Activator
		{
			public override void FillProperties(IDeserializationData data, object item)
			{
				base.FillProperties(data, item);

				(item as Data)._air = data.GetPropertyValue("Air") as PressureData;
			}
		}
	}
}
