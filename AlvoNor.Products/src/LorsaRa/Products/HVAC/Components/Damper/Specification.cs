/*
 * Abstract damper specification with three ports (air in, air out, shaft), an optional actuator
 * product and a flow state pushed into the pressure processor. The Actuator setter keeps the
 * owner's content in step, so the owner holds one entry for the current actuator and drops the old
 * one. SetupPorts, SetContextsToConnection and property changes to the flow state all write the
 * damper state into the air connection, either per context or once with a null context. SetToOwner
 * checks the actuator again, then links its non-air port to the damper's in the 3D model. The
 * actuator is serialized as a reference and restored through the setter by the Activator.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using Pressure = LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using AlvoNor.Products.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorsaRa.Products.HVAC.Components.Damper
{
    public abstract class Specification : LorsaRa.Products.HVAC.Components.Specification
    {
        /// <summary>
        /// Editable settings sub-property under the product's specification property, with every
        /// read-only flag cleared and a place in the settings group.
        /// </summary>
        public static readonly IProperty ActuatorProperty;
        /// <summary>
        /// The fixed GUIDs identify ports; PortContexts yields air in, air out and shaft, the same
        /// order as indices 0, 1 and 2 in SetupPorts.
        /// </summary>
        public static readonly MultiCultureContext<Guid> ShaftPortContext;
        public static readonly MultiCultureContext<Guid> AirInputPortContext;
        public static readonly MultiCultureContext<Guid> AirOutputPortContext;
        /// <summary>
        /// Backing field, normally changed only through the Actuator setter; DoClone clears it
        /// directly.
        /// </summary>
        private Product _actuator;

        static Specification()
        {
            ShaftPortContext = new(new Guid("{EA6AC1FF-7E98-4ED7-BDFC-A6A2A428D85D}"), new Common.Collections.ResourceValue<string>("ShaftPort_Name"));
            AirInputPortContext = new(new Guid("{5AF56DE6-7FA9-40DA-9FB1-53BF407CF5BF}"), new Common.Collections.ResourceValue<string>("AirInputPort_Name"));
            AirOutputPortContext = new(new Guid("{B31E9461-F8C9-4EFA-974B-7A189F99C9BD}"), new Common.Collections.ResourceValue<string>("AirOutputPort_Name"));

            var actuatorProperty = Product.SpecificationProperty.SubProperty(Common.PropertyDefinitions.Helper.PropertyOf<Specification>("Actuator", true));
            ActuatorProperty = actuatorProperty;

            var metadata = actuatorProperty.Metadata;
            Metadata.IsReadOnlyValueAccess[metadata] = false;
            Metadata.IsReadOnlyValue[metadata] = false;
            Metadata.IsReadOnly[metadata] = false;
            Metadata.Group[metadata] = Common.Properties.Resources.Group_Settings;
            Metadata.Name.SetValue(metadata, new Common.Collections.ResourceValue<string>("Actuator"));
        }

        public override string Name =>
            Resources.Damper;

        public new Data Data
        {
            get =>
                (base.Data as Data);
            set =>
                base.Data = value;
        }

        public override IEnumerable<IProperty> SettingsProperties =>
            base.SettingsProperties.Concat(ActuatorProperty);

        public Product Actuator
        {
            get =>
                _actuator;
            set
            {
                // Assigning the same product again returns early, so the owner's content is not
                // touched.
                if (ReferenceEquals(value, _actuator))
                    return;

                // The previous actuator is taken out of the owner's content before any new one is
                // checked or added.
                if (!ReferenceEquals(Owner, null) && !ReferenceEquals(_actuator, null))
                    Owner
                        .Content
                        .Remove(i =>
                            ReferenceEquals(i.Item, _actuator));

                Electrical.Components.Actuator.Specification actuatorSpecification = null;
                if (!ReferenceEquals(value, null))
                {
                    actuatorSpecification = value.Specification as Electrical.Components.Actuator.Specification;
                    // A product whose specification is not an actuator specification makes the
                    // cast null, which IsValidActuator rejects, as it does an actuator held by a
                    // different container.
                    if (!IsValidActuator(actuatorSpecification))
                        throw new InvalidOperationException("Regulator is not usable with this specification");

                    if (!ReferenceEquals(Owner, null))
                    {
                        // Any entry with the same Id is removed first, so re-adding leaves a
                        // single entry with quantity 1.
                        Owner
                            .Content
                            .Remove(i =>
                                i.Item.Id == value.Id);
                        Owner
                            .Content
                            .Add(new ItemQuantity<Product, double>(value, 1));
                    }
                }
                // The actuator specification shares this damper's contexts, so both evaluate the
                // same set of contexts.
                if (actuatorSpecification is not null)
                    actuatorSpecification.Contexts = Contexts;

                SetValue(nameof(Actuator), value, ref _actuator, true);
            }
        }

        public override bool GeneratesOwnerContent =>
            true;

        /// <summary>
        /// Valid only when non-null and the actuator's owner is either in no container or in this
        /// damper's owner; actuator.Owner must be set.
        /// </summary>
        public virtual bool IsValidActuator(Electrical.Components.Actuator.Specification actuator)
        {
            if (ReferenceEquals(actuator, null))
                return false;

            Product product = actuator.Owner.Container;
            return ReferenceEquals(product, null) || ReferenceEquals(product, Owner);
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // Stored as a reference rather than a definition, under the key the Activator reads
            // back.
            data
                .AddReferenceType(_actuator, "Actuator");
        }

        protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            get
            {
                yield return AirInputPortContext;
                yield return AirOutputPortContext;
                yield return ShaftPortContext;
            }
        }

        protected override void SetContextsToConnection(IConnection connection, Common.Contexts.IContext<string>[] contexts)
        {
            // With contexts, each context gets its own state keyed by its Id; without them, one
            // state is written with a null context.
            base.SetContextsToConnection(connection, contexts);
            if (!ReferenceEquals(Contexts, null))
            {
                foreach (LorsaRa.Common.Contexts.IContext<string> context in Contexts)
                {
                    double state = this.State(context.Id);
                    Pressure.Processor.SetPressureState(connection, context.Id, state);
                }
            }
            else
            {
                double state = this.State();
                Pressure.Processor.SetPressureState(connection, null, state);
            }
        }

        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
            // For owner ports, ports 0 and 1 are set up as the air pair and port 2 as the shaft,
            // with no connection created.
            if (ownerPorts)
            {
                this.SetupPorts(ports[0], ports[1], Data.Air);
                LorsaRa.Products.Specifications.Helper.SetupPort(ports[2], Data.ShaftPortData);
            }
            else
            {
                // For inner ports, the air ports are joined into a connection tagged as an air
                // inlet, and the damper state is then written to it just as in
                // SetContextsToConnection.
                IConnection connection = this.SetupAndConnectPorts(ports[0], ports[1], Data.Air, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);
                if (!ReferenceEquals(Contexts, null))
                {
                    foreach (var context in Contexts)
                    {
                        double state = this.State(context.Id);
                        Pressure.Processor.SetPressureState(connection, context.Id, state);
                    }
                }
                else
                {
                    double state = this.State();
                    Pressure.Processor.SetPressureState(connection, null, state);
                }

                LorsaRa.Products.Specifications.Helper.SetupPort(ports[2], Data.ShaftPortData);
            }
        }

        protected override void ValidateData(object data)
        {
            base.ValidateData(data);
            // Data must be this namespace's Data.
            ValidationHelper.ValidateArgument<Data>(data, nameof(Data), true);
        }

        protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            // Only a change to the flow state property reacts here; newValue must unbox to double,
            // and port 0 needs at least one input connection, or First throws.
            if (ReferenceEquals(property.DefaultContextProperty, LorsaRa.Physics.Flows.Helper.StateProperty))
            {
                double state = (double) newValue;
                Pressure.Processor.SetPressureState(Ports[0].InputConnections.First(), property.Context, state);
            }
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return new SchemaSymbolFactory(this);
        }

        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // Setting Actuator always counts as required; every other property falls back to the
            // base rule.
            if (propertyName == nameof(Actuator))
                return true;

            return base.IsSetRequired(args, propertyName);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            bool needAppearanceUpdate = base.SetToOwner(updateAppearances);

            // An actuator that is no longer valid is cleared through the setter, which also
            // removes it from the owner's content.
            if (!ReferenceEquals(Actuator, null))
            {
                if (!IsValidActuator(Actuator.Specification as Electrical.Components.Actuator.Specification))
                    Actuator = null;
                else
                {
                    IList<IConnectionPort> ports = Owner.Ports();
                    IList<IConnectionPort> actuatorPorts = Actuator.Ports();
                    if (!ReferenceEquals(ports, null) && !ReferenceEquals(actuatorPorts, null))
                    {
                        // The first port of each product that is not an air flow port is taken as
                        // the shaft, and one must exist on both, or First throws; connecting them
                        // marks the appearance for update.
                        Helper.ConnectModel3DNodes(Owner, ports.First(p => !LorsaRa.Physics.Flows.Connections.Helper.IsAirFlowPort(p)), Actuator, actuatorPorts.First(p => !LorsaRa.Physics.Flows.Connections.Helper.IsAirFlowPort(p)));
                        needAppearanceUpdate = true;
                    }
                }
            }
            return needAppearanceUpdate;
        }

        protected override object DoClone(object context)
        {
            var instance = base.DoClone(context) as Specification;
            // Clearing the field first makes the setter treat the clone as having no actuator, so
            // it neither returns early nor removes an earlier actuator from the clone owner's
            // content.
            instance._actuator = null;
            instance.Actuator = Common.Helper.CloneOrDefault(Actuator, null);
            return instance;
        }

        public abstract class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override void FillProperties(IDeserializationData data, object item)
            {
                // The actuator is assigned through the setter, so validation, owner content
                // updates and context sharing also run on deserialization; a value that is not a
                // Product becomes null.
                base.FillProperties(data, item);
                (item as Specification).Actuator = data.GetPropertyValue("Actuator") as Product;
            }
        }
    }
}
