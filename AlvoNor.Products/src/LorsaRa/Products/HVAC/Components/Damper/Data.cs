#region Using Directives

using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using PortData = LorsaRa.Products.Specifications.PortData;

#endregion


namespace LorsaRa.Products.HVAC.Components.Damper
{
	/// <summary>
	///		Data for a damper.
	/// </summary>
	public abstract class Data : HVAC.Components.Data
	{
		#region Properties

		#region Static Properties

		/// <summary>
		/// Only Air is listed as an available property; ShaftPortData is still serialized, cloned
		/// and restored.
		/// </summary>
		public static readonly LorsaRa.Common.PropertyDefinitions.IProperty AirProperty = 
			LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("Air", false, false, new LorsaRa.Common.Collections.ResourceValue<string>("Air_Name"));

		#endregion

		#region Non-Public Instance Properties

		#region Fields

			/// <summary>
			/// Pressure data for the damper's air path, plus separate port data for the shaft.
			/// </summary>
			private PressureData _air;
			private PortData _shaftPortData;
		
		#endregion

		#endregion

		#region Public Instance Properties

		/// <summary>
		///		Gets or sets the air.
		/// </summary>
		/// <value>The air.</value>
		public PressureData
                    Air
		{
			get { return _air; }
			set
			{
				// Assigning the same reference raises no change notification.
				SetValue<PressureData>( 
					"Air", !ReferenceEquals( value, _air ), value, ref _air, false );
			}
		}
	
		public PortData ShaftPortData
		{
			get { return _shaftPortData; }
			set
			{
				SetValue<PortData>(
					"ShaftPortData", !ReferenceEquals(value, _shaftPortData), value, ref _shaftPortData, false);
			}
		}

		#endregion

		#endregion

		/// <summary>
		///		Gets the available properties for this instance.
		/// </summary>
		/// <value>The available properties.</value>
		public override System.Collections.Generic.IEnumerable<IProperty>
			AvailableProperties
		{
			get
			{
				return base.AvailableProperties.Concat(
					AirProperty);
			}
		}

		/// <summary>
		///		Performs the serialization.
		/// </summary>
		/// <param name="data">Serialization data.</param>
		/// <remarks>
		///		Before calling this method, other serialization services (like
		///		incrementing <see cref="ISerializationData.Level" />)
		///		may have been invoked for <paramref name="data" />.
		/// </remarks>
		public override void Serialize( ISerializationData data )
		{
			base.Serialize( data );

            // Both members are written as references, so data shared elsewhere keeps its identity.
            data.AddReferenceType<PressureData>(
				_air, "Air" );

            data.AddReferenceType<PortData>(
				_shaftPortData, "ShaftPortData");
		}
		
		protected override object DoClone( object context )
		{
			Data result = base.DoClone( context ) as Data;

			// Cloned with the caller's context so shared instances remain shared in the copy.
			result._air = LorsaRa.Common.Helper.CloneWithContext(
				Air, context );

			result._shaftPortData = LorsaRa.Common.Helper.CloneWithContext(
				ShaftPortData, context);

			return result;
		}
		
		/// <summary>
		///		Activator for <see cref="Data" />.
		/// </summary>
		public new abstract class Activator : HVAC.Components.Data.Activator
		{
			/// <summary>
			///		Fills the instance properties with values from
			///		<paramref name="data" />.
			/// </summary>
			/// <param name="data">Data for creation.</param>
			/// <param name="item">Item to activate.</param>
			public override void FillProperties(
				IDeserializationData data,
				object item )
			{
				base.FillProperties( data, item );

				( item as Data )._air = data.GetPropertyValue(
					"Air" ) as PressureData;

				(item as Data)._shaftPortData = data.GetPropertyValue(
					"ShaftPortData") as PortData;
			}
		}
	}
}
