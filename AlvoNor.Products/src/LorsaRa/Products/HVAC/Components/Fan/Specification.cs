/*
 * Defines the fan specification. It wires the air input and output ports to the fan's air data,
 * pushes pressure and noise states for each context onto the connection, and links an optional
 * regulator product. The noise state is the owner's immediate revolutions divided by
 * Helper.Revolutions of the owner, and it is recomputed whenever ImmediateRevolutions changes on
 * the owner. Changes to the regulator's state arrive as nested property-change events and are
 * copied into this specification's dynamic properties. Assigning Regulator, cloning and activation
 * all go through OnRegulatorChanged, which points the regulator's specification back at this fan's
 * owner.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Noises;
using LorsaRa.Physics.Noises.Characteristics;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using System;
using System.Collections.Generic;
using System.Linq;
using ResourcesProducts = AlvoNor.Products.Properties.Resources;
using ResourcesCommon = LorsaRa.Common.Properties.Resources;
using StatePressures = LorsaRa.Physics.Flows.Characteristics.Pressure;
using StateNoises = LorsaRa.Physics.Noises.Characteristics;
using FlowsHelper = LorsaRa.Physics.Flows.Helper;
using NoisesHelper = LorsaRa.Physics.Noises.Helper;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;

namespace LorsaRa.Products.HVAC.Components.Fan
{
    public abstract class Specification : Components.Specification, ISpecificationWithRegulator
    {
        /// <summary>
        /// Fixed identifiers for the two port contexts. PortContexts yields the input first, and
        /// SetupPorts relies on that order when it treats ports[0] as the input and ports[1] as the
        /// output.
        /// </summary>
        public static readonly MultiCultureContext<Guid> AirInputPortContext = new MultiCultureContext<Guid>(new Guid("{A9B1E305-D0AE-4046-8A28-BC9E632EEB39}"),
            new ResourceValue<string>("AirInputPort_Name"));
        public static readonly MultiCultureContext<Guid> AirOutputPortContext = new MultiCultureContext<Guid>(new Guid("{885DAC83-AC65-43A6-A46D-76B473A60BCC}"),
            new ResourceValue<string>("AirOutputPort_Name"));

        #region Regulator
        public static readonly IProperty RegulatorProperty;
        public static readonly IProperty ProductRegulatorProperty;
        #endregion

        /// <summary>
        /// Registers Regulator in the settings group and wraps it as a sub-property of the
        /// product's specification; that sub-property is what SettingsProperties exposes.
        /// </summary>
        static Specification()
        {
            var regulatorProperty = PropertyHelper.PropertyOf<Specification>(nameof(Regulator), false, false, new ResourceValue<string>("Regulator"));
            RegulatorProperty = regulatorProperty;
            Metadata.Group[regulatorProperty.Metadata] = ResourcesCommon.Group_Settings;
            ProductRegulatorProperty = PropertyHelper.SubProperty(Product.SpecificationProperty, RegulatorProperty);
        }

        public abstract Boolean IsValidRegulator(ISpecificationBase specification);

        public override String Name
        {
            get => ResourcesProducts.Fan;
        }

        public new Data Data
        {
            get => base.Data as Data;
            set => base.Data = value;
        }

        public override IEnumerable<IProperty> SettingsProperties => base.SettingsProperties.Concat(ProductRegulatorProperty);

        #region Regulator
        private Product _regulator = null;
        public Product Regulator
        {
            get => _regulator;
            set => SetValue(nameof(Regulator), value != _regulator, value, ref _regulator, true);
        }
        #endregion Regulator

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddReferenceType<Product>(_regulator, "Regulator");
        }

        public override void OnActivated(IReader reader)
        {
            base.OnActivated(reader);
            // Treats the loaded regulator as newly attached, so its specification's
            // RegulatedProduct is set to this owner.
            OnRegulatorChanged(null, Regulator);
        }

        protected override bool DataIsValid
        {
            get
            {
                if (!base.DataIsValid) return false;
                var data = Data;
                // Valid data needs air data with both input and output port data, because
                // SetupPorts and the schema symbol factory dereference them.
                if (data.Air == null) return false;
                return (data.Air.InputPortData != null) &&
                       (data.Air.OutputPortData != null);
            }
        }

        protected override void DoOnPropertyChanged(String propertyName, Object newValue = null, Object oldValue = null)
        {
            if (propertyName == nameof(Regulator))
            {
                // The regulator link is updated before the base handlers run.
                OnRegulatorChanged(oldValue as Product, newValue as Product);
            }
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
        }

        protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            get
            {
                yield return AirInputPortContext;
                yield return AirOutputPortContext;
            }
        }

        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            if (ownerPorts)
            {
                // Only the other branch creates a connection and applies pressure and noise
                // states.
                this.SetupPorts(ports[0], ports[1], Data.Air);
            }
            else
            {
                var connection = this.SetupAndConnectPorts(ports[0], ports[1], Data.Air, FlowsHelper.AirInletFlowConditionTag);

                if (Contexts != null)
                {
                    // When fan revolutions are zero, no noise state is set at all. Otherwise each
                    // context's noise state is immediate revolutions divided by fan revolutions,
                    // e.g. 900 / 1200 = 0.75. It stays 1.0 when the immediate value is zero.
                    Double fanRevolutions = Helper.Revolutions(Owner);
                    foreach (var context in Contexts)
                    {
                        connection.SetPressureState(context.Id, this.State(context.Id));

                        if (fanRevolutions != 0.0)
                        {
                            Double state = 1.0;
                            Double immediateRevolutions = (Double)Helper.ImmediateRevolutions(base.Owner, context.Id);
                            if (immediateRevolutions != 0.0)
                            {
                                state = (Double)immediateRevolutions / fanRevolutions;
                            }
                            StateNoises.Processor.SetNoiseState(connection, context.Id, state);
                        }
                    }
                }
                else
                {
                    // Without contexts, the noise state starts as the pressure state. If immediate
                    // revolutions are zero, the pressure state is passed to the noise processor
                    // instead of 1.0.
                    Double state = this.State(null);
                    connection.SetPressureState(null, state);

                    Double fanRevolutions = Helper.Revolutions(Owner);
                    if (fanRevolutions != 0.0)
                    {
                        Double immediateRevolutions = (Double)Helper.ImmediateRevolutions(base.Owner, null);
                        if (immediateRevolutions != 0.0)
                        {
                            state = (Double)immediateRevolutions / fanRevolutions;
                        }
                        StateNoises.Processor.SetNoiseState(connection, null, state);
                    }
                }
            }
        }

        protected override void ValidateData(Object data)
        {
            base.ValidateData(data);
            ValidationHelper.ValidateArgument<Data>(data, nameof(Data), true);
        }

        protected override void DoOnPropertyChanged(DynamicProperty property, Object newValue, Object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            if (property.DefaultContextProperty == FlowsHelper.StateProperty)
            {
                // A change of the State dynamic property is pushed to the first input connection
                // of the input port. First throws if that port has no input connection.
                Ports[0].InputConnections.First().SetPressureState(property.Context, (double)newValue);
            }
        }

        protected override void DoOnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.DoOnPropertyChanged(e);

            var name = e.PropertyName();

            if (name == null) return;

            // Regulator state changes arrive two levels deep (the regulator, then its
            // specification). The inner event is unwrapped twice and its value is copied into the
            // same dynamic property here.
            if (name.StartsWith($"{nameof(Regulator)}.{nameof(Specification)}.State"))
            {
                var pce = e.SubArguments().SubArguments() as LorsaRa.Common.Collections.DynamicProperties.PropertyChangedEventArgs;
                DP[pce.Property] = pce.NewValue;
            }
            else if (name.StartsWith($"{nameof(Owner)}.ImmediateRevolutions"))
            {
                // Owner revolution changes arrive one level deep. The new immediate value is
                // divided by the fan revolutions, or 1.0 is used when those are zero. The result
                // is applied for the changed property's context.
                var pce = e.SubArguments() as LorsaRa.Common.Collections.DynamicProperties.PropertyChangedEventArgs;
                var revolutions = Helper.Revolutions(Owner);
                Double state = 1.0;
                if (revolutions != 0.0)
                {
                    state = (Double)pce.NewValue / revolutions;
                }    
                StateNoises.Processor.SetNoiseState(Ports[0].InputConnections.First(), pce.Property.Context, state);
            }
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory() => new SchemaSymbolFactory(this);

        /// <summary>
        /// The non-short-circuit | runs the ambience-noise update even when the base reports no
        /// change, and returns true if either step did.
        /// </summary>
        protected override Boolean SetToOwner(Boolean updateAppearances) => base.SetToOwner(updateAppearances) | NoisesHelper.SetAmbienceNoiseCharacteristic(Owner, Data?.AmbienceNoise);

        protected override Object DoClone(Object context)
        {
            var clone = base.DoClone(context) as Specification;
            // Clearing the field first makes the setter compare the cloned regulator against null,
            // so a non-null clone counts as a change.
            clone._regulator = null;
            clone.Regulator = LorsaRa.Common.Helper.CloneOrDefault<Product>(Regulator, null);
            return clone;
        }

        protected virtual void OnRegulatorChanged(Product oldValue, Product newValue)
        {
            // Detaches the old regulator and points the new one at this owner; either one may be
            // null.
            if (oldValue != null)
                (oldValue.Specification as ISpecificationBase).RegulatedProduct = null;
            if (newValue != null)
                (newValue.Specification as ISpecificationBase).RegulatedProduct = Owner;
        }

        protected override Boolean IsSetRequired(EventArgs args, String propertyName)
        {
            var result = false;
            // A regulator change always requires setting to the owner, whatever the base decides.
            if (propertyName == nameof(Regulator))
            {
                result = true;
            }
            return result || base.IsSetRequired(args, propertyName);
        }


        #region Nested types
        public new abstract class Activator : ContextualSpecification.Activator
        {
            public override void FillProperties(IDeserializationData data, Object item)
            {
                // This assigns through the Regulator setter rather than writing the field
                // directly.
                base.FillProperties(data, item);
                (item as Specification).Regulator = data.GetPropertyValue("Regulator") as Product;
            }
        }
        #endregion

    }
}
