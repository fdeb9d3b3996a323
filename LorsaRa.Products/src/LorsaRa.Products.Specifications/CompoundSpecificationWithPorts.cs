using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products.Connections;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// A specification of a unit made of components (<see cref="CompoundSpecificationData.ProductContent"/>):
    /// setting it makes the components the owner's content, connects them
    /// (<see cref="ConnectComponents"/>) and gives the owner one port per free component port,
    /// connected to it (<see cref="ConnectComponentsToUnit"/>).
    /// </summary>
    public abstract class CompoundSpecificationWithPorts : SpecificationWithPorts
    {
        #region Fields

        private Dictionary<IConnectionPort, IConnectionPort> _mirrors = new Dictionary<IConnectionPort, IConnectionPort>(ReferenceEqualityComparer.Instance);

        #endregion

        #region Properties

        public new CompoundSpecificationData Data
        {
            get => base.Data as CompoundSpecificationData;
            set => base.Data = value;
        }

        protected override bool DataIsValid => base.DataIsValid && base.Data is CompoundSpecificationData;

        /// <summary>The components of the data are the owner's content.</summary>
        public override bool GeneratesOwnerContent => true;

        #endregion

        #region Methods

        protected override bool SetToOwner(bool updateAppearances)
        {
            bool changed = base.SetToOwner(updateAppearances);
            var owner = Owner;
            var content = Data.ProductContent?.Where(p => p != null).Distinct().ToList() ?? new List<Product>();

            // The components become the owner's content; those no longer listed leave it.
            foreach (var item in owner.Content.ToList())
            {
                if (!content.Contains(item.Item) && ShouldRemoveComponent(item.Item))
                {
                    owner.Content.Remove(item);
                    if (item.Item != null && ReferenceEquals(item.Item.Container, owner))
                    {
                        item.Item.Container = null;
                    }
                    changed = true;
                }
            }
            foreach (var product in content)
            {
                if (!owner.Content.Any(i => ReferenceEquals(i.Item, product)))
                {
                    owner.Content.Add(new ItemQuantity<Product, double>(product, 1.0));
                    changed = true;
                }
                product.Container = owner;
                if (Contexts != null && product.Specification is ContextualSpecification contextual && !ReferenceEquals(contextual.Contexts, Contexts))
                {
                    contextual.Contexts = Contexts;
                }
            }

            ClearOwnConnections();
            var connections = new List<IConnection>();
            var componentPorts = new List<IConnectionPort>();
            ConnectComponents(connections, componentPorts);

            var existing = Ports;
            var productPorts = new List<IConnectionPort>();
            var mirrors = new Dictionary<IConnectionPort, IConnectionPort>(ReferenceEqualityComparer.Instance);
            foreach (var componentPort in componentPorts)
            {
                // The unit keeps the port it made for the same component port, so its outer
                // connections stay.
                if (!_mirrors.TryGetValue(componentPort, out var port) || !existing.Contains(port) || !ReferenceEquals(port.Owner, owner))
                {
                    port = new ConnectionPort(owner, componentPort.Id, (componentPort as ConnectionPort)?.Name ?? new InvariantValue<string>(componentPort.Name));
                    changed = true;
                }
                mirrors[componentPort] = port;
                productPorts.Add(port);
            }
            _mirrors = mirrors;
            foreach (var removed in existing.Except(productPorts).ToList())
            {
                foreach (var connection in removed.Connections.ToList())
                {
                    connection.Disconnect();
                }
            }
            ConnectComponentsToUnit(componentPorts, productPorts, connections);
            foreach (var connection in connections)
            {
                AddOwnConnection(connection);
            }
            SetPorts(productPorts);
            UpdateComponentConnections();
            foreach (var connection in OwnConnections)
            {
                SetContextsToConnection(connection, Contexts);
            }
            return changed;
        }

        /// <summary>
        /// Connects the components to one another; the connections go to
        /// <paramref name="connections"/> and the component ports left free, which become the
        /// unit's ports, to <paramref name="ports"/>. By default nothing is connected and all
        /// ports of the components are free.
        /// </summary>
        protected virtual void ConnectComponents(IList<IConnection> connections, IList<IConnectionPort> ports)
        {
            foreach (var product in Data.ProductContent ?? Enumerable.Empty<Product>())
            {
                foreach (var port in product?.Ports() ?? Array.Empty<IConnectionPort>())
                {
                    ports.Add(port);
                }
            }
        }

        /// <summary>
        /// Connects each free component port to the unit port made for it: the unit port to a
        /// component input, a component output to the unit port. The connection takes the flow
        /// tag of the component port.
        /// </summary>
        protected virtual void ConnectComponentsToUnit(IList<IConnectionPort> componentPorts, IList<IConnectionPort> productPorts, IList<IConnection> connections)
        {
            for (int i = 0; i < componentPorts.Count && i < productPorts.Count; i++)
            {
                var componentPort = componentPorts[i];
                var productPort = productPorts[i];
                bool isInput = componentPort.Owner is Product component && component.IsInput(componentPort);
                var input = isInput ? productPort : componentPort;
                var output = isInput ? componentPort : productPort;
                string tag = componentPort.FlowConnectionTag();
                var connection = LorsaRa.Common.Connections.Helper.Connect(this, input, output, CreateComponentToSpecificationConnectionReactor(input, output));
                if (tag != null)
                {
                    connection.SetFlowConnectionTagFast(tag);
                }
                Specifications.Helper.CopyPortValues(componentPort, productPort);
                connections.Add(connection);
            }
        }

        /// <summary>The reactor of a connection between a unit port and a component port.</summary>
        protected virtual IConnectionReactor CreateComponentToSpecificationConnectionReactor(IConnectionPort input, IConnectionPort output)
        {
            return new ConnectionReactorGroup(new FlowConnectionReactor(), new SchemaSymbolConnectionReactor());
        }

        /// <summary>True when a product of the owner's content that the data no longer lists leaves the content.</summary>
        protected virtual bool ShouldRemoveComponent(Product p) => true;

        /// <summary>Called after the components and the unit ports are connected; nothing by default.</summary>
        protected virtual void UpdateComponentConnections()
        {
        }

        protected override object DoClone(object context)
        {
            var clone = (CompoundSpecificationWithPorts)base.DoClone(context);
            clone._mirrors = new Dictionary<IConnectionPort, IConnectionPort>(ReferenceEqualityComparer.Instance);
            return clone;
        }

        #endregion

        #region Class Activator

        public new abstract class Activator : ContextualSpecification.Activator
        {
        }

        #endregion
    }
}
