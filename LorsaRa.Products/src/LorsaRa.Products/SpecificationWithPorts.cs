using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products
{
    /// <summary>
    /// A specification that works with connection ports (<see cref="Ports"/>), gives its owner
    /// ports (the owner's <see cref="Helper.PortsProperty"/>) and joins ports by connections of
    /// its own.
    /// </summary>
    public abstract class SpecificationWithPorts : ContextualSpecification
    {
        #region Fields

        private IList<IConnectionPort> _ports = Array.Empty<IConnectionPort>();
        private IList<IConnectionPort> _ownerPorts = Array.Empty<IConnectionPort>();
        private List<IConnection> _connections = new List<IConnection>();

        #endregion

        #region Properties

        /// <summary>The ports the specification works with: its own ports, or those of the owner when it has none.</summary>
        public IList<IConnectionPort> Ports => _ports;

        /// <summary>The ports given to the owner.</summary>
        protected IList<IConnectionPort> OwnerPorts => _ownerPorts;

        /// <summary>The connections the specification made between ports.</summary>
        public IReadOnlyList<IConnection> OwnConnections => _connections;

        #endregion

        #region Methods

        /// <summary>
        /// Makes <paramref name="ownerPorts"/> the ports of the owner and <paramref name="ports"/>
        /// (the owner's ports when null) those the specification works with; with
        /// <paramref name="toOwner"/> false the owner is not handed them yet.
        /// </summary>
        protected void SetPorts(IList<IConnectionPort> ownerPorts, IList<IConnectionPort> ports = null, bool toOwner = true)
        {
            _ownerPorts = ownerPorts ?? Array.Empty<IConnectionPort>();
            _ports = ports ?? _ownerPorts;
            if (toOwner)
            {
                Owner?.DP.SetValue(Helper.PortsProperty, _ownerPorts);
            }
        }

        /// <summary>Records a connection made by the specification; it is removed by <see cref="ClearOwnConnections"/>.</summary>
        internal protected void AddOwnConnection(IConnection connection)
        {
            if (connection != null && !_connections.Contains(connection))
            {
                _connections.Add(connection);
            }
        }

        /// <summary>Removes the connections the specification made.</summary>
        protected void ClearOwnConnections()
        {
            foreach (var connection in _connections)
            {
                connection.Disconnect();
            }
            _connections.Clear();
        }

        /// <summary>Gives the connections the new contexts.</summary>
        protected override void SetContexts(IContext<string>[] contexts)
        {
            base.SetContexts(contexts);
            foreach (var connection in _connections)
            {
                SetContextsToConnection(connection, contexts);
            }
        }

        /// <summary>Other contexts set the specification to its owner again, so its connections get their per-context values.</summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName) =>
            (propertyName == nameof(Contexts) && args is LorsaRa.Common.Events.PropertyChangedEventArgs e && !ReferenceEquals(e.NewValue, e.OldValue))
            || base.IsSetRequired(args, propertyName);

        /// <summary>Sets the per-context values of one of the specification's connections; nothing by default.</summary>
        protected virtual void SetContextsToConnection(IConnection connection, IContext<string>[] contexts)
        {
        }

        /// <summary>The ports and connections leave with the old owner.</summary>
        protected override void OnOwnerChanged(Product oldOwner, Product newOwner)
        {
            base.OnOwnerChanged(oldOwner, newOwner);
            if (oldOwner != null)
            {
                ClearOwnConnections();
                if (ReferenceEquals(oldOwner.DP.GetValue(Helper.PortsProperty, false), _ownerPorts))
                {
                    oldOwner.DP.ClearValue(Helper.PortsProperty);
                }
                _ports = Array.Empty<IConnectionPort>();
                _ownerPorts = Array.Empty<IConnectionPort>();
            }
        }

        protected override object DoClone(object context)
        {
            var clone = (SpecificationWithPorts)base.DoClone(context);
            clone._ports = Array.Empty<IConnectionPort>();
            clone._ownerPorts = Array.Empty<IConnectionPort>();
            clone._connections = new List<IConnection>();
            return clone;
        }

        #endregion
    }
}
