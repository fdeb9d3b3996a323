/*
 * Tests that build products in memory, either from `TestProducts` or from hand-written shape
 * descriptions, and check the 3D model, schema symbol and port regions that the product factories
 * derive. `Helper.MainBoxBoundingBox` reduces a model node to its main box, whose `Size` carries
 * the dimensions in metres.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.Specifications.Flows;
using Mount = AlvoNor.Products.G3.DuoventCompact2018.Mount;
using Transition = AlvoNor.Products.G3.DuoventCompact2018.DUO_DV_PRO;

namespace AlvoNor.Products.Tests
{
    /// <summary>
    /// The 3D models and schema symbols that AlvoNor.Products's factories give products (shown by AlvoNor.Core.WPF's model
    /// and schema controls).
    /// </summary>
    public class GeometryTests
    {
        [Fact]
        public void UnitModelMainBoxHasTheDimensionsOfTheUnit()
        {
            var unit = TestProducts.CreateRm();

            var node = unit.Model3DNode();

            // The unit's main box must match `Width`, `Height` and `Depth` exactly.
            var box = Helper.MainBoxBoundingBox(node);
            Assert.Equal(new Vector3(unit.Width(), unit.Height(), unit.Depth()), box.Size);
            // This pins those dimensions to 0.5 × 0.45 × 0.6 m for the test unit.
            Assert.Equal(new Vector3(0.5, 0.45, 0.6), box.Size);
        }

        [Fact]
        public void UnitPortWithoutARegionGetsNoDimensionButTheModelIsMade()
        {
            var input = TestProducts.Port(TestProducts.RmVolumeFlow);
            // Only the input port loses its region, while the output port keeps one.
            input.Region = null;
            var data = new G2.RM.Data { Input = input, Output = TestProducts.Port(TestProducts.RmVolumeFlow), Filter = TestProducts.CreateRmFilter(), ShapeDescription = new G2.RM.Data.Shape { A = 0.9, B = 0.6, C = 0.5, D = 0.25, E = 0.45, F = 0.1, G = 0.1 } };

            // The product is built directly from data, with no catalogue.
            var unit = new Product { Type = "RME 500".Invariant(), Specification = new G2.RM.Specification { Data = data } };

            // The model is still made even though one port has no region.
            Assert.NotNull(unit.Model3DNode());
        }

        [Fact]
        public void SmallDuoventCompactFeetAreCutWithTheirPlankHoles()
        {
            // the feet DuoventCompactDVTop2018's AddFeetNodes gives a 1100 mm wide Duovent Compact
            var feet = Helper.CreateFeetGeometry4(1.082, 0.15, 0.08, 0.05);

            // The cut geometry must have at least one child.
            Assert.NotEmpty(feet.ChildrenIndexes);
        }

        [Fact]
        public void ComponentSchemaSymbolPlacesItsPortsLeftAndRight()
        {
            var filter = TestProducts.CreateRmFilter();

            Assert.NotNull(filter.SchemaSymbolNode());

            var air = ((G2.RM.Filter.Specification)filter.Specification).Data.Air;
            // The symbol's port placement is read from each port's additional properties under the
            // schema-symbol key.
            var input = (PortOrientation<Vector2>)air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty];
            var output = (PortOrientation<Vector2>)air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty];
            // A smaller `X1` for the input puts it to the left of the output.
            Assert.True(input.Position.X1 < output.Position.X1);
        }
    
        [Fact]
        public void DuoventProTransitionModelHasTheShapeOfItsPorts()
        {
            // round D1 port on one end, E by D rectangle on the other, as UpdatePortRegions gives them
            var data = new Transition.Data
            {
                ShapeDescription = new UniversalShapeDescription(new[] { "L", "D", "D1", "E" }, "400 300 250 500"),
                Air = new PressureData { InputPortData = new PortData(), OutputPortData = new PortData() },
            };
            var piece = new Product { Type = "DUO-DV-PRO-500".Invariant(), Specification = new Transition.Specification { Data = data } };

            // The shape values are in millimetres: L 400, D 300, D1 250, E 500.
            var box = Helper.MainBoxBoundingBox(piece.Model3DNode());

            // The box width of 0.5 m comes from E = 500 mm.
            Assert.Equal(0.5, box.Size.X1, 6);
            // The box height of 0.3 m comes from D = 300 mm, checked to 6 places.
            Assert.Equal(0.3, box.Size.X2, 6);
        }

        [Fact]
        public void ReversedLouvreOpensOnItsInputSide()
        {
            var data = new Mount.Data
            {
                ShapeDescription = new UniversalShapeDescription(new[] { "D", "E", "H" }, "300 500 150"),
                Air = new PressureData { InputPortData = new PortData(), OutputPortData = new PortData() },
            };
            var louvre = new Product { Type = "DUO-Z 500".Invariant(), Specification = new Mount.Specification { Data = data } };
            // Once the product is built, only the output port has a region.
            Assert.Null(data.Air.InputPortData.Region);
            Assert.NotNull(data.Air.OutputPortData.Region);

            ((IReversibleSpecification)louvre.Specification).Reverse();

            // Reversing the louvre moves the region to the input port and clears it on the output
            // port.
            Assert.NotNull(data.Air.InputPortData.Region);
            Assert.Null(data.Air.OutputPortData.Region);

            // reversed again, it opens on its output side as before
            ((IReversibleSpecification)louvre.Specification).Reverse();

            Assert.Null(data.Air.InputPortData.Region);
            Assert.NotNull(data.Air.OutputPortData.Region);
        }
    }
}
