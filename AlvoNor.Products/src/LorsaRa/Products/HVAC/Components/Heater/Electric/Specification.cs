/*
 * Specifies an electric heater with an air input and output and an optional regulator product. The
 * Regulator setter checks the regulator's specification through IsValidRegulator. The string-based
 * DoOnPropertyChanged then unlinks the old regulator and links the new one to this owner through
 * RegulatedProduct. Port setup feeds the owner's input power into a formula heating characteristic
 * and sets the electric heating state for each context. Immediate input power per context is the
 * owner's input power times a state, taken from the regulator when one is set. It is recomputed
 * when contexts, the owner's input power or the regulator's state change.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.Properties;
using System;
using System.Linq;

namespace LorsaRa.Products.HVAC.Components.Heater.Electric
{
    public abstract class Specification : LorsaRa.Products.HVAC.Components.Specification, ISpecificationWithRegulator
    {
        public static readonly MultiCultureContext<Guid> AirInputPortContext = new LorsaRa.Common.Contexts.MultiCultureContext<Guid>(new System.Guid(0x7dc3f58c, 0x6619, 0x4264, 0x9d, 0x9f, 0xb3, 0x0e, 0xd6, 0xd7, 0x6a, 0x2f), new ResourceValue<string>("AirInputPort_Name"));
        public static readonly MultiCultureContext<Guid> AirOutputPortContext = new MultiCultureContext<Guid>(new System.Guid(0x981db404, 0xed00, 0x43a4, 0xbb, 0xd9, 0x24, 0x18, 0x5d, 0x64, 0x7b, 0x69), new ResourceValue<string>("AirOutputPort_Name"));
        /// <summary>
        /// Restores the regulator by the key Serialize wrote. Because the value is assigned through
        /// the Regulator property, it goes through the same validation as any other assignment.
        /// </summary>
        public abstract class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            #region IXmlRoot Members

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                (item as Specification).Regulator = data.GetPropertyValue("Regulator") as Product;
            }

            #endregion IXmlRoot Members
        }

        #region Overrides of Object

        public override string Name
        {
            get => Resources.ElectricHeater;
        }

        #endregion Overrides of Object

        #region ISpecificationWithRegulator

        /// <summary>
        /// Backing field for Regulator; DoClone clears it so the clone's copy goes through the
        /// setter.
        /// </summary>
        private Product _regulator;

        /// <summary>
        /// A non-null regulator whose specification is not a Regulators.ISpecification reaches this
        /// method as null.
        /// </summary>
        public abstract bool IsValidRegulator(ISpecificationBase specification);

        #endregion ISpecificationWithRegulator

        #region IOwnerWritable<Product>

        public new Data Data
        {
            get => base.Data as Data;
            set => base.Data = value;
        }

        public Product Regulator
        {
            get { return _regulator; }
            set
            {
                // Assigning the current regulator again returns early, so neither validation nor
                // SetValue runs.
                if (value == _regulator)
                {
                    return;
                }

                Regulators.ISpecification specification = null;

                if (value != null)
                {
                    specification = value.Specification as Regulators.ISpecification;
                }

                // Clearing the regulator with null is always accepted. A non-null value that fails
                // IsValidRegulator throws and leaves _regulator unchanged.
                if (value != null && !IsValidRegulator(specification))
                {
                    throw new InvalidOperationException("Regulator is not usable with this specification");
                }

                SetValue(nameof(Regulator), value, ref _regulator);
            }
        }

        #endregion IOwnerWritable<Product>

        #region IPersistable

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddReferenceType(_regulator, nameof(Regulator));
        }

        #endregion IPersistable

        #region Abstract member overrides

        protected override System.Collections.Generic.IEnumerable<MultiCultureContext<System.Guid>> PortContexts
        {
            get
            {
                yield return Specification.AirInputPortContext;
                yield return Specification.AirOutputPortContext;
            }
        }

        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            // The formula characteristic's power is refreshed from the owner's input power before
            // the ports are set up.
            if (Data.Air.HeatingCharacteristic is FormulaCharacteristic)
            {
                (Data.Air.HeatingCharacteristic as FormulaCharacteristic).Power = Owner.Value<double>(Helper.InputPowerProperty);
            }

            if (ownerPorts)
            {
                Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], this.Data.Air);
            }
            else
            {
                var connection = Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], this.Data.Air,
                    Physics.Flows.Helper.AirInletFlowConditionTag);

                // With contexts, the heating state is set for each context id from this
                // specification's own state. Without them, a single state is set with a null
                // context.
                if (Contexts != null)
                {
                    foreach (var c in Contexts)
                    {
                        Processor.SetElectricHeatingState(connection, c.Id,
                            Physics.Flows.Helper.State(this, c.Id));
                    }
                }
                else
                {
                    Processor.SetElectricHeatingState(connection, null,
                       Physics.Flows.Helper.State(this, null));
                }
            }
        }

        protected override void ValidateData(object data)
        {
            base.ValidateData(data);

            data.ValidateArgument<Data>(nameof(Data));
        }

        protected override void DoOnPropertyChanged(DynamicProperty property, object newValue,
            object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            if (property.DefaultContextProperty == Physics.Flows.Helper.StateProperty)
            {
                // As in SetupPorts, the new state must be a boxed double, and the first port must
                // already have an input connection, or First throws.
                Processor.SetElectricHeatingState(Ports[0].InputConnections.First(), property.Context, (double)newValue);
            }
        }

        protected override void DoOnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.DoOnPropertyChanged(e);

            var property = e.PropertyName;

            if (property == null)
            {
                return;
            }

            // This branch matches any change under the regulator's specification state. The event
            // arguments are unwrapped two levels to reach the dynamic property change inside it.
            if (property.StartsWith("Regulator.Specification.State"))
            {
                var eArgs = e.SubArguments().SubArguments() as DynamicProperties.PropertyChangedEventArgs;

                // The regulator's new state is mirrored into this specification's own dynamic
                // properties under the same property.
                DP[eArgs.Property] = eArgs.NewValue;

                var value = Owner[Helper.InputPowerProperty];

                // If the owner's input power is unset or not a double, the immediate power for
                // that context is left as it was.
                if (value is double)
                {
                    // The input power is multiplied by the new state, read through AsOrValue with
                    // 1.0 as its fallback. For an input power of 3000 and a state of 0.5, the
                    // context gets 1500.
                    var regulatedPower = (double)value * eArgs.NewValue.AsOrValue(1.0);

                    Owner[Helper.ImmediateInputPowerProperty.ForContext(eArgs.Property.Context)] = regulatedPower;
                }
            }
            else if (property == "Owner.InputPower")
            {
                // Data or Air may be null at this point, so the formula power is updated only when
                // both exist and the characteristic is a formula.
                if ((Data != null) && (Data.Air != null) &&
                    (Data.Air.HeatingCharacteristic is FormulaCharacteristic))
                {
                    (Data.Air.HeatingCharacteristic as FormulaCharacteristic).Power = Helper.InputPower(Owner);
                }

                // This runs whatever the characteristic is, so immediate power follows the new
                // input power in every context.
                UpdateImmediateInputPower();
            }
        }

        protected virtual void OnRegulatorChanged(Product oldValue, Product newValue)
        {
            // The old regulator is released before the new one is bound to this owner. Either may
            // be null when a regulator is first set or cleared.
            if (oldValue != null)
            {
                (oldValue.Specification as ISpecificationBase).RegulatedProduct = null;
            }

            if (newValue != null)
            {
                (newValue.Specification as ISpecificationBase).RegulatedProduct = Owner;
            }
        }

        protected override bool IsSetRequired(System.EventArgs args, string propertyName)
        {
            var result = false;

            // Regulator always reports true, whatever the base decides. Other names defer to the
            // base.
            if (propertyName == "Regulator")
            {
                result = true;
            }

            return result || base.IsSetRequired(args, propertyName);
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return new SchemaSymbolFactory(this);
        }

        protected override object DoClone(object context)
        {
            var result = base.DoClone(context) as Specification;

            // The clone never shares the regulator instance; it gets its own copy or none, set
            // through the property so the clone hears its copy's state changes.
            result._regulator = null;

            if (this._regulator != null)
            {
                // The copy goes through IsValidRegulator like any assignment, so cloning throws if
                // the copy's specification does not pass.
                result.Regulator = this._regulator.Clone();
            }

            return result;
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null,
            object oldValue = null)
        {
            // The regulator links are switched before the base handler runs.
            if (propertyName == "Regulator")
            {
                OnRegulatorChanged(oldValue as Product, newValue as Product);
            }

            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
        }

        #endregion Abstract member overrides

        #region Members

        protected virtual void UpdateImmediateInputPower()
        {
            // Nothing is written while there are no contexts or no owner. SetContexts calls this
            // method again after the contexts are stored.
            if (Contexts != null && Owner != null)
            {
                var power = Helper.InputPower(Owner);

                // Without a regulator, every context gets the full input power.
                if (Regulator == null)
                {
                    foreach (var c in Contexts)
                    {
                        Owner[Helper.ImmediateInputPowerProperty.ForContext(c.Id)] = power;
                    }
                }
                else
                {
                    var regulator = Regulator.Specification;

                    foreach (var c in Contexts)
                    {
                        // Each context uses the regulator's state for that context as its factor.
                        // For example, an input power of 2000 with a regulator state of 0.25 gives
                        // 500.
                        var value = Physics.Flows.Helper.State(regulator, c.Id);

                        Owner[Helper.ImmediateInputPowerProperty.ForContext(c.Id)] =
                        power * value;
                    }
                }
            }
        }

        protected override void SetContexts(IContext<string>[] contexts)
        {
            // The base stores the contexts first, so the update below iterates the new list.
            base.SetContexts(contexts);

            UpdateImmediateInputPower();
        }

        #endregion Members
    }
}
