using LorsaRa.Common.Connections;

namespace LorsaRa.Products.Connections
{
    /// <summary>
    /// Marks connections whose products' 3D models are joined: the model of the output port's
    /// product is placed so that its port sits on the input port.
    /// </summary>
    public class Model3DConnectionReactor : IConnectionReactor
    {
    }
}
