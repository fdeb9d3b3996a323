using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;

namespace AlvoNor.Products.Tests
{
    /// <summary>
    /// The 3D models and schema symbols that 012's factories give products (shown by 008's model
    /// and schema controls).
    /// </summary>
    public class GeometryTests
    {
        [Fact]
        public void UnitModelMainBoxHasTheDimensionsOfTheUnit()
        {
            var unit = TestProducts.CreateRm();

            var node = unit.Model3DNode();

            var box = Helper.MainBoxBoundingBox(node);
            Assert.Equal(new Vector3(unit.Width(), unit.Height(), unit.Depth()), box.Size);
            Assert.Equal(new Vector3(0.5, 0.45, 0.6), box.Size);
        }

        [Fact]
        public void ComponentSchemaSymbolPlacesItsPortsLeftAndRight()
        {
            var filter = TestProducts.CreateRmFilter();

            Assert.NotNull(filter.SchemaSymbolNode());

            var air = ((G2.RM.Filter.Specification)filter.Specification).Data.Air;
            var input = (PortOrientation<Vector2>)air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty];
            var output = (PortOrientation<Vector2>)air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty];
            Assert.True(input.Position.X1 < output.Position.X1);
        }
    }
}
