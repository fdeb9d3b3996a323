using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Modelling.WPF
{
    /// <summary>
    /// The values an editor of scene geometry in vectors <typeparamref name="V"/> edits: a distance
    /// and the width, height and depth of a size, all in metres. <see cref="Helper"/> gives each a
    /// validation rule that keeps it at zero or more.
    /// </summary>
    public class EditorData<V>
        where V : struct, IVector<V, double>
    {
        public static readonly DynamicProperty DistanceProperty = DynamicProperty.Register("Distance", typeof(EditorData<V>), 0.0);

        public static readonly DynamicProperty WidthProperty = DynamicProperty.Register("Width", typeof(EditorData<V>), 0.0);

        public static readonly DynamicProperty HeightProperty = DynamicProperty.Register("Height", typeof(EditorData<V>), 0.0);

        public static readonly DynamicProperty DepthProperty = DynamicProperty.Register("Depth", typeof(EditorData<V>), 0.0);
    }
}
