#region Using Directives

using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Characteristics.DirectEvaporation;
using LorsaRa.Products.Specifications.Flows;

#endregion

namespace LorsaRa.Products.HVAC.Components.DirectEvaporator 
{
	#region Using Directives

	using Characteristic = Physics.Flows.Characteristics.DirectEvaporation.ICharacteristic;

	#endregion

	/// <summary>
	/// Pressure data for the evaporator's air side, adding an optional direct evaporation
	/// characteristic to what the base class already holds.
	/// </summary>
	public class AirData : PressureData
	{
		#region Properties

		#region Static Properties

		public static readonly IProperty CharacteristicProperty = 
			LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<AirData>(
				"Characteristic", false, false, new ResourceValue<string>( "Characteristic" ) );

		#endregion

		#region Non-Public Instance Properties

		#region Fields

			/// <summary>
			/// May be null; while null, no direct evaporation processor is added to the flow.
			/// </summary>
			private Characteristic _characteristic;

		#endregion

		#endregion

		#region Public Instance Properties

		/// <summary>
		///		Gets or sets the characteristic.
		/// </summary>
		/// <value>The characteristic.</value>
		public LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.ICharacteristic
			Characteristic
		{
			get { return _characteristic; }
			set { _characteristic = value; }
		}

		#endregion

		#endregion

		/// <summary>
		///		Gets the flow processor members (if any).
		/// </summary>
		/// <value>Flow processor member instance.</value>
		public override System.Collections.Generic.IEnumerable<Physics.Flows.Connections.IFlowProcessor>
			Processors
		{
			get
			{
				// Without a characteristic only the base processors apply; with one, a processor
				// built from it is appended after them.
				if ( Characteristic != null )
				{
					return base.Processors.Concat(
						new Physics.Flows.Connections.IFlowProcessor[]
					{
						new Physics.Flows.Characteristics.DirectEvaporation.Processor( Characteristic )
					} );
				}
			
				return base.Processors;
			}
		}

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
					CharacteristicProperty );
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

			// Stored as a reference, so a characteristic shared with other objects is written once
			// rather than copied into this node.
			data.Add( _characteristic,
				"Characteristic",
				SerializationType.Reference );
		}

		protected override object DoClone(
			object context )
		{
			// The characteristic is cloned through the same context as the rest of the graph, so a
			// characteristic shared by several objects stays shared in the copy.
			AirData result = base.DoClone( context ) as AirData;

			result._characteristic = LorsaRa.Common.Helper.CloneWithContext(
				Characteristic, context );

			return result;
		}

		/// <summary>
		///		Activator for <see cref="AirData" />.
		/// </summary>
		public new class Activator : PressureData.Activator
		{
			public override object CreateObject(
				IDeserializationData data )
			{
				return new AirData();
			}
			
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

				( item as AirData )._characteristic = data.GetPropertyValue(
						"Characteristic" ) as Characteristic;
			}
		}
	}
}
