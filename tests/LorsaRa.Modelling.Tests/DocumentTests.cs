/*
 * Writes a perspective camera to XML with the serializers of Common, Math and Modelling
 * registered. It reads the camera back with the matching deserializators and activators, then
 * checks that field of view, near and far planes and the view matrix survive. The view comes from
 * SetView followed by a move, so the view read back must include both.
 */
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes.D3;

namespace LorsaRa.Modelling.Tests
{
    public class DocumentTests
    {
        [Fact]
        public void ACameraSavedInADocumentIsReadBackWithItsView()
        {
            var camera = new PerspectiveCameraNode(new Vector3(1, 2, 3), Vector3.E3, Vector3.E2, 30, 0.5, 500);
            camera.SetView(new Vector3(1, -1, 1).Normalized, Vector3.E2);
            camera.Transform(MatrixD3.Translation(0, 0, 1));

            // The reader registers its deserializators for the version it finds (r.Version), so it
            // follows whatever version the writer set.
            var writer = new Writer { Version = 40 };
            Common.Helper.AddXMLBasicTypeSerializators(writer);
            Common.Helper.AddXMLSerializators(writer);
            Math.Helper.AddXMLSerializators(writer);
            Helper.AddXMLSerializators(writer);
            var xml = Common.XML.Helper.SerializeToString(camera, writer);

            var reader = new Reader();
            reader.Initializators.Add(r =>
            {
                Common.Helper.AddXMLBasicTypeDeserializators(r.Version, r.Activators, r.XmlParsers);
                Common.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                Math.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
            });
            var copy = Assert.IsType<PerspectiveCameraNode>(Common.XML.Helper.DeserializeFromString(xml, reader));

            Assert.Equal(30, copy.FieldOfView);
            Assert.Equal(0.5, copy.NearPlaneDistance);
            Assert.Equal(500, copy.FarPlaneDistance);
            // The views are compared as 3D matrices within 1e-12.
            Assert.True(((MatrixD3)camera.View).Equals((MatrixD3)copy.View, 1e-12));
        }
    }
}
