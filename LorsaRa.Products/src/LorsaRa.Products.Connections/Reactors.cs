using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Products.Connections
{
    /// <summary>
    /// Marks connections whose products' 3D models are joined: the model of the output port's
    /// product is placed so that its port sits on the input port.
    /// </summary>
    public class Model3DConnectionReactor : IConnectionReactor
    {
        public void OnConnected(IConnection connection) =>
            Place(connection, p => p.Model3DNode(), p => p.Appearance3DModelPortData(), (to, from) => MatrixD3.Translation(to - from), typeof(Model3DConnectionReactor));

        /// <summary>
        /// Moves the node of the output port's product so that its port sits on the input port:
        /// beside the input product's node for two components of a unit, inside it when the input
        /// product joined the product to itself (<see cref="Helper.ConnectModel3DNodes"/>, e.g. a
        /// damper's actuator). The products joined to the moved one so far move with it; when it
        /// is joined to others already (a recuperator reached by its second air path), the input
        /// product's side moves to it instead. Nothing between a unit and its components, or while
        /// a node or a port position is missing.
        /// </summary>
        internal static void Place<T>(IConnection connection, Func<Product, ISceneNode<T>> nodeOf, Func<IConnectionPort, PortOrientation<T>> portOf,
                                      Func<T, T, ITransformation<T, double>> translation, Type reactorType)
            where T : struct, IVector<T, double>
        {
            if (!(connection.Input.Owner is Product fixedProduct) || !(connection.Output.Owner is Product moved))
            {
                return;
            }
            bool inside = ReferenceEquals(connection.Owner, fixedProduct);
            if (!inside && !AreSiblings(fixedProduct, moved))
            {
                return;
            }
            ISceneNode<T> fixedNode = nodeOf(fixedProduct), movedNode = nodeOf(moved);
            PortOrientation<T> fixedPort = portOf(connection.Input), movedPort = portOf(connection.Output);
            if (fixedNode == null || movedNode == null || fixedPort == null || movedPort == null || ReferenceEquals(fixedNode, movedNode))
            {
                return;
            }
            if (inside)
            {
                fixedNode.Children.AddNotContained(movedNode);
                movedNode.Transform(translation(fixedPort.Position, movedPort.Transform(movedNode.Transformation).Position));
                return;
            }
            T target = fixedPort.Transform(fixedNode.Transformation).Position, current = movedPort.Transform(movedNode.Transformation).Position;
            var group = Joined(moved, connection, reactorType);
            var shift = translation(target, current);
            if (group.Count > 1)
            {
                group = Joined(fixedProduct, connection, reactorType);
                shift = translation(current, target);
            }
            if (group.Contains(fixedProduct) && group.Contains(moved))
            {
                return;
            }
            foreach (var product in group)
            {
                nodeOf(product)?.Transform(shift);
            }
        }

        /// <summary>
        /// Places the nodes of <paramref name="product"/>, made anew after its connections were
        /// (e.g. when a unit sets a component's regulator), as the placing reactors of those
        /// connections did.
        /// </summary>
        internal static void PlaceAgain(Product product)
        {
            foreach (var connection in product.Ports().SelectMany(p => p.Connections).Distinct().ToList())
            {
                foreach (var reactor in connection.Reactors.SelectMany(r => r is ConnectionReactorGroup g ? g.Reactors : new[] { r }))
                {
                    if (reactor is Model3DConnectionReactor || reactor is SchemaSymbolConnectionReactor)
                    {
                        reactor.OnConnected(connection);
                    }
                }
            }
        }

        private static bool AreSiblings(Product a, Product b) => !ReferenceEquals(a.Container, b) && !ReferenceEquals(b.Container, a);

        /// <summary>The products joined to <paramref name="start"/>, itself included, by the other connections that carry <paramref name="reactorType"/>.</summary>
        private static HashSet<Product> Joined(Product start, IConnection except, Type reactorType)
        {
            var found = new HashSet<Product> { start };
            var queue = new Queue<Product>(found);
            while (queue.Count > 0)
            {
                var product = queue.Dequeue();
                foreach (var c in product.Ports().SelectMany(p => p.Connections).Where(c => !ReferenceEquals(c, except) && !(c.Owner is Product)
                             && c.Reactors.Any(r => reactorType.IsInstanceOfType(r) || (r is ConnectionReactorGroup g && g.Reactors.Any(reactorType.IsInstanceOfType)))))
                {
                    foreach (var other in new[] { c.Input.Owner, c.Output.Owner }.OfType<Product>())
                    {
                        if (AreSiblings(product, other) && found.Add(other))
                        {
                            queue.Enqueue(other);
                        }
                    }
                }
            }
            return found;
        }
    }

    /// <summary>
    /// Marks a connection that the schema (2D symbol) drawing shows as a line between the symbols
    /// of the connected owners: the symbol of the output port's product is placed so that its
    /// port sits on the input port.
    /// </summary>
    public class SchemaSymbolConnectionReactor : IConnectionReactor
    {
        public void OnConnected(IConnection connection) =>
            Model3DConnectionReactor.Place(connection, p => p.SchemaSymbolNode(), p => p.AppearanceSchemaSymbolPortData(), (to, from) => MatrixD2.Translation(to - from), typeof(SchemaSymbolConnectionReactor));
    }
}
