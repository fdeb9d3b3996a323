/*
 * Models an abstract air-handling unit built around a heat exchanger (Data.Recuperator), with four
 * ordered chains of air components around it and an optional roof product. ConnectComponents links
 * each chain to the matching exchanger port, tags those connections as air inlet or air outlet
 * flow, and exposes the chain ends plus a roof mount port as the unit's ports.
 * UpdateComponentConnections then reads each port's flow tag and direction to give it port data
 * and an Id derived from Owner.Id. The Roof setter keeps Owner.Content in step with the roof,
 * SetToOwner checks the roof and attaches its 3D model, and Serialize and Activator.FillProperties
 * write and read the roof under the same name. Subclasses decide which roofs and bypass actuators
 * are valid.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Properties;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.Connections;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorsaRa.Products.HVAC.Units.Recuperator
{
    /// <summary>
    /// The recuperator standalone specifications.
    /// </summary>
    public abstract class Specification :
        Products.HVAC.Units.Specification
    {
        #region + Class Activator
        /// <summary>
        /// An activator of the recuperator specification.
        /// </summary>
        public abstract class Activator :
            Products.HVAC.Units.Specification.Activator
        {
            #region Protected Methods

            /// <summary>
            /// Restores the roof from deserialized data. The field is written directly, so the Roof
            /// setter's validation, context sharing and Owner.Content updates do not run here;
            /// SetToOwner later checks the roof with IsValidRoof.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                // Inherited properties are filled first, so this class only adds its own roof
                // value.
                base.FillProperties(data, item);
                Specification specification = item as Specification;
                // Reads the value stored under the name "Roof", which is the key Serialize writes.
                // The as cast turns a value that is not a Product into null, which means no roof.
                specification._roof = data.GetPropertyValue(nameof(Roof)) as Product;
            }
            #endregion

            #region Constructors
            /// <summary>
            /// Constructor.
            /// </summary>
            protected Activator()
            { }
            #endregion
        }
        #endregion

        #region Public Constants

        /// <summary>
        /// Represents the <see cref="HasBypass"/> property.
        /// </summary>
        public readonly static IProperty HasBypassProperty =
            Product.SpecificationProperty.SubProperty(
                Products.Specifications.Specification.DataProperty.SubProperty(
                    Products.HVAC.Units.Recuperator.Data.RecuperatorProperty.SubProperty(
                        Product.SpecificationProperty.SubProperty(Products.HVAC.Components.Recuperator.Specification.HasBypassProperty))));

        /// <summary>
        /// The roof property.
        /// </summary>
        public readonly static IProperty RoofProperty;

        /// <summary>
        /// The port name context of the port, to which the roof may be connected.
        /// </summary>
        public readonly static MultiCultureContext<Guid> RoofMountPointPortContext =
            new MultiCultureContext<Guid>(
            new Guid("{8BC74DC7-A5C5-4C5A-AA67-3B5EC8A2839E}"),
            new ResourceValue<string>("RoofMountPointPort_Name"));

        #endregion

        #region Private Static Fields

        /// <summary>
        /// Fixed per-port Ids. UpdateComponentConnections combines each one with Owner.Id through
        /// Common.Helper.Add instead of using it as is, so the Ids depend on the owner.
        /// </summary>
        static Guid _inletInputPortId = new Guid("{80AA0276-E057-4765-A859-E236A12669EA}");
        static Guid _inletOutputPortId = new Guid("{EAFBC5BE-B3E2-4B7D-AB29-901882B87478}");
        static Guid _exhaustInputPortId = new Guid("{3BDA0F1E-B725-41BD-BD5F-1463ECB160DD}");
        static Guid _exhaustOutputPortId = new Guid("{E0B9258E-455D-4409-8DB1-43A8918870FE}");
        #endregion

        #region Private Fields

        /// <summary>
        /// Backing field for Roof; null means no roof. The Roof setter writes it through SetValue,
        /// and FillProperties and DoClone also write it directly.
        /// </summary>
        Product _roof = null;
        #endregion

        #region Static Constructor

        /// <summary>
        /// Builds RoofProperty as a sub-property of Product.SpecificationProperty, so the roof is
        /// reached through the owning product's Specification. It then sets the property's
        /// metadata, and SettingsProperties appends the property to the settings list.
        /// </summary>
        static Specification()
        {
            IProperty p = Product.SpecificationProperty
                .SubProperty(
                    LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>(nameof(Roof), true, false));

            RoofProperty = p;
            // All three read-only flags are cleared so the roof can be changed through this
            // property, and not only shown.
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[p.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnly[p.Metadata] = false;
            LorsaRa.Common.Metadata.Group[p.Metadata] = Resources.Group_Settings;
            LorsaRa.Common.Metadata.Name.SetValue(p.Metadata, new ResourceValue<string>(nameof(Roof)), null, null);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the name of the specification.
        /// </summary>
        public override string Name =>
            AlvoNor.Products.Properties.Resources.UnitWithRecuperator;

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        public new Data Data
        {
            // The as cast yields null when the base data is of another type. Most members below
            // read Data without a null check, so they expect a Data instance here.
            get => base.Data as Data;
            set => base.Data = value;
        }

        /// <summary>
        /// Determines whether to use just single input port
        /// if there are multiple of them.
        /// </summary>
        public Func<IEnumerable<IConnectionPort>, IConnectionPort> SelectInputPort =>
            ports => ports.First();

        /// <summary>
        /// Determines whether to use just single output port
        /// if there are multiple of them.
        /// </summary>
        public Func<IEnumerable<IConnectionPort>, IConnectionPort> SelectOutputPort =>
            ports => ports.ElementAt(1);

        /// <summary>
        /// Whether the recuperator has bypass.
        /// </summary>
        public bool RecuperatorHasBypass
        {
            get
            {
                // Null at any step gives false: no Data, no recuperator product, or a
                // specification that is not a recuperator component specification.
                Products.HVAC.Components.Recuperator.Specification specification = Data?.Recuperator?.Specification as Products.HVAC.Components.Recuperator.Specification;
                return specification != null &&
                    specification.HasBypass;
            }
        }

        /// <summary>
        /// The air input components, which may be connected to the inlet input air connection point.
        /// </summary>
        public virtual IEnumerable<Product> InletInputProducts => Data.AirInletInputComponents;

        /// <summary>
        /// The air input components, which may be connected to the inlet output air connection point.
        /// </summary>
        public virtual IEnumerable<Product> InletOutputProducts => Data.AirInletOutputComponents;

        /// <summary>
        /// The air input components, which may be connected to the exhaust input air connection point.
        /// </summary>
        public virtual IEnumerable<Product> ExhaustInputProducts => Data.AirExhaustInputComponents;

        /// <summary>
        /// The air input components, which may be connected to the exhaust output air connection point.
        /// </summary>
        public virtual IEnumerable<Product> ExhaustOutputProducts => Data.AirExhaustOutputComponents;

        /// <summary>
        /// The roof.
        /// </summary>
        public Product Roof
        {
            get => _roof;
            set
            {
                // Assigning the current roof again returns here, so the roof is not removed and
                // added back to the owner's content.
                if (value == _roof)
                    return;

                // The previous roof is matched by reference and taken out of the owner's content
                // before the new value is checked.
                if (_roof != null && Owner != null)
                    Owner.Content.Remove(i => i.Item == _roof);

                Components.Roof.Specification specification = null;
                if (value != null)
                {
                    // A product whose specification is not a roof specification gives null here,
                    // and that null still goes to IsValidRoof; the subclass decides whether to
                    // accept it.
                    specification = value.Specification as Components.Roof.Specification;
                    if (!IsValidRoof(specification))
                        throw new InvalidOperationException("Roof is not usable with this specification");

                    // A valid roof specification is given this unit's Contexts, so the roof shares
                    // the unit's context.
                    if (!ReferenceEquals(specification, null))
                        specification.Contexts = Contexts;

                    if (Owner != null)
                    {
                        // Any content item with the same Id as the new roof is removed before the
                        // roof is added. The owner therefore holds one entry for this roof, with
                        // quantity 1, even if the roof was already in the content.
                        Owner.Content.Remove(i => i.Item.Id == value.Id);
                        Owner.Content.Add(new ItemQuantity<Product, double>(value, 1));
                    }
                }
                // The name passed here, "Roof", is also one of the names IsSetRequired checks.
                SetValue(nameof(Roof), value, ref _roof);
            }
        }

        /// <summary>
        /// Adds the roof property after the inherited settings properties.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties =>
            base.SettingsProperties.Concat(RoofProperty);
        #endregion

        #region Public Methods

        /// <summary>
        /// By default an air mixing actuator follows the bypass actuator rule. Subclasses can
        /// override this to use a different rule.
        /// </summary>
        public virtual bool IsValidAirMixingActuator(Electrical.Components.Actuator.Specification specification)
        {
            return IsValidBypassActuator(specification);
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // Stores the roof as a reference under the name "Roof". Activator.FillProperties reads
            // the value back with that same name.
            data.AddReferenceType(_roof, nameof(Roof));
        }
        #endregion

        #region Protected Properties
        /// <summary>
        /// Replaces the inherited list with exactly two factories, the 3D model first and then the
        /// schema symbol.
        /// </summary>
        protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
        {
            get
            {
                yield return Model3DFactory;
                yield return SchemaSymbolFactory;
            }
        }

        protected override bool DataIsValid
        {
            get
            {
                // Base validity is checked first. After that, all four air port data entries must
                // be present; RoofMountPointPortData is not checked.
                if (!base.DataIsValid) return false;
                Data data = Data;
                // Roof is optional
                return data.AirExhaustInputPortData != null && data.AirExhaustOutputPortData != null && data.AirInletInputPortData != null && data.AirInletOutputPortData != null;
            }
        }
        #endregion
        #region Public Abstract Methods
        /// <summary>
        /// Decides whether a roof can be used with this unit. It is called with null when the roof
        /// product's specification is not a roof specification, and it is called by both the Roof
        /// setter and SetToOwner.
        /// </summary>
        public abstract bool IsValidRoof(Components.Roof.Specification specification);

        /// <summary>
        /// Decides whether an actuator can drive the bypass. IsValidAirMixingActuator also uses it
        /// by default.
        /// </summary>
        public abstract bool IsValidBypassActuator(Electrical.Components.Actuator.Specification specification);
        #endregion

        #region Protected Methods

        /// <summary>
        /// The schema symbol factory receives this specification.
        /// </summary>
        protected override IProductAppearanceFactory CreateSchemaSymbolFactory() =>
            new SchemaSymbolFactory(this);

        /// <summary>
        /// Runs after the base update. Each port is classified by the flow tag of its connections
        /// and by its direction relative to Owner. For example, a port with the air inlet tag that
        /// Helper.IsInput reports as an input gets AirInletInputPortData and the Id Add(Owner.Id,
        /// _inletInputPortId). Ports with any other tag are left unchanged.
        /// </summary>
        protected override void UpdateComponentConnections()
        {
            base.UpdateComponentConnections();

            foreach (IConnectionPort p in Ports)
            {
                IEnumerable<IConnection> connections = p.Connections;
                // Ports whose Connections is null are skipped and keep their current data and Id.
                if (connections != null)
                {
                    // Only the first flow tag is used. The tags on the internal chain connections,
                    // set in ConnectComponents, are what this check relies on.
                    string tag = connections.FirstFlowConnectionTag();
                    bool isInput = Helper.IsInput(Owner, p);

                    // A null tag matches neither branch, so such a port is left unchanged.
                    if (string.Equals(tag, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag))
                    {
                        if (isInput)
                        {
                            LorsaRa.Products.Specifications.Helper.SetupPort(p, Data.AirInletInputPortData);
                            p.Id = Common.Helper.Add(Owner.Id, _inletInputPortId);
                        }
                        else
                        {
                            LorsaRa.Products.Specifications.Helper.SetupPort(p, Data.AirInletOutputPortData);
                            p.Id = Common.Helper.Add(Owner.Id, _inletOutputPortId);
                        }
                    }
                    else if (string.Equals(tag, LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag))
                    {
                        if (isInput)
                        {
                            LorsaRa.Products.Specifications.Helper.SetupPort(p, Data.AirExhaustInputPortData);
                            p.Id = Common.Helper.Add(Owner.Id, _exhaustInputPortId);
                        }
                        else
                        {
                            LorsaRa.Products.Specifications.Helper.SetupPort(p, Data.AirExhaustOutputPortData);
                            p.Id = Common.Helper.Add(Owner.Id, _exhaustOutputPortId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A change to any of the four component lists, to an indexed element of one of them, or to
        /// Roof requires a set, in addition to the base rule. The names are plain string paths, so
        /// renaming a property means updating these strings.
        /// </summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            return
                base.IsSetRequired(args, propertyName) ||
                propertyName == "Data.AirExhaustInputComponents" ||
                propertyName == "Data.AirExhaustInputComponents.Item[Int32]" ||
                propertyName == "Data.AirExhaustOutputComponents" ||
                propertyName == "Data.AirExhaustOutputComponents.Item[Int32]" ||
                propertyName == "Data.AirInletInputComponents" ||
                propertyName == "Data.AirInletInputComponents.Item[Int32]" ||
                propertyName == "Data.AirInletOutputComponents" ||
                propertyName == "Data.AirInletOutputComponents.Item[Int32]" ||
                propertyName == nameof(Roof);
        }

        protected override void ConnectComponents(IList<IConnection> connections, IList<IConnectionPort> ports)
        {
            Data data = Data;
            Product heatExchanger = data.Recuperator;
            // Without a recuperator product or its ports the method returns at once. In that case
            // no component connections are made and no ports are added, not even the roof mount
            // port.
            IList<IConnectionPort> heatExchangerPorts = heatExchanger?.Ports();
            if (heatExchangerPorts.IsNullOrEmpty())
                return;

            // Exchanger ports are found from their existing connections: for the inlet input,
            // every connection must carry the inlet tag and have the exchanger specification as
            // its output owner. All returns true for a port with no connections, so such a port
            // matches this predicate. FirstOrDefault gives null when no port matches.
            IConnectionPort heatExchangerInput = heatExchangerPorts.FirstOrDefault(p => p.Connections.All(c => c.FlowConnectionTag() == LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag && c.Output.Owner == heatExchanger.Specification));
            // The output side uses the same rule, but with the exchanger specification as the
            // input owner of each connection.
            IConnectionPort heatExchangerOutput = heatExchangerPorts.FirstOrDefault(p => p.Connections.All(c => c.FlowConnectionTag() == LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag && c.Input.Owner == heatExchanger.Specification));

            // The exhaust pair uses the same two rules with the air outlet tag.
            IConnectionPort heatExchangerExhaustInput = heatExchangerPorts.FirstOrDefault(p => p.Connections.All(c => c.FlowConnectionTag() == LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag && c.Output.Owner == heatExchanger.Specification));
            IConnectionPort heatExchangerExhaustOutput = heatExchangerPorts.FirstOrDefault(p => p.Connections.All(c => c.FlowConnectionTag() == LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag && c.Input.Owner == heatExchanger.Specification));

            // Each virtual component list is read once, so overrides are called a single time per
            // connect.
            IEnumerable<Product> ii = InletInputProducts;
            IEnumerable<Product> io = InletOutputProducts;
            IEnumerable<Product> ei = ExhaustInputProducts;
            IEnumerable<Product> eo = ExhaustOutputProducts;

            // Collects the ports of the current chain. The list is cleared before each later
            // chain.
            List<IConnectionPort> componentPorts = new List<IConnectionPort>();
            // With inlet input components, they are chained and their end is joined to the
            // exchanger's inlet input. Without them, the exchanger's inlet input port itself
            // becomes a unit port.
            if (!ii.IsNullOrEmpty())
            {
                // Chains the products in order, with SelectInputPort (the first port) and
                // SelectOutputPort (the second port) choosing each product's ports and the
                // delegate supplying a new reactor group per link. Item1 and Item2 of the result
                // are used below as the chain's entry and exit.
                Tuple<IConnectionPort, IConnectionPort> p = Helper.SequenceConnectProducts(
                    ii,
                    this,
                    connections,
                    componentPorts,
                    SelectInputPort,
                    SelectOutputPort,
                    delegate ()
                    {
                        return new ConnectionReactorGroup(
                            new FlowConnectionReactor(),
                            new SchemaSymbolConnectionReactor());
                    });

                // The chain exit, Item2, feeds the exchanger's inlet input, so supply air passes
                // through these components before the exchanger.
                Connection connection = LorsaRa.Common.Connections.Helper.Connect(
                    this,
                    p.Item2,
                    heatExchangerInput,
                    new ConnectionReactorGroup(
                        new FlowConnectionReactor(),
                        new SchemaSymbolConnectionReactor()));

                // The tag marks this link as inlet flow, which the exchanger port search and
                // UpdateComponentConnections rely on.
                connection.SetFlowConnectionTagFast(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);
                connections.Add(connection);

                // Connections inside the chain, from Item1 to Item2, get the same tag, so the
                // whole path counts as inlet flow.
                IConnection[] internalConnections = p.Item1.ConnectionsBetweenPorts(p.Item2);
                if (internalConnections != null)
                {
                    foreach (IConnection c in internalConnections)
                        c.SetFlowConnectionTagFast(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);
                }

                // The chain's ports, without Item2 (now joined to the exchanger), become ports of
                // the unit.
                ports.Add(componentPorts.Except(p.Item2));
            }
            else
                ports.Add(heatExchangerInput);

            // The exchanger's inlet output feeds the chain entry, Item1, so these components sit
            // after the exchanger. Without them, the exchanger's inlet output port is exposed
            // instead.
            if (!io.IsNullOrEmpty())
            {
                componentPorts.Clear();
                Tuple<IConnectionPort, IConnectionPort> p = Helper.SequenceConnectProducts(
                    io,
                    this,
                    connections,
                    componentPorts,
                    SelectInputPort,
                    SelectOutputPort,
                    delegate ()
                    {
                        return new ConnectionReactorGroup(
                            new FlowConnectionReactor(),
                            new SchemaSymbolConnectionReactor());
                    });

                Connection connection = LorsaRa.Common.Connections.Helper.Connect(
                    this,
                    heatExchangerOutput,
                    p.Item1,
                    new ConnectionReactorGroup(
                        new FlowConnectionReactor(),
                        new SchemaSymbolConnectionReactor()));

                connection.SetFlowConnectionTagFast(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);
                connections.Add(connection);

                IConnection[] internalConnections = p.Item1.ConnectionsBetweenPorts(p.Item2);
                foreach (IConnection c in internalConnections)
                    c.SetFlowConnectionTagFast(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);

                // Item1 is now joined to the exchanger, so every other port of this chain becomes
                // a unit port.
                ports.Add(componentPorts.Except(p.Item1));
            }
            else
                ports.Add(heatExchangerOutput);

            // Exhaust input components are wired like the inlet input chain, with the chain exit
            // feeding the exchanger, but all links are tagged as air outlet flow.
            if (!ei.IsNullOrEmpty())
            {
                componentPorts.Clear();
                Tuple<IConnectionPort, IConnectionPort> p = Helper.SequenceConnectProducts(
                    ei,
                    this,
                    connections,
                    componentPorts,
                    SelectInputPort,
                    SelectOutputPort,
                    delegate ()
                    {
                        return new ConnectionReactorGroup(
                            new FlowConnectionReactor(),
                            new SchemaSymbolConnectionReactor());
                    });

                Connection connection = LorsaRa.Common.Connections.Helper.Connect(
                    this,
                    p.Item2,
                    heatExchangerExhaustInput,
                    new ConnectionReactorGroup(
                        new FlowConnectionReactor(),
                        new SchemaSymbolConnectionReactor()));

                connection.SetFlowConnectionTagFast(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag);
                connections.Add(connection);

                IConnection[] internalConnections = p.Item1.ConnectionsBetweenPorts(p.Item2);
                if (internalConnections != null)
                {
                    foreach (IConnection c in internalConnections)
                        c.SetFlowConnectionTagFast(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag);
                }

                ports.Add(componentPorts.Except(p.Item2));
            }
            else
                ports.Add(heatExchangerExhaustInput);

            // Exhaust output components follow the exchanger's exhaust output, the same way as the
            // inlet output chain, and are tagged as air outlet flow.
            if (!eo.IsNullOrEmpty())
            {
                componentPorts.Clear();
                Tuple<IConnectionPort, IConnectionPort> p = Helper.SequenceConnectProducts(eo,
                    this,
                    connections,
                    componentPorts,
                    SelectInputPort,
                    SelectOutputPort,
                    delegate ()
                    {
                        return new ConnectionReactorGroup(
                            new FlowConnectionReactor(),
                            new SchemaSymbolConnectionReactor());
                    });

                Connection connection = LorsaRa.Common.Connections.Helper.Connect(
                    this,
                    heatExchangerExhaustOutput,
                    p.Item1,
                    new ConnectionReactorGroup(
                        new FlowConnectionReactor(),
                        new SchemaSymbolConnectionReactor()));

                connection.SetFlowConnectionTagFast(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag);
                connections.Add(connection);

                foreach (IConnection c in p.Item1.ConnectionsBetweenPorts(p.Item2))
                    c.SetFlowConnectionTagFast(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag);

                ports.Add(componentPorts.Except(p.Item1));
            }
            else
                ports.Add(heatExchangerExhaustOutput);

            // Supplies mount point
            ConnectionPort roofMountPoint = new ConnectionPort(
                this,
                RoofMountPointPortContext.Id,
                RoofMountPointPortContext.Name,
                1,
                1);
            // The mount port takes its Id from RoofMountPointPortContext.Id. SetToOwner finds the
            // port by that Id when it attaches the roof.
            LorsaRa.Products.Specifications.Helper.SetupPort(roofMountPoint, Data.RoofMountPointPortData);

            // The mount port is added last, after all air ports.
            ports.Add(roofMountPoint);
        }

        /// <summary>
        /// A pressure reactor is returned only when all of these hold: a cabinet pressure
        /// characteristic is set, the connection's input belongs to Owner, and its output is an
        /// input air flow port of a product. In every other case the base reactor is used.
        /// </summary>
        protected override IConnectionReactor CreateComponentToSpecificationConnectionReactor(IConnectionPort input, IConnectionPort output)
        {
            ICharacteristic p = Data.CabinetPressureCharacteristic;
            if (p != null)
            {
                if (ReferenceEquals(input.Owner, Owner))
                {
                    if (output.Owner is Product oip && Helper.IsInput(oip, output) && output.IsAirFlowPort())
                        return new FlowConnectionReactor(new LorsaRa.Physics.Flows.Characteristics.Pressure.Processor(p));
                }
            }
            return base.CreateComponentToSpecificationConnectionReactor(input, output);
        }

        protected override object DoClone(object context)
        {
            // clone._roof is reset below so the Roof setter treats the clone as having no roof.
            // That way, a reference to this instance's roof copied by the base clone is not taken
            // for the clone's current roof.
            Specification clone = base.DoClone(context) as Specification;
            clone._roof = null;
            // Assigning through the setter runs the roof check, context sharing and owner content
            // update for the cloned roof.
            clone.Roof = _roof.CloneOrDefault(null);
            return clone;
        }

        protected override bool ShouldRemoveComponent(Product p)
        {
            // The roof is never removed as a component by the base logic, because the Roof setter
            // manages its place in the owner's content.
            if (p == Roof)
                return false;

            return base.ShouldRemoveComponent(p);
        }

        /// <summary>
        /// After the base step, an invalid roof is cleared through the setter, which removes it
        /// from the owner's content. A valid roof is attached to the owner's mount port. The result
        /// is true whenever a roof was present, even one that was cleared.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            bool b = base.SetToOwner(updateAppearances);

            if (Roof != null)
            {
                if (!IsValidRoof(Roof.Specification as Components.Roof.Specification))
                    Roof = null;
                else
                {
                    // Null if the owner has no port with the mount port Id, for example when
                    // ConnectComponents returned before adding it.
                    IConnectionPort owner = Owner.Ports().FirstOrDefault(p => p.Id == RoofMountPointPortContext.Id);

                    // Joins the roof's 3D model to the owner's mount port. First requires the roof
                    // to have at least one port that is not an air flow port.
                    Helper.ConnectModel3DNodes(Owner,
                    owner,
                    Roof,
                    Roof.Ports().First(p => !p.IsAirFlowPort()));
                }

                b = true;
            }

            return b;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Protected, so only subclasses, which supply IsValidRoof and IsValidBypassActuator, can
        /// create instances.
        /// </summary>
        protected Specification()
        { }
        #endregion
    }
}
