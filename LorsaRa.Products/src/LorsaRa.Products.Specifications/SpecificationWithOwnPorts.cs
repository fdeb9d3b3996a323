using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Physics.Flows.Connections;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// A specification of a single component with ports of its own, one per context of
    /// <see cref="PortContexts"/>: the subclass sets them up and joins them by the connections that
    /// carry the component's flows (<see cref="SetupPorts"/>). The owner gets a port for each of
    /// them, joined to it (<see cref="ConnectPortsToOwner"/>), so a flow enters the owner, passes
    /// the component's connections and leaves the owner.
    /// </summary>
    public abstract class SpecificationWithOwnPorts : SpecificationWithPorts
    {
        #region Properties

        /// <summary>The ports, in the order <see cref="SetupPorts"/> gets them.</summary>
        protected abstract IEnumerable<MultiCultureContext<Guid>> PortContexts { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets up ports made for <see cref="PortContexts"/>: with <paramref name="ownerPorts"/>
        /// the owner's ports (their values only), otherwise the specification's own ports (their
        /// values and the connections between them).
        /// </summary>
        protected abstract void SetupPorts(IConnectionPort[] ports, bool ownerPorts);

        /// <summary>
        /// Gives the owner its ports (those it has are kept, so their outer connections stay),
        /// makes the specification's connections anew and joins the owner's ports to its own.
        /// The owner is handed its ports only then: a unit sets itself at once and looks for the
        /// way between them through the specification's connections.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            bool changed = base.SetToOwner(updateAppearances);
            var contexts = PortContexts?.ToArray() ?? Array.Empty<MultiCultureContext<Guid>>();
            var ownerPorts = GetPorts(Owner, OwnerPorts, contexts, ref changed);
            var ports = GetPorts(this, Ports, contexts, ref changed);
            var kept = OwnConnections.Select(c => c.Processors().OfType<DynamicProperties>().ToArray()).ToList();
            ClearOwnConnections();
            SetPorts(ownerPorts, ports, false);
            SetupPorts(ownerPorts, true);
            SetupPorts(ports, false);
            ConnectPortsToOwner(true);
            // The values the processors keep per context (e.g. the water-side temperature drop
            // the unit set) stay with the new connections.
            for (int i = 0; i < kept.Count && i < OwnConnections.Count; i++)
            {
                foreach (var (old, processor) in kept[i].Zip(OwnConnections[i].Processors().OfType<DynamicProperties>()).Where(p => p.First.GetType() == p.Second.GetType()))
                {
                    old.CopyTo(processor, true);
                }
            }
            foreach (var connection in OwnConnections)
            {
                SetContextsToConnection(connection, Contexts);
            }
            SetPorts(ownerPorts, ports);
            return changed;
        }

        /// <summary>The ports of <paramref name="owner"/> for <paramref name="contexts"/>: those of <paramref name="existing"/> it has, new ones for the others.</summary>
        private static IConnectionPort[] GetPorts(object owner, IList<IConnectionPort> existing, MultiCultureContext<Guid>[] contexts, ref bool changed)
        {
            var ports = new IConnectionPort[contexts.Length];
            for (int i = 0; i < contexts.Length; i++)
            {
                var port = existing.FirstOrDefault(p => ReferenceEquals(p.Owner, owner) && LorsaRa.Products.Helper.IsPortOf(p, contexts[i]));
                if (port == null)
                {
                    port = LorsaRa.Products.Helper.CreatePort(owner, contexts[i]);
                    changed = true;
                }
                ports[i] = port;
            }
            foreach (var removed in existing.Except(ports).ToList())
            {
                foreach (var connection in removed.Connections.ToList())
                {
                    connection.Disconnect();
                }
                changed = true;
            }
            return ports;
        }

        /// <summary>
        /// Joins each owner's port to the specification's port of the same context: the owner's
        /// port to a port a connection of the specification starts at (an input), the others to
        /// the owner's port; the join takes the flow tag (and so the flow) of the specification's
        /// port. With <paramref name="connect"/> false nothing is joined.
        /// </summary>
        protected virtual void ConnectPortsToOwner(bool connect)
        {
            if (!connect)
            {
                return;
            }
            var ports = Ports;
            var ownerPorts = OwnerPorts;
            for (int i = 0; i < ports.Count && i < ownerPorts.Count; i++)
            {
                var port = ports[i];
                bool isInput = port.Connections.Any(c => ReferenceEquals(c.Input, port) && ReferenceEquals(c.Owner, this));
                var input = isInput ? ownerPorts[i] : port;
                var output = isInput ? port : ownerPorts[i];
                // A port with a flow tag carries a flow through the join; others (e.g. a shaft) only join.
                string tag = port.FlowConnectionTag();
                var connection = tag == null
                    ? LorsaRa.Common.Connections.Helper.Connect(this, input, output)
                    : LorsaRa.Common.Connections.Helper.Connect(this, input, output, new FlowConnectionReactor());
                if (tag != null)
                {
                    connection.SetFlowConnectionTagFast(tag);
                }
                AddOwnConnection(connection);
            }
        }

        #endregion
    }
}
