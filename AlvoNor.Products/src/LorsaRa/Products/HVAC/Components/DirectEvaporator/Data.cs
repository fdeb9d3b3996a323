#region Using Directives

using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

#endregion

namespace LorsaRa.Products.HVAC.Components.DirectEvaporator 
{
	/// <summary>
	/// Base data for a direct evaporator: one air connection with pressure data and one liquid
	/// connection.
	/// </summary>
	public abstract class Data : HVAC.Components.Data
	{
		#region Properties

		#region Static Properties

		public static readonly IProperty AirProperty = 
			LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>( "Air", false, false, new ResourceValue<string>( "Air_Name" ) );

		public static readonly IProperty LiquidProperty =
			LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>( "Liquid", false, false, new ResourceValue<string>( "Water_Name" ) );
		#endregion

		#region Non-Public Instance Properties

		#region Fields

			private AirData _air;

			private ConnectionData _liquid;

		#endregion

		#endregion

		#region Public Instance Properties

		/// <summary>
		///		Gets or sets the air.
		/// </summary>
		/// <value>The air.</value>
		public AirData
			Air
		{
			get { return _air; }
			set
			{
				// The change only takes effect when a different instance is assigned; assigning
				// the same reference raises no change.
				SetValue<AirData>( 
					"Air", !ReferenceEquals( value, _air ), value, ref _air, false );
			}
		}

		/// <summary>
		///		Gets or sets the liquid.
		/// </summary>
		/// <value>The liquid.</value>
		public ConnectionData
			Liquid
		{
			get { return _liquid; }
			set
			{
				SetValue<ConnectionData>(
					"Liquid", !ReferenceEquals( value, _liquid ), value, ref _liquid, false );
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
					AirProperty,
					LiquidProperty );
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

            // Both connections are written as references, so connection data shared across the
            // model keeps its identity.
            data.AddReferenceType<AirData>(
				_air, "Air" );

            data.AddReferenceType<ConnectionData>(
				_liquid, "Liquid");
		}
		
		protected override object DoClone( object context )
		{
			Data result = base.DoClone( context ) as Data;

			// Both members are cloned with the caller's context so that shared references in the
			// source map to shared clones.
			result._air = LorsaRa.Common.Helper.CloneWithContext(
				Air, context );

			result._liquid = LorsaRa.Common.Helper.CloneWithContext(
				Liquid, context );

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
					"Air" ) as AirData;

				( item as Data )._liquid = data.GetPropertyValue(
					"Liquid" ) as ConnectionData;
			}
		}
	}
}
