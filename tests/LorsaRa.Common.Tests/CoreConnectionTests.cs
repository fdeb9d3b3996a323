/*
 * Checks how ports are linked into connections and how paths are found along them. Helper.Connect
 * links two ports and can take a reactor group for the new connection. Disconnect frees the ports
 * again, and FindConnectionPaths walks a set of ports to find chains that run from one free end to
 * the other.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;

namespace LorsaRa.Common.Tests
{
    public class CoreConnectionTests
    {
        private sealed class FlowMark : IConnectionReactor
        {
        }

        /// <summary>
        /// Each port gets a fresh Guid and its name as invariant text; a port made this way takes
        /// one connection per side, as the second test shows.
        /// </summary>
        private static ConnectionPort Port(string name) => new ConnectionPort(null, Guid.NewGuid(), new InvariantValue<string>(name), 1, 1);

        [Fact]
        public void ConnectedPortsFormPathsFromFreeInputsToFreeOutputs()
        {
            ConnectionPort a = Port("a"), b = Port("b"), c = Port("c"), d = Port("d");
            var ab = Connections.Helper.Connect(this, a, b, new ConnectionReactorGroup(new FlowMark()));
            var bc = Connections.Helper.Connect(this, b, c);
            var cd = Connections.Helper.Connect(this, c, d);

            // Seen from b, ab is listed as an output and bc as an input, the reverse of the order
            // the ports were passed to Connect.
            Assert.Same(bc, Assert.Single(b.InputConnections));
            Assert.Same(ab, Assert.Single(b.OutputConnections));
            // From b towards d the connections come back in chain order; in the opposite
            // direction, from d to a, the result is null rather than an empty list.
            Assert.Equal(new IConnection[] { bc, cd }, b.ConnectionsBetweenPorts(d));
            Assert.Null(d.ConnectionsBetweenPorts(a));
            // Four chained ports give exactly one path, from a to d, covering all three
            // connections in order.
            var path = Assert.Single(Connections.Helper.FindConnectionPaths(new[] { a, b, c, d }));
            Assert.Same(a, path.Input);
            Assert.Same(d, path.Output);
            Assert.Equal(new IConnection[] { ab, bc, cd }, path.Connections);
            // The reactor group was passed only when ab was made, so only ab reports a FlowMark.
            Assert.True(ab.HasReactorOfType<FlowMark>());
            Assert.False(bc.HasReactorOfType<FlowMark>());
            Assert.Same(a, ab.OtherPort(b));
        }

        [Fact]
        public void PortRefusesMoreConnectionsThanItTakesAndDisconnectFreesIt()
        {
            ConnectionPort a = Port("a"), b = Port("b"), c = Port("c");
            var ab = Connections.Helper.Connect(this, a, b);

            // The refused connect leaves c with no connections.
            Assert.Throws<InvalidOperationException>(() => Connections.Helper.Connect(this, a, c));
            Assert.Empty(c.Connections);

            // Disconnect frees a, so the same connect that was refused before now succeeds.
            ab.Disconnect();
            Connections.Helper.Connect(this, a, c);
            Assert.True(a.IsDirectlyConnectedTo(c));
            Assert.False(a.IsDirectlyConnectedTo(b));
        }
    }
}
