/*
 * Exports small scenes to DXF text in millimetres and inspects the text as group-code and value
 * pairs. The Entities helper cuts the ENTITIES section into one list per entity, each beginning at
 * a code 0 pair. The checks cover entity counts, polyline flags, vertices, text, layers, the
 * colour index, unit scaling and the $INSUNITS header. One scene is exported as faces and the
 * other with surfaces as polylines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorsaRa.Common.Qualities;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.IO;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;

namespace LorsaRa.Modelling.Tests
{
    public class DxfTests
    {
        /// <summary>The file as (group code, value) pairs.</summary>
        private static List<(int Code, string Value)> Pairs(string dxf)
        {
            // A DXF file alternates a code line with a value line. Splitting on CRLF and stepping
            // by two pairs them up, and the i + 1 bound drops a last line that has no partner.
            // Only the code is trimmed, so values keep their exact text.
            var lines = dxf.Split("\r\n");
            var pairs = new List<(int, string)>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                pairs.Add((int.Parse(lines[i].Trim()), lines[i + 1]));
            }
            return pairs;
        }

        /// <summary>The entities of the ENTITIES section, each as its pairs.</summary>
        private static List<List<(int Code, string Value)>> Entities(string dxf)
        {
            var pairs = Pairs(dxf);
            // If the pair is absent, IndexOf gives -1 and the scan starts at the first pair.
            var start = pairs.IndexOf((2, "ENTITIES")) + 1;
            var end = pairs.FindIndex(start, p => p == (0, "ENDSEC"));
            var entities = new List<List<(int, string)>>();
            for (int i = start; i < end; i++)
            {
                // A code 0 pair names a new entity. Every pair after it belongs to that entity
                // until the next code 0.
                if (pairs[i].Item1 == 0)
                {
                    entities.Add(new List<(int, string)>());
                }
                entities[^1].Add(pairs[i]);
            }
            return entities;
        }

        private static string Export(IEnumerable<ISceneNode<Vector3>> nodes, ISceneViewMode<Vector3> viewMode, bool asPolylines)
        {
            // The unit is the metre with the milli prefix, so scene lengths in metres come out
            // multiplied by 1000.
            var millimetre = Common.Qualities.Helper.Multiply(SI.Base.Meter, SI.Prefixes.Milli);
            var writer = new StringWriter();
            Dxf.Write(new Dxf.ExportData("unused.dxf", nodes, viewMode, millimetre, asPolylines), writer);
            return writer.ToString();
        }

        [Fact]
        public void ASmallSceneExportedToDxfContainsItsEntities()
        {
            var walls = new SceneNodeLayer(Guid.NewGuid(), "Walls");
            var box = new Cuboid(new Size3(1, 1, 1)).Node3D();
            box.Transform(MatrixD3.Translation(2, 0, 0));
            var line = new Polyline(Vector3.Zero, new Vector3(0, 1, 0)).Node3D(new CurveMaterial<Vector3>(1, new ColorBrush(Common.Colors.Colors.Red)));
            var label = new TextNode("AHU 1", new TextMaterial<Vector3>("Arial", 9));
            var group = new GroupNode(box, line, label) { Layer = walls };
            var hidden = new Cuboid(new Size3(1, 1, 1)).Node3D();
            // The disabled node is exported alongside the group and must leave no trace in the
            // output.
            hidden.IsEnabled = false;
            var viewMode = new SceneViewMode<Vector3>(new SurfaceMaterial<Vector3>(SurfaceModes.Fill, new ColorBrush(Common.Colors.Colors.White)));

            var dxf = Export(new ISceneNode<Vector3>[] { group, hidden }, viewMode, false);
            var entities = Entities(dxf);

            // Six faces of the box (one 3D face each), the line as an open polyline of two vertices,
            // the text; nothing of the disabled node; all on the group's layer.
            Assert.Equal(6, entities.Count(e => e[0].Value == "3DFACE"));
            var polyline = Assert.Single(entities, e => e[0].Value == "POLYLINE");
            // Code 70 holds the polyline flags, and 8 is the 3D polyline bit without the closed
            // bit 1.
            Assert.Contains((70, "8"), polyline);
            Assert.Equal(2, entities.Count(e => e[0].Value == "VERTEX"));
            Assert.Equal(1, entities.Count(e => e[0].Value == "SEQEND"));
            var text = Assert.Single(entities, e => e[0].Value == "TEXT");
            Assert.Contains((1, "AHU 1"), text);
            Assert.All(entities.Where(e => e[0].Value != "SEQEND"), e => Assert.Contains((8, "Walls"), e));
            // Colour index 1 in DXF is red, which matches the line's red brush.
            Assert.Contains((62, "1"), polyline);

            // Lengths are in millimetres: the box spans 1500..2500 along the first axis.
            var xs = entities.Where(e => e[0].Value == "3DFACE").SelectMany(e => e.Where(p => p.Code >= 10 && p.Code <= 13)).Select(p => double.Parse(p.Value, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            Assert.Equal(1500, xs.Min(), 6);
            Assert.Equal(2500, xs.Max(), 6);
            var pairs = Pairs(dxf);
            // In the DXF header, $INSUNITS value 4 means millimetres.
            Assert.Equal((70, "4"), pairs[pairs.IndexOf((9, "$INSUNITS")) + 1]);
            // The layer table, from the LAYER entry to its ENDTAB, must define the Walls layer.
            Assert.Contains((2, "Walls"), pairs.SkipWhile(p => p != (2, "LAYER")).TakeWhile(p => p != (0, "ENDTAB")));
        }

        [Fact]
        public void SurfacesExportedAsPolylinesAreClosedOutlines()
        {
            var box = new Cuboid(new Size3(1, 1, 1)).Node3D(new SurfaceMaterial<Vector3>(SurfaceModes.Fill, new ColorBrush(Common.Colors.Colors.White)));

            // No view mode is given and surfaces are written as polylines.
            var entities = Entities(Export(new ISceneNode<Vector3>[] { box }, null, true));

            Assert.DoesNotContain(entities, e => e[0].Value == "3DFACE");
            var polylines = entities.Where(e => e[0].Value == "POLYLINE").ToList();
            Assert.Equal(6, polylines.Count);
            // Flag 9 is the 3D polyline bit 8 plus the closed bit 1, so each face is a closed
            // outline.
            Assert.All(polylines, p => Assert.Contains((70, "9"), p));
            // Six faces with four corners each give 24 vertices.
            Assert.Equal(24, entities.Count(e => e[0].Value == "VERTEX"));
            // Without a layer on the node, every entity goes to layer "0".
            Assert.All(entities.Where(e => e[0].Value != "SEQEND"), e => Assert.Contains((8, "0"), e));
        }
    }
}
