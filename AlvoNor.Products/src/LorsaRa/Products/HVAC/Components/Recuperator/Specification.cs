/*
 * Describes a component with two air streams, inlet and exhaust, each passing through a pair of
 * ports. SetupPorts binds ports 0 and 1 to the inlet data and ports 2 and 3 to the exhaust data.
 * For non-owner ports it also connects each pair and makes the two connections depend on each
 * other; in both cases it marks all four ports as not transformable. A per-context state follows
 * the bypass setting: EnsureRecuperationState runs after contexts are set and after setting to the
 * owner. A change of the state property is pushed to the recuperation processors of both streams.
 * HasBypass and UnitHasMixingOrCirculation are written as values and read back by the Activator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Properties;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using DynamicProperty = LorsaRa.Common.Collections.DynamicProperty;
using ConnectionsHelper = LorsaRa.Products.Connections.Helper;
using Resources = AlvoNor.Products.Properties.Resources;
using LorsaRa.Common.Collections;
using Flows = LorsaRa.Physics.Flows;

namespace LorsaRa.Products.HVAC.Components.Recuperator
{
    /// <summary>
    /// Specification of the recuperator data.
    /// </summary>
    public abstract class Specification : Components.Specification
    {
        /// <summary>
        /// Context of port AirInlet input.
        /// </summary>
        public static readonly MultiCultureContext<Guid> AirInletInputPortContext =
            new MultiCultureContext<Guid>(
                new Guid("{91C525F3-687B-4427-9389-DB8F643BA078}"),
                new ResourceValue<string>("AirInletInputPort_Name"));

        /// <summary>
        /// Context of port AirInlet output.
        /// </summary>
        public static readonly MultiCultureContext<Guid> AirInletOutputPortContext =
            new MultiCultureContext<Guid>(
                new Guid("{A6239187-C7AA-4DAA-8007-A097D93EE294}"),
                new ResourceValue<string>("AirInletOutputPort_Name"));

        /// <summary>
        /// Context of port AirExhaust input.
        /// </summary>
        public static readonly MultiCultureContext<Guid> AirExhaustInputPortContext =
            new MultiCultureContext<Guid>(
                new Guid("{B31EB467-5BF8-44A8-9754-E91BC6D8D6D1}"),
                new ResourceValue<string>("AirExhaustInputPort_Name"));

        /// <summary>
        /// Context of port AirExhaust output.
        /// </summary>
        public static readonly MultiCultureContext<Guid> AirExhaustOutputPortContext =
            new MultiCultureContext<Guid>(
                new Guid("{BBE26716-2D09-4133-8A36-51EED24736CA}"),
                new ResourceValue<string>("AirExhaustOutputPort_Name"));

        /// <summary>
        /// Backing field for HasBypass; it selects between StateWithBypass and 1.0 in
        /// EnsureRecuperationState.
        /// </summary>
        private bool _hasBypass;

        /// <summary>
        /// Backing field for UnitHasMixingOrCirculation; this class only stores it, serializes it
        /// and lists it in IsSetRequired.
        /// </summary>
        private bool _unitHasMixingOrCirculation;

        /// <summary>
        /// Property of <see cref="HasBypass"/>.
        /// </summary>
        public static readonly IProperty HasBypassProperty =
            Helper.PropertyOf<Specification>(
                "HasBypass",
                false,
                false,
                new ResourceValue<string>("HasBypass_Text"));

        /// <summary>
        /// The state given to every context when the bypass is on and both streams accept it;
        /// otherwise 1.0 is used.
        /// </summary>
        public static readonly double StateWithBypass = 0.8;

        static Specification()
        {
            // Places HasBypass in the settings group of the property metadata, once per type.
            Metadata.Group[HasBypassProperty.Metadata] =
                LorsaRa.Common.Properties.Resources.Group_Settings;
        }

        #region ISpecification members

        /// <inheritdoc cref="ISpecification.Name"/>
        public override string Name => Resources.HeaterExchanger;

        #endregion

        /// <summary>
        /// <see cref="Data"/> member.
        /// </summary>
        new public Data Data
        {
            // The as-cast yields null if the stored data is not a recuperator Data, and the
            // Data.AirInlet and Data.AirExhaust accesses below then throw.
            get => base.Data as Data;

            set => base.Data = value;
        }

        /// <summary>
        /// Determines if recuperator has bypass.
        /// </summary>
        public bool HasBypass
        {
            get => _hasBypass;

            // The changed flag compares bool values, so assigning the current value is not a
            // change.
            set => base.SetValue(
                HasBypassProperty.Name,
                _hasBypass != value,
                value,
                ref _hasBypass,
                false);
        }

        /// <summary>
        /// No IProperty is registered for this flag, so it is set under the literal name, which
        /// must match the strings in Serialize, IsSetRequired and the Activator.
        /// </summary>
        public bool UnitHasMixingOrCirculation
        {
            get => _unitHasMixingOrCirculation;

            set => base.SetValue(
                "UnitHasMixingOrCirculation",
                _unitHasMixingOrCirculation != value,
                value,
                ref _unitHasMixingOrCirculation,
                false);
        }

        /// <summary>
        /// Virtual flag that defaults to true; nothing in this class reads it.
        /// </summary>
        public virtual bool ByPassOnInlet => true;

        #region ISerializable

        /// <inheritdoc cref="ISerializable.Serialize"/>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            // Both flags are written as value types under the same keys the Activator reads.
            data.AddValueType(HasBypass, "HasBypass");
            data.AddValueType(UnitHasMixingOrCirculation, "UnitHasMixingOrCirculation");
        }

        #endregion

        /// <summary>
        /// <see cref="SpecificationWithPorts.PortContexts"/> implementation.
        /// </summary>
        protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            get
            {
                // The yield order fixes the indices used in SetupPorts and DoOnPropertyChanged: 0
                // and 1 are inlet input and output, 2 and 3 are exhaust input and output.
                yield return AirInletInputPortContext;
                yield return AirInletOutputPortContext;
                yield return AirExhaustInputPortContext;
                yield return AirExhaustOutputPortContext;
            }
        }

        /// <summary>
        /// <see cref="SpecificationWithPorts.SetupPorts"/> implementation.
        /// </summary>
        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            if(ownerPorts)
            {
                // Owner ports are only configured with each stream's data; no connections are
                // made.
                Helper.SetupPorts(this, ports[0], ports[1], Data.AirInlet);
                Helper.SetupPorts(this, ports[2], ports[3], Data.AirExhaust);
            }
            else
            {
                // The connections are kept so that they can be linked to each other below.
                Connection c1 = Helper.SetupAndConnectPorts(
                    this,
                    ports[0],
                    ports[1],
                    Data.AirInlet,
                    Flows.Helper.AirInletFlowConditionTag);

                Connection c2 = Helper.SetupAndConnectPorts(
                    this,
                    ports[2],
                    ports[3],
                    Data.AirExhaust,
                    Flows.Helper.AirOutletFlowConditionTag);

                // Each connection is registered as a dependent of the other, so the inlet and
                // exhaust connections are linked both ways.
                c1.AddDependent(c2);
                c2.AddDependent(c1);
            }

            // This runs in both branches, so all four ports end up marked as not transformable.
            ConnectionsHelper.SetCanBeTransformed(ports[0], false);
            ConnectionsHelper.SetCanBeTransformed(ports[1], false);
            ConnectionsHelper.SetCanBeTransformed(ports[2], false);
            ConnectionsHelper.SetCanBeTransformed(ports[3], false);
        }

        /// <summary>
        /// <see cref="Specifications.Specification.ValidateData"/>.
        /// </summary>
        protected override void ValidateData(object data)
        {
            base.ValidateData(data);

            // Checks the value against the recuperator Data type after the base validation.
            ValidationHelper.ValidateArgument<Data>(data, "Data", true);
        }

        /// <summary>
        /// <see cref="Specification.DoOnPropertyChanged"/> implementation.
        /// </summary>
        protected override void DoOnPropertyChanged(
            DynamicProperty property,
            object newValue,
            object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            // The same value is sent to both streams, so the inlet and exhaust states stay equal
            // in that context.
            if(property.DefaultContextProperty == Flows.Helper.StateProperty)
            {
                // The unboxing requires a boxed double; any other type or a null throws.
                var state = (double)newValue;
                var ports = Ports;
                // Indices 0 and 2 are the two input ports, per PortContexts; First() throws if
                // either has no input connection.
                var airInlet = ports[0].InputConnections.First();
                var airExhaust = ports[2].InputConnections.First();
                Flows.Characteristics.Recuperation.Processor.SetRecuperationState(
                    airInlet,
                    property.Context,
                    state);

                Flows.Characteristics.Recuperation.Processor.SetRecuperationState(
                    airExhaust,
                    property.Context,
                    state);
            }
        }

        /// <inheritdoc cref="SpecificationWithContexts.SetContexts"/>
        protected override void SetContexts(IContext<string>[] contexts)
        {
            // States are recomputed for the new set of contexts once the base has stored them.
            base.SetContexts(contexts);
            EnsureRecuperationState();
        }

        /// <inheritdoc cref="Specification.CreateSchemaSymbolFactory"/>
        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return new SchemaSymbolFactory(this);
        }

        /// <inheritdoc cref="Specification.IsSetRequired"/>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // A change to either flag also requires a set; the names are compared as strings, so
            // the literal must match the setter's name.
            return base.IsSetRequired(args, propertyName) ||
                propertyName == HasBypassProperty.Name ||
                propertyName == "UnitHasMixingOrCirculation";
        }

        /// <inheritdoc cref="Specification.SetToOwner"/>
        protected override bool SetToOwner(bool updateAppearances)
        {
            // The base result is ignored and true is always returned; the owner is tagged with the
            // data's type before the states are recomputed.
            base.SetToOwner(updateAppearances);
            AlvoNor.Products.Helper.SetRecuperatorType(Owner, Data.Type);
            EnsureRecuperationState();

            return true;
        }

        /// <summary>
        /// Recalculate states.
        /// </summary>
        protected void EnsureRecuperationState()
        {
            // Before any contexts exist there is nothing to set, so the method returns without
            // changes.
            if(Contexts == null)
            {
                return;
            }
            
            if(HasBypass)
            {
                // A null characteristic places no restriction; otherwise its ValidStates must
                // contain 0.8. For example, if the inlet accepts 0.8 but the exhaust's valid
                // states lack it, f2 is false and every context falls back to 1.0.
                bool f1 = Data.AirInlet.RecuperationCharacteristic == null ||
                    Data.AirInlet.RecuperationCharacteristic.ValidStates.Contains(StateWithBypass);

                bool f2 = Data.AirExhaust.RecuperationCharacteristic == null ||
                    Data.AirExhaust.RecuperationCharacteristic.ValidStates.Contains(StateWithBypass);

                if(f1 && f2)
                {
                    // Every context gets the bypass state, and the return skips the fallback
                    // below.
                    foreach(IContext<string> context in Contexts)
                    {
                        this.SetState(context.Id, StateWithBypass);
                    }

                    return;
                }
            }

            // This is reached when there is no bypass or when either stream rejects the bypass
            // state; every context is set to 1.0.
            foreach(IContext<string> context in Contexts)
            {
                this.SetState(context.Id, 1.0);
            }
        }

        /// <summary>
        /// <see cref="ContextualSpecification.Activator"/> inheritor.
        /// </summary>
        public abstract class Activator : ContextualSpecification.Activator
        {
            /// <inheritdoc cref="Activator.FillProperties"/>
            public override void FillProperties(
                IDeserializationData data,
                object item)
            {
                // Fields are written directly after base filling. HasBypass is unboxed, so a
                // stored value that is missing or not a bool throws. UnitHasMixingOrCirculation is
                // read with a default of false.
                base.FillProperties(data, item);

                (item as Specification)._hasBypass = (bool)data.GetPropertyValue("HasBypass");
                (item as Specification)._unitHasMixingOrCirculation = data.GetPropertyValue(
                    "UnitHasMixingOrCirculation",
                    false);
            }
        }
    }
}
