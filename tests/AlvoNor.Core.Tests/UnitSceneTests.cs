/*
 * Builds catalogue units and inspects copies of their 3D model and schema scene nodes. Add picks
 * the catalogue product whose type matches exactly and sets the unit type and horizontal
 * construction. Copy clones a node through a fresh cloning context, so the unit's own nodes are
 * left as they were. The tests check that nodes carry their products as tags, that the components'
 * schema symbols run in order along the x axis, that the air ports lie inside the casing, and that
 * service-space nodes stay hidden until the viewer is asked to show them.
 */
using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The 3D model and the schema of a unit as AlvoNor.Core.WPF's ProductModelControl and ProductSchemaControl
    /// fill their scenes: a copy of the unit's appearance node set to a viewer.
    /// </summary>
    [Collection(StartupCollection.Name)]
    public class UnitSceneTests
    {
        [Fact]
        public void RmeSchemaAndModelNodesCarryTheirProductsAndTheSymbolsFollowTheBranch()
        {
            var unit = Add("RME 800/315 F7 H1", UnitType.SummerWinterUnit);
            var model = Copy(unit.Unit.Model3DNode());
            var schema = Copy(unit.Unit.SchemaSymbolNode());

            // what ProductModelControl dimensions and both views select by
            Assert.Same(unit.Unit, model.Tag);
            Assert.Same(unit.Unit, schema.Tag);
            var components = unit.HVACUnit.Content.Select(i => i.Item).ToList();
            // Single requires each component to be the tag of exactly one schema node, so a
            // missing or doubled symbol fails here.
            var symbols = components.Select(c => schema.ThisAndAllChildren().Single(n => n.Tag == c)).ToList();
            Assert.Equal(3, symbols.Count);

            // filter, fan and heater one after the other from left to right
            var centres = symbols.Select(n => (n.GlobalBoundingBox.MinCorner.X1 + n.GlobalBoundingBox.MaxCorner.X1) / 2).ToList();
            Assert.Equal(centres.OrderBy(x => x), centres);
            Assert.Equal(3, centres.Distinct().Count());
        }

        [Fact]
        public void DuoventPortsLieInItsCasingAndItsServiceSpaceIsShownOnRequest()
        {
            var unit = Add("Duovent-DI 80 1H", UnitType.Recuperation);
            var casing = ((AlvoNor.Products.G3.Duovent.Data)unit.HVACUnit.Specification.Data).ShapeDescription.HorizontalShapeDesription;
            var ports = unit.HVACUnit.Ports().Where(p => p.IsAirFlowPort()).Select(p => p.Appearance3DModelPortData()).ToList();
            Assert.Equal(4, ports.Count);
            // Each port's X2 must stay within half the casing's A on either side; with A = 1.0
            // that range is −0.5 to 0.5.
            Assert.All(ports, p => Assert.InRange(p.Position.X2, -casing.A / 2, casing.A / 2));

            var viewer = new Viewer { Scene = new SceneNode<Vector3>(Copy(unit.Unit.Model3DNode())) };
            var space = viewer.Scene.ThisAndAllChildren().Where(n => n.Layer?.Id == AlvoNor.Products.Helper.ManipulationSpaceId).ToList();
            Assert.NotEmpty(space);
            // Service-space nodes exist in the copy, but none of them is visible until
            // ShowManipulationLayer is set.
            Assert.DoesNotContain(space, n => n.IsVisibleInStructure());
            viewer.ShowManipulationLayer = true;
            Assert.All(space, n => Assert.True(n.IsVisibleInStructure()));
        }

        private static UnitData Add(string type, UnitType unitType) =>
            RmeUnit.AddTo(Project.Project.CreateInitialized(), p => p.Type?.Current == type, o => { o.UnitType = unitType; o.HorizontalConstruction = true; }, 400, 100, 400, 100, 295.15);

        private static ISceneNode<V> Copy<V>(ISceneNode<V> node) where V : struct, IVector<V, double> =>
            (ISceneNode<V>)node.Clone(new SceneNodeCloningContext());

        /// <summary>The viewer of AlvoNor.Core.WPF's model control, without its render windows.</summary>
        private sealed class Viewer : SceneViewer3D
        {
            public Viewer() : base(false)
            {
            }

            protected override void FillDimensionBatches(List<DimensionDataBatch<Vector3>> batches)
            {
            }
        }
    }
}
