using LorsaRa.Common.Connections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Math.Connections;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products.Connections;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// A unit whose components are joined as its <see cref="UniversalCompoundSpecificationData"/>
    /// lists: each join becomes a connection (<see cref="CreateConnection"/>); the ports no join
    /// uses become the unit's ports.
    /// </summary>
    public class UniversalCompoundSpecification : CompoundSpecificationWithPorts
    {
        #region Properties

        public new UniversalCompoundSpecificationData Data
        {
            get => base.Data as UniversalCompoundSpecificationData;
            set => base.Data = value;
        }

        protected override bool DataIsValid => base.DataIsValid && base.Data is UniversalCompoundSpecificationData;

        #endregion

        #region Methods

        /// <summary>The join of <paramref name="inputProductPort"/> of <paramref name="inputProduct"/> to <paramref name="outputProductPort"/> of <paramref name="outputProduct"/>.</summary>
        public virtual UniversalCompoundSpecificationData.ConnectionData CreateConnectionData(Product inputProduct, IConnectionPort inputProductPort, Product outputProduct, IConnectionPort outputProductPort)
        {
            return new UniversalCompoundSpecificationData.ConnectionData(inputProduct, inputProductPort, outputProduct, outputProductPort);
        }

        /// <summary>
        /// The join that bridges a removed component: from the input side of
        /// <paramref name="first"/> (the join into the component) to the output side of
        /// <paramref name="second"/> (the join out of it).
        /// </summary>
        public virtual UniversalCompoundSpecificationData.ConnectionData CreateBypass(UniversalCompoundSpecificationData.ConnectionData first, UniversalCompoundSpecificationData.ConnectionData second)
        {
            return CreateConnectionData(first.InputProduct, first.InputProductPort, second.OutputProduct, second.OutputProductPort);
        }

        /// <summary>Removes the joins of <paramref name="product"/>; returns true when any was removed.</summary>
        public bool RemoveComponent(Product product)
        {
            bool removed = false;
            foreach (var connectionData in Data.ProductConnectionData(product).ToList())
            {
                removed |= Data.ProductConnectionsData.Remove(connectionData);
            }
            return removed;
        }

        /// <summary>The connection of a join: flow, region fit, schema line and model placement.</summary>
        protected virtual IConnection CreateConnection(UniversalCompoundSpecificationData.ConnectionData connectionData)
        {
            var reactors = new List<IConnectionReactor> { new FlowConnectionReactor(), new RegionConnectionReactor(), new SchemaSymbolConnectionReactor(), new Model3DConnectionReactor() };
            var connection = this.Connect(connectionData.InputProductPort, connectionData.OutputProductPort, reactors.ToArray());
            string tag = connectionData.FlowConnectionTag ?? connectionData.InputProductPort.FlowConnectionTag() ?? connectionData.OutputProductPort.FlowConnectionTag();
            if (tag != null)
            {
                connection.SetFlowConnectionTagFast(tag);
            }
            return connection;
        }

        /// <summary>Makes the connection of each join whose ports exist; the ports no join uses are free.</summary>
        protected override void ConnectComponents(IList<IConnection> connections, IList<IConnectionPort> ports)
        {
            var used = new HashSet<IConnectionPort>();
            foreach (var connectionData in Data.ProductConnectionsData.ToList())
            {
                if (connectionData.IsSingleton)
                {
                    continue;
                }
                var input = connectionData.InputProductPort;
                var output = connectionData.OutputProductPort;
                if (input == null || output == null || used.Contains(input) || used.Contains(output))
                {
                    continue;
                }
                connections.Add(CreateConnection(connectionData));
                used.Add(input);
                used.Add(output);
            }
            foreach (var product in Data.ProductContent)
            {
                // a component set anew (a unit given a new regulator) may have new ports: the unit is set anew too
                product.Specification.SpecificationSetCompleted -= OnComponentSpecificationSetCompleted;
                product.Specification.SpecificationSetCompleted += OnComponentSpecificationSetCompleted;
                foreach (var port in product.Ports())
                {
                    if (!used.Contains(port))
                    {
                        ports.Add(port);
                    }
                }
            }
        }

        private void OnComponentSpecificationSetCompleted(object sender, SpecificationSetEventArgs e)
        {
            if (Owner != null && Data.ProductContent.Contains(e.Owner as Product))
            {
                Set(Owner);
            }
        }

        #endregion

        #region Class Activator

        public new class Activator : CompoundSpecificationWithPorts.Activator
        {
            public override object CreateObject(IDeserializationData data) => new UniversalCompoundSpecification();
        }

        #endregion
    }
}
