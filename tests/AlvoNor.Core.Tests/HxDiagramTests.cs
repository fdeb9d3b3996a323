using System.Buffers.Binary;
using LorsaRa.Physics.Flows.Characteristics.HxDiagram;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class HxDiagramTests
    {
        [Fact]
        public void HxDiagramProvider_GivesTheViewersDiagram_WithItsAxesAndBackground()
        {
            var catalogue = Startup.Open();
            // as AlvoNor.Core.WPF AlvoNorInitialization.OnInit fills the provider and HxDiagramViewer picks from it
            Provider.Instance.Diagrams = new IHxDiagram[] { new FormulaHxDiagram(100000), catalogue.Query<GraphHxDiagram>().First() };
            var diagram = Provider.Instance.Diagrams.OfType<GraphHxDiagram>().FirstOrDefault(d => d.AtmosphericPressure == 100000);

            Assert.NotNull(diagram);
            // the viewer draws its plot 446 × 705 px from 32 px left and 40 px up of the picture's
            // lower-left corner, the Y axis from -25 to 50 °C
            byte[] png = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", diagram.Page.BackgroundUri.OriginalString));
            Assert.InRange(32 + 446, 0, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)));
            Assert.InRange(40 + 705, 0, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
            Assert.Equal(0.0, diagram.YAxis.GetValue(-25), 9);
            Assert.Equal(1.0, diagram.YAxis.GetValue(50), 9);
            // 22 °C / 50 % holds about 8.3 g/kg, well inside the humidity axis
            Assert.InRange(diagram.XAxis.GetValue(8.3), 0.1, 0.5);
        }
    }
}
