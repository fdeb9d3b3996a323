/*
 * Holds a roof component's mount-point port data on top of the shared component data and carries
 * it through change notification, serialization, cloning and deserialization under the one key
 * "MountPointPortData", which Serialize and the Activator must keep identical.
 */
using System;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products.HVAC.Components.Roof
{
	public abstract class
		Data : Components.Data		
	{
		#region MountPointPortData [Property]
		
		private PortData _mountPointPortData;
		
		public PortData
			MountPointPortData
		{
			get
			{
				return _mountPointPortData;
			}
			set
			{
				// The changed flag passed to SetValue is computed by reference inequality with the
				// stored port data.
				SetValue("MountPointPortData", value != _mountPointPortData, value, ref _mountPointPortData);
			}
		}
		
		#endregion

		public override void Serialize(ISerializationData data)
		{
			base.Serialize(data);

			data.AddReferenceType(_mountPointPortData, "MountPointPortData");
		}

		protected override object DoClone(object context)
		{
			Data clone = base.DoClone(context) as Data;

			// The port data is cloned with the same context instead of copying the reference into
			// the clone.
			clone._mountPointPortData = MountPointPortData.CloneWithContext(context);

			return clone;
		}
		
        public abstract class 
			Activator : Components.Data.Activator
		{
			public override void FillProperties(IDeserializationData data, object item)
			{
				// After the base fields are filled, the port data goes straight into the field,
				// bypassing SetValue and its change handling.
				base.FillProperties(data, item);

				(item as Data)._mountPointPortData = data.GetPropertyValue("MountPointPortData") as PortData;
			}
		}
	}
}
