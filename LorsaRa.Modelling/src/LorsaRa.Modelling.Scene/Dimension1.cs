using System.Collections.Generic;
using System.Linq;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// A label drawn in the 2D overlay: a text put at <see cref="TargetPoint"/> +
    /// <see cref="OutgoingDirection"/>, a line from the target point to it and a mark at the
    /// target point.
    /// </summary>
    public class Dimension1
    {
        /// <summary>
        /// Creates a label drawn with <paramref name="textMaterial"/> and, for its lines,
        /// <paramref name="material"/>.
        /// </summary>
        public Dimension1(TextMaterial<Vector2> textMaterial, SurfaceMaterial<Vector2> material = null)
        {
            TextMaterial = textMaterial;
            Material = material;
        }

        /// <summary>Material of the text.</summary>
        public TextMaterial<Vector2> TextMaterial { get; }

        /// <summary>Material of the line and the mark.</summary>
        public SurfaceMaterial<Vector2> Material { get; set; }

        /// <summary>The text.</summary>
        public string Value { get; set; }

        /// <summary>The point labelled.</summary>
        public Vector2 TargetPoint { get; set; }

        /// <summary>From the target point to the text.</summary>
        public Vector2 OutgoingDirection { get; set; }

        /// <summary>The direction the text runs in.</summary>
        public Vector2 ValueDirection { get; set; } = Vector2.E1;

        /// <summary>How far the text sits beside its line.</summary>
        public double TextYOffset { get; set; }

        /// <summary>Size of the mark at the target point.</summary>
        public double EndSize { get; set; }

        /// <summary>The text node; made by <see cref="UpdateTextNode"/>.</summary>
        public Nodes.D2.TextNode TextNode { get; protected set; }

        /// <summary>The line node; null for none.</summary>
        public ISceneNode<Vector2> LineNode { get; private set; }

        /// <summary>The mark node; null for none.</summary>
        public ISceneNode<Vector2> LineNodeEnd { get; private set; }

        /// <summary>The nodes of the label.</summary>
        public IEnumerable<ISceneNode<Vector2>> Nodes => new[] { LineNode, LineNodeEnd, TextNode }.Where(n => n != null);

        /// <summary>Makes the nodes again from the properties.</summary>
        public void Update()
        {
            LineNode = UpdateLineNode();
            LineNodeEnd = UpdateLineNodeEnd();
            UpdateTextNode();
        }

        /// <summary>The line from the target point to the text.</summary>
        protected virtual ISceneNode<Vector2> UpdateLineNode()
        {
            if (OutgoingDirection.IsZero)
            {
                return null;
            }
            return Line(TargetPoint, TargetPoint + OutgoingDirection, Material);
        }

        /// <summary>The mark at the target point.</summary>
        protected virtual ISceneNode<Vector2> UpdateLineNodeEnd()
        {
            if (EndSize <= 0)
            {
                return null;
            }
            var h = EndSize / 2;
            var p = TargetPoint;
            var square = new PolygonMesh<Vector2>(
                new[] { new Vector2(p.X1 - h, p.X2 - h), new Vector2(p.X1 + h, p.X2 - h), new Vector2(p.X1 + h, p.X2 + h), new Vector2(p.X1 - h, p.X2 + h) },
                new[] { new IndexPolygon(0, 1, 2, 3) });
            return new Nodes.D2.GeometryNode<PolygonMesh<Vector2>>(square, Material);
        }

        /// <summary>Makes or updates the text node at the end of the line.</summary>
        protected virtual void UpdateTextNode()
        {
            var textNode = TextNode ?? new Nodes.D2.TextNode(Value, TextMaterial);
            textNode.Value = Value;
            textNode.Transformation = MatrixD2.Translation(TargetPoint + OutgoingDirection);
            TextNode = textNode;
        }

        /// <summary>A node of the line from <paramref name="start"/> to <paramref name="end"/>.</summary>
        protected static ISceneNode<Vector2> Line(Vector2 start, Vector2 end, SurfaceMaterial<Vector2> material)
        {
            var mesh = new PolylineMesh<Vector2>(new[] { start, end }, new[] { new IndexPolyline(0, 1) });
            return new Nodes.D2.GeometryNode<PolylineMesh<Vector2>>(mesh, (IMaterial<Vector2>)material?.Wire ?? material);
        }
    }

    /// <summary>
    /// A label with only its text, no line and no mark.
    /// </summary>
    public class Dimension1WithoutLines : Dimension1
    {
        /// <summary>Creates a label drawn with <paramref name="textMaterial"/>.</summary>
        public Dimension1WithoutLines(TextMaterial<Vector2> textMaterial)
            : base(textMaterial)
        {
        }

        /// <inheritdoc/>
        protected override ISceneNode<Vector2> UpdateLineNode()
        {
            return null;
        }

        /// <inheritdoc/>
        protected override ISceneNode<Vector2> UpdateLineNodeEnd()
        {
            return null;
        }
    }

    /// <summary>
    /// A measure drawn in the 2D overlay: a dimension line parallel to the measured points, set
    /// off by <see cref="Offset"/>, extension lines back to the points, ticks and the value.
    /// </summary>
    public class Dimension2
    {
        /// <summary>Creates a measure.</summary>
        public Dimension2(TextMaterial<Vector2> textMaterial, SurfaceMaterial<Vector2> material = null)
        {
            TextMaterial = textMaterial;
            Material = material;
        }

        /// <summary>Material of the text.</summary>
        public TextMaterial<Vector2> TextMaterial { get; }

        /// <summary>Material of the lines.</summary>
        public SurfaceMaterial<Vector2> Material { get; set; }

        /// <summary>The text.</summary>
        public string Value { get; set; }

        /// <summary>First point measured.</summary>
        public Vector2 Start { get; set; }

        /// <summary>Second point measured.</summary>
        public Vector2 End { get; set; }

        /// <summary>From the measured points to the dimension line.</summary>
        public Vector2 Offset { get; set; }

        /// <summary>Size of the ticks at the ends.</summary>
        public double EndSize { get; set; }

        /// <summary>The nodes of the measure.</summary>
        public IList<ISceneNode<Vector2>> Nodes { get; } = new List<ISceneNode<Vector2>>();

        /// <summary>Makes the nodes again from the properties.</summary>
        public void Update()
        {
            Nodes.Clear();
            var a = Start + Offset;
            var b = End + Offset;
            var lineMaterial = (IMaterial<Vector2>)Material?.Wire ?? Material;
            var mesh = new PolylineMesh<Vector2>(new[] { Start, a, b, End }, new[] { new IndexPolyline(0, 1), new IndexPolyline(1, 2), new IndexPolyline(3, 2) });
            if (EndSize > 0 && !(b - a).IsZero)
            {
                var along = (b - a).Normalized * (EndSize / 2);
                var tick = new Vector2(along.X1 - along.X2, along.X2 + along.X1);
                var n = mesh.Points.Count;
                mesh.Points.AddRange(new[] { a - tick, a + tick, b - tick, b + tick });
                mesh.ChildrenIndexes.Add(new IndexPolyline(n, n + 1));
                mesh.ChildrenIndexes.Add(new IndexPolyline(n + 2, n + 3));
            }
            Nodes.Add(new Nodes.D2.GeometryNode<PolylineMesh<Vector2>>(mesh, lineMaterial));
            var text = new Nodes.D2.TextNode(Value, TextMaterial);
            var middle = (a + b) / 2;
            var transformation = MatrixD2.Rotation(TextAngle(b - a));
            transformation.Append(MatrixD2.Translation(middle));
            text.Transformation = transformation;
            Nodes.Add(text);
        }

        /// <summary>The angle of text along <paramref name="direction"/>, kept readable (never upside down).</summary>
        private static double TextAngle(Vector2 direction)
        {
            if (direction.IsZero)
            {
                return 0;
            }
            var angle = System.Math.Atan2(direction.X2, direction.X1);
            if (angle > System.Math.PI / 2 + 1e-9)
            {
                angle -= System.Math.PI;
            }
            else if (angle <= -System.Math.PI / 2 + 1e-9)
            {
                angle += System.Math.PI;
            }
            return angle;
        }
    }
}
