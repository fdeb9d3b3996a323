/*
 * Base specification for direct evaporators that binds air and liquid flow data to four ports,
 * keeps an optional regulator product and a reversible flag, and keeps a per-context state value
 * on the flow connections. SetupPorts either only sets up owner ports or connects both flows,
 * seeds their evaporation state and makes each connection depend on the other. Later changes of
 * the state property are relayed to the connections between ports 0–1 and 2–3. Assigning a
 * regulator validates it and links its specification back to the owner, and state changes reported
 * from the regulator are copied into this object's dynamic properties. Changing IsReversible
 * clears the stored state for the default context and every context.
 */
#region Using Directives

using System.Collections.Generic;
using System.ComponentModel;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.DirectEvaporation;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;

#endregion

namespace LorsaRa.Products.HVAC.Components.DirectEvaporator 
{
	/// <summary>
	///		Specifies a direct evaporator object.
	/// </summary>
	public abstract class Specification : HVAC.Components.Specification,
		ISpecificationWithRegulator
	{

		#region Constructor

		protected Specification()
		{

		}

		#endregion

		/// <summary>
		///		Determines whether the specified regulator specification
		///		can be used with this specification.
		/// </summary>
		/// <param name="specification">Regulator specification.</param>
		/// <returns><see langword="true" /> if the regulator is usable.</returns>
		public abstract bool IsValidRegulator( ISpecificationBase specification );

		#region Properties

		#region Static Properties

		/// <summary>
		/// Each port context pairs a fixed GUID with a resource name; the order PortContexts yields
		/// them in fixes the port indices used by SetupPorts and DoOnPropertyChanged.
		/// </summary>
		public static readonly LorsaRa.Common.Contexts.MultiCultureContext<System.Guid>
					AirInputPortContext =
			new LorsaRa.Common.Contexts.MultiCultureContext<System.Guid>(
			new System.Guid("{1F3DCFDC-783C-4F54-A37A-CCA82BB157B0}")
			, new LorsaRa.Common.Collections.ResourceValue<string>("AirInputPort_Name"));

		public static readonly LorsaRa.Common.Contexts.MultiCultureContext<System.Guid>
					AirOutputPortContext =
			new LorsaRa.Common.Contexts.MultiCultureContext<System.Guid>(
			new System.Guid("{62EAB2D2-3436-4419-AB13-792CD1AFB908}")
			, new LorsaRa.Common.Collections.ResourceValue<string>("AirOutputPort_Name"));

		public static readonly LorsaRa.Common.Contexts.MultiCultureContext<System.Guid>
					LiquidInputPortContext =
			new LorsaRa.Common.Contexts.MultiCultureContext<System.Guid>(
			new System.Guid("{70CE6181-C52A-44DA-901A-AB3BFAE11ADC}")
			, new LorsaRa.Common.Collections.ResourceValue<string>("LiquidInputPort_Name"));

		public static readonly LorsaRa.Common.Contexts.MultiCultureContext<System.Guid>
					LiquidOutputPortContext =
			new LorsaRa.Common.Contexts.MultiCultureContext<System.Guid>(
			new System.Guid("{D3145832-D48D-426D-A222-958D602CCBAE}")
			, new LorsaRa.Common.Collections.ResourceValue<string>("LiquidOutputPort_Name"));

		public static LorsaRa.Common.PropertyDefinitions.IProperty
					IsReversibleProperty;

		/// <summary>
		/// Creates IsReversibleProperty as a sub-property of Product.SpecificationProperty and
		/// files its metadata under the settings group.
		/// </summary>
		static Specification()
		{
			IsReversibleProperty =
				Product.SpecificationProperty.SubProperty(
						LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>(
						"IsReversible",
						true,
						false,
						new ResourceValue<string>(
						"IsReversible")))
				;

			Metadata.Group[IsReversibleProperty.Metadata] =
				LorsaRa.Common.Properties.Resources.Group_Settings;
		}

		#endregion

		#region Non-Public Instance Properties

		#region Fields

			/// <summary>
			/// Changed through the Regulator setter so that validation and the link to the owner
			/// run.
			/// </summary>
			private Product _regulator;
			private bool _isReversible;

		#endregion

		#endregion

		#region Public Instance Properties

		/// <summary>
		///		Gets the name of this instance.
		/// </summary>
		/// <value>The name.</value>
		public override string
			Name
		{
			get
			{
				//metadata from resources
				return AlvoNor.Products.Properties.Resources.DirectEvaporator;
			}
		}

		/// <summary>
		/// The cast yields null when the base data has another type; ValidateData rejects data that
		/// is not Data.
		/// </summary>
		public new Data
			Data
		{
			get
			{
				return
					base.Data as Data;
			}
			set
			{
				base.Data = value;
			}
		}
		
		public Product
			Regulator
		{
			get
			{
				return _regulator;
			}
			set
			{
				// Assigning the same reference again returns before validation or any change
				// notification.
				if ( ReferenceEquals( value, _regulator ) )
				{
					return;
				}

				Regulators.ISpecification
					regulatorData = null;

				if ( value != null )
				{
					regulatorData =
						value.Specification as Regulators.ISpecification;
				}

				// Null clears the regulator without validation. A non-null product is passed to
				// IsValidRegulator with its specification cast to Regulators.ISpecification, which
				// is null if the specification has another type, and the subclass decides.
				if ( value != null && !
					IsValidRegulator( regulatorData ) )
				{
					throw new System.InvalidOperationException(
						"Regulator is not usable with this specification" );
				}

				SetValue<Product>(
					"Regulator", value, ref _regulator, true );
			}
		}
		
		public bool
			IsReversible
		{
			get
			{
				return _isReversible;
			}
			set
			{
				// Only an actual change of the bool is reported as a change.
				SetValue<bool>(
					"IsReversible",
					_isReversible != value,
					value,
					ref _isReversible,
					true );
			}
		}

		#endregion


		/// <summary>
		/// The regulator is written by reference and the flag as a value; the Activator reads both
		/// back, with IsReversible defaulting to false.
		/// </summary>
		public override void Serialize( ISerializationData data )
		{
			base.Serialize( data );

			data.AddReferenceType<Product>(
				_regulator, "Regulator" );

			data.AddValueType<bool>(
				_isReversible, "IsReversible" );
		}

		#endregion

		#region Protected Instance Methods

		/// <summary>
		/// Adds IsReversible to the properties shown as settings.
		/// </summary>
		public override IEnumerable<IProperty> SettingsProperties
		{
			get
			{
				return
					base.SettingsProperties
					.Concat( IsReversibleProperty )
					;
			}
		}

		/// <summary>
		///		Gets the collection of supported contexts for the specification.
		/// </summary>
		/// <value>The contexts.</value>
		protected override System.Collections.Generic.IEnumerable<MultiCultureContext<System.Guid>> PortContexts
		{
			get
			{
				// Yield order defines the indices: 0 air input, 1 air output, 2 liquid input, 3
				// liquid output.
				yield return AirInputPortContext;
				yield return AirOutputPortContext;
				yield return LiquidInputPortContext;
				yield return LiquidOutputPortContext;
			}
		}

		protected override void SetupPorts(
			IConnectionPort[] ports,
			bool ownerPorts )
		{
			// For owner ports the flows are only set up, with no connection created and no state
			// seeded.
			if ( ownerPorts )
			{
				LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(
					this, ports[0], ports[1], Data.Air );

				LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(
					this, ports[2], ports[3], Data.Liquid );
			}
			else
			{
				// Connects the air pair with the air inlet tag and the liquid pair with the direct
				// evaporation tag.
				Connection
					connection1 = LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts( this,
						ports[0], ports[1], Data.Air,
						Physics.Flows.Helper.AirInletFlowConditionTag ),

                    connection2 = LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts( this,
						ports[2], ports[3], Data.Liquid,
						Physics.Flows.Helper.DirectEvaporationConditionTag );

				// With contexts, each context's state is read and applied to both connections
				// under that context id; without contexts, a single state is applied with a null
				// context.
				if ( Contexts != null )
				{
					foreach ( IContext<string> context in Contexts )
					{
						var
							state = Physics.Flows.Helper.State( this, context.Id );

						Processor.SetDirectEvaporationState( 
							connection1, 
							context.Id,
							state );

						Processor.SetDirectEvaporationState(
							connection2,
							context.Id,
							state );
					}
				}
				else
				{
					var
						state =
							Physics.Flows.Helper.State( this );

					Processor.SetDirectEvaporationState(
							connection1,
							null,
							state );

					Processor.SetDirectEvaporationState(
							connection2,
							null,
							state );
				}

				// Mutual dependence lets a change on either flow reach the other.
				connection1.AddDependent( connection2 );
				connection2.AddDependent( connection1 );
			}
		}

		/// <summary>
		///		When overriden in a derived class, validates
		///		specified <paramref name="data" />.
		/// </summary>
		/// <param name="data">Data to validate.</param>
		/// <exception cref="ArgumentException"><paramref name="data" />
		/// is <see langword="null" />.</exception>
		/// <exception cref="InvalidCastException"><paramref name="data" />
		/// is not valid for this specification.</exception>
		protected override void ValidateData( object data )
		{
			base.ValidateData( data );

			// Throws unless data is a direct evaporator Data.
			ValidationHelper.ValidateArgument<Data>( data, "Data" );
		}

		/// <summary>
		///		When overridden in a derived class,
		///		called when the value of a property has changed.
		/// </summary>
		/// <param name="property">Changed property.</param>
		/// <param name="newValue">New value of the property.</param>
		/// <param name="oldValue">Old value of the property.</param>
		protected override void DoOnPropertyChanged(
			DynamicProperty property,
			object newValue,
			object oldValue )
		{
			base.DoOnPropertyChanged( property,
				newValue, oldValue );

			// Acts only when the default-context form of the changed property is the flow state
			// property and the new value is a double; the value goes to every connection between
			// the air ports and between the liquid ports, under the property's own context.
			if ( ReferenceEquals( 
				property.DefaultContextProperty, Physics.Flows.Helper.StateProperty ) &&
				(newValue is double) )
			{
				var
					ports = this.Ports;

				foreach ( var connection in 
					Common.Connections.Helper.ConnectionsBetweenPorts(
						ports[0], ports[1] ) )
				{
					Processor.SetDirectEvaporationState( connection, property.Context, ( double ) newValue );
				}
				foreach ( var connection in
					Common.Connections.Helper.ConnectionsBetweenPorts(
					ports[2], ports[3] ) )
				{
					Processor.SetDirectEvaporationState( connection, property.Context, ( double ) newValue );
				}
			}
		}

		protected override IProductAppearanceFactory 
			CreateSchemaSymbolFactory()
		{
			return new SchemaSymbolFactory( this );
		}

		protected override object DoClone(
			object context )
		{
			Specification 
				result = base.DoClone( context ) as Specification;

			// With the field cleared first, the setter compares against null, so a cloned
			// regulator passes through validation and linking rather than being skipped as
			// unchanged.
			result._regulator = null;
			result.Regulator =
				LorsaRa.Common.Helper.CloneOrDefault<Product>(
				Regulator, null );

			return result;
		}

		/// <summary>
		/// Unlinks the old regulator's specification from this product and points the new one's
		/// RegulatedProduct at Owner; both casts assume ISpecificationBase.
		/// </summary>
		protected virtual void OnRegulatorChanged( 
			Product oldValue, Product newValue )
		{
			if ( oldValue != null )
			{
				( oldValue.Specification as ISpecificationBase ).RegulatedProduct = null;
			}

			if ( newValue != null )
			{
				( newValue.Specification as ISpecificationBase ).RegulatedProduct = this.Owner;
			}
		}

		protected override void DoOnPropertyChanged(
			string propertyName,
			object newValue = null,
			object oldValue = null )
		{
			if ( propertyName == "Regulator" )
			{
				OnRegulatorChanged( oldValue as Product, newValue as Product );
			}
			else if ( propertyName == "IsReversible" )
			{
				// A new reversible setting invalidates stored state, so the default value and the
				// value for each context id are cleared.
				DP.ClearValue( Physics.Flows.Helper.StateProperty );

				if ( Contexts != null )
				{
					
					foreach ( IContext<string> item in this.Contexts )
					{
						DP.ClearValue( Physics.Flows.Helper.StateProperty.ForContext(
							item.Id) );
					}
				}
			}

			// The base handler runs after the regulator link or the state clearing is done.
			base.DoOnPropertyChanged( propertyName, newValue, oldValue );
		}

		protected override void DoOnPropertyChanged(
			System.ComponentModel.PropertyChangedEventArgs e )
		{
			base.DoOnPropertyChanged( e );

			string
				name = e.PropertyName;

			// A change event without a property name is ignored.
			if ( name == null )
			{
				return;
			}

			// Unwraps two levels of nested arguments to reach the regulator specification's
			// dynamic property change, and copies a double new value into this object's dynamic
			// properties under the same property.
			if ( name.StartsWith( "Regulator.Specification.State" ) )
			{
				var
					arguments = e.SubArguments().SubArguments() as Common.Collections.DynamicProperties.
					PropertyChangedEventArgs;

				if ( arguments.NewValue is double )
				{
					DP[arguments.Property] = (double) arguments.NewValue;
				}
			}
		}

		/// <summary>
		/// Regulator and IsReversible always require a set; other names defer to the base.
		/// </summary>
		protected override bool IsSetRequired(  
			System.EventArgs args,
			string propertyName )
		{
			bool
				result = false;

			if ( propertyName == "Regulator" )
			{
				result = true;
			}
			else if ( propertyName == "IsReversible" )
			{
				result = true;
			}



			return result || base.IsSetRequired( args, propertyName );
		}

		/// <summary>
		/// Runs only with both contexts and an owner. Without a regulator, each context gets the
		/// full input power; with one, it is scaled by the regulator's state for that context, e.g.
		/// input power 2000 and state 0.5 give 1000.
		/// </summary>
		protected virtual void UpdateImmediateInputPower()
		{
			if ( Contexts != null && Owner != null )
			{
				var
					inputPower = Helper.InputPower( Owner );

				if ( Regulator == null )
				{
					foreach ( IContext<string> context in Contexts )
					{
						Owner.DP[Helper.ImmediateInputPowerProperty.ForContext(
							context.Id )] = inputPower;
					}
				}
				else
				{
					foreach ( IContext<string> context in Contexts )
					{
						var
							state = Physics.Flows.Helper.State( Regulator.Specification, context.Id );

						Owner.DP[Helper.ImmediateInputPowerProperty.ForContext(
							context.Id )] = inputPower*state;
					}
				}
			}
		}

		/// <summary>
		///		Sets the contexts.
		/// </summary>
		/// <param name="contexts">new contexts.</param>
		protected override void SetContexts( IContext<string>[] contexts )
		{
			// Base runs first so Contexts holds the new contexts when input power is recomputed.
			base.SetContexts( contexts );

			UpdateImmediateInputPower();
		}

		#endregion

		/// <summary>
		///		Activator for <see cref="Specification" />.
		/// </summary>
		public new abstract class Activator :
			LorsaRa.Products.Specifications.ContextualSpecification.Activator
		{
			public override void FillProperties(
				IDeserializationData data,
				object item )
			{
				// Regulator goes through its setter, so it is validated and linked; IsReversible
				// is written straight to the field, defaults to false and raises no change
				// handling.
				base.FillProperties( data, item );

				( item as Specification ).Regulator =
					data.GetPropertyValue( "Regulator" ) as Product;

				( item as Specification )._isReversible =
					data.GetPropertyValue<bool>( "IsReversible", false );
			}
		}
	}
}
