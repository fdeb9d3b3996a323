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
            Place(connection, p => p.Model3DNode(), p => p.Appearance3DModelPortData(), (to, from) => MatrixD3.Translation(to - from));

        /// <summary>
        /// Moves the node of the output port's product so that its port sits on the input port:
        /// beside the input product's node for two components of a unit, inside it when the input
        /// product joined the product to itself (<see cref="Helper.ConnectModel3DNodes"/>, e.g. a
        /// damper's actuator). Nothing between a unit and its components, or while a node or a
        /// port position is missing.
        /// </summary>
        internal static void Place<T>(IConnection connection, Func<Product, ISceneNode<T>> nodeOf, Func<IConnectionPort, PortOrientation<T>> portOf,
                                      Func<T, T, ITransformation<T, double>> translation)
            where T : struct, IVector<T, double>
        {
            if (!(connection.Input.Owner is Product fixedProduct) || !(connection.Output.Owner is Product moved))
            {
                return;
            }
            bool inside = ReferenceEquals(connection.Owner, fixedProduct);
            if (!inside && (ReferenceEquals(moved.Container, fixedProduct) || ReferenceEquals(fixedProduct.Container, moved)))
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
            }
            T target = inside ? fixedPort.Position : fixedPort.Transform(fixedNode.Transformation).Position;
            movedNode.Transform(translation(target, movedPort.Transform(movedNode.Transformation).Position));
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
            Model3DConnectionReactor.Place(connection, p => p.SchemaSymbolNode(), p => p.AppearanceSchemaSymbolPortData(), (to, from) => MatrixD2.Translation(to - from));
    }
}
