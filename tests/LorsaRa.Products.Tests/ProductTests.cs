/*
 * Builds units of two ducts joined by a UniversalCompoundSpecification and checks what the
 * compound makes of them. The checks cover containment, one flow path through both ducts, 3D and
 * schema placement, noise and pressure through a solve, port-based product queries, re-setting
 * after data changes, suppression of that re-setting, cloning, specification-type conditions and
 * an XML round trip. CreateDuct and CreateUnit are the shared builders: the unit joins the first
 * duct's outlet, port 1, to the second duct's inlet, port 0. AssertOnePathThroughBothDucts is the
 * structural check reused after cloning and after reading back from XML.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Conditions;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Noises;
using NoiseCharacteristic = LorsaRa.Physics.Noises.Characteristics.Characteristic;
using PressureCondition = LorsaRa.Physics.Flows.Conditions.Pressure.Condition;
using NoiseProcessor = LorsaRa.Physics.Noises.Characteristics.Processor;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.Specifications;
using ConnectionsHelper = LorsaRa.Common.Connections.Helper;

namespace LorsaRa.Products.Tests
{
    public class ProductTests
    {
        /// <summary>
        /// The type is set from an invariant string, and the width goes into the duct data that the
        /// specification reads.
        /// </summary>
        private static Product CreateDuct(double width) =>
            new Product { Type = "Duct".Invariant(), Specification = new DuctSpecification { Data = new DuctData { Width = width } } };

        /// <summary>A unit of two ducts, the first joined to the second.</summary>
        private static (Product Unit, Product First, Product Second) CreateUnit(Product first = null, Product second = null)
        {
            // Callers may pass prepared ducts. Otherwise widths 0.4 and 0.6 are used, and the
            // placement tests rely on these widths.
            first ??= CreateDuct(0.4);
            second ??= CreateDuct(0.6);
            var specification = new UniversalCompoundSpecification { Data = new UniversalCompoundSpecificationData() };
            // A single join record: first's port 1 to second's port 0.
            specification.Data.ProductConnectionsData.Add(specification.CreateConnectionData(first, first.Ports()[1], second, second.Ports()[0]));
            var unit = new Product { Type = "Unit".Invariant(), Specification = specification };
            return (unit, first, second);
        }

        private static void AssertOnePathThroughBothDucts(Product unit, Product first, Product second)
        {
            // The unit has exactly two ports: the free inlet of the first duct and the free outlet
            // of the second, in that order.
            var ports = unit.Ports();
            Assert.Equal(2, ports.Count);
            Assert.True(unit.IsInput(ports[0]));
            Assert.False(unit.IsInput(ports[1]));
            // Exactly one path leads from the unit's ports, and it ends on the unit outlet.
            var path = Assert.Single(ConnectionsHelper.FindConnectionPaths(ports));
            Assert.Same(ports[1], path.Output);
            // Unit inlet → first duct → second duct → unit outlet, each duct through its own flow.
            Assert.Equal(new[] { first, second, unit }, path.Connections.Select(c => c.Output.Owner).OfType<Product>().Distinct());
            // Two connections run between duct specification ports, one inside each duct, and
            // every connection carries the air-inlet tag.
            Assert.Equal(2, path.Connections.Count(c => c.Input.Owner is DuctSpecification && c.Output.Owner is DuctSpecification));
            Assert.All(path.Connections, c => Assert.Equal(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag, c.FlowConnectionTag()));
        }

        [Fact]
        public void CompoundSpecificationMakesTheComponentsContentAndConnectsThemThroughTheUnitPorts()
        {
            var (unit, first, second) = CreateUnit();

            Assert.Equal(new[] { first, second }, unit.Content.Select(i => i.Item));
            Assert.Same(unit, first.Container);
            // The duct data reaches the product: the second duct's width reads back as 0.6.
            Assert.Equal(0.6, second.Width());
            AssertOnePathThroughBothDucts(unit, first, second);
        }

        [Fact]
        public void ComponentsOfAUnitArePlacedPortOnPort()
        {
            var (_, first, second) = CreateUnit();

            // The second duct's inlet (0.3 behind its centre) sits on the first duct's outlet (0.2 before its centre).
            Assert.Equal(new Vector3(0, 0, 0.5), second.Model3DNode().Transformation.TransformPoint(Vector3.Zero));
            // In the schema the second duct is offset by 1 along x.
            Assert.Equal(new Vector2(1, 0), second.SchemaSymbolNode().Transformation.TransformPoint(Vector2.Zero));
            // The first duct is the anchor and gets no 3D transformation.
            Assert.Null(first.Model3DNode().Transformation);
        }

        [Fact]
        public void UnitPortsTakeThePlacesOfTheirComponentPorts()
        {
            var (unit, _, _) = CreateUnit();
            var ports = unit.Ports();

            // The unit inlet is the first duct's inlet, 0.2 behind its centre. The outlet is the
            // second duct's outlet, at 0.5 + 0.3 = 0.8 along z.
            Assert.Equal(new Vector3(0, 0, -0.2), ports[0].Appearance3DModelPortData().Position);
            Assert.Equal(new Vector3(0, 0, 0.8), ports[1].Appearance3DModelPortData().Position);
            // In the schema the outlet lies at 1.5 along x and points along E1.
            Assert.Equal(new Vector2(1.5, 0), ports[1].AppearanceSchemaSymbolPortData().Position);
            Assert.Equal(Vector2.E1, ports[1].AppearanceSchemaSymbolPortData().Direction);
        }

        [Fact]
        public void NoiseOfAFanReachesTheFlowAndASilencerTakesSomeOfIt()
        {
            // A noise with only the 1000 Hz band set.
            static Noise Level(double decibels) => new Noise(new AcousticData(WeightFilter.None) { [1000.0] = decibels });
            Product fan = CreateDuct(0.4), silencer = CreateDuct(0.6);
            ((DuctSpecification)fan.Specification).Data.Air.NoiseCharacteristic = new NoiseCharacteristic { Noises = { [0.5] = Level(60.0), [1.0] = Level(70.0) } };
            ((DuctSpecification)silencer.Specification).Data.Air.NoiseCharacteristic = new NoiseCharacteristic { Attenuates = true, Noises = { [1.0] = Level(10.0) } };
            // The fan emits 60 dB at state 0.5 and 70 dB at 1.0. The silencer's characteristic is
            // marked Attenuates, with 10 dB at state 1.0.
            var (unit, _, _) = CreateUnit(fan, silencer);
            var path = Assert.Single(ConnectionsHelper.FindConnectionPaths(unit.Ports()));
            // The fan's specification sets the noise state on its flow connection.
            NoiseProcessor.SetNoiseState(((DuctSpecification)fan.Specification).Ports[0].InputConnections.First(), "Winter", 0.5);
            // The input flow carries no noise, so all output noise comes from the ducts.
            path.Input.SetFlow(new Flow(), "Winter");

            Assert.True(FlowConnectionReactor.Solve(new[] { path }, null, "Winter"));

            // The fan's 60 dB at state 0.5, less the silencer's 10 dB, gives 50 dB.
            Assert.Equal(50.0, path.Output.GetFlow("Winter").Noise().AcousticData[1000.0], 9);
        }

        [Fact]
        public void WizardPressureConditionTakesOnlyUnitsThatGiveTheAskedPressure()
        {
            // A unit whose first duct raises (a fan) or lowers (a filter) the pressure by 250 Pa at 0.5 m³/s.
            static Product Unit(double gradientAtNoFlow)
            {
                // The spline runs linearly from gradientAtNoFlow at zero flow to zero at full
                // flow. With +1 the duct acts as a fan, with -1 as a filter.
                var characteristic = new VolumeFlowDependantGraphCharacteristic();
                characteristic.Page = characteristic.CreatePage(3600.0, 500.0, 0.0, 0.0);
                characteristic.SplineSetInterpolation.Items.Add(new SplineSetItem(new LinearSplineInterpolation(new Vector2(0.0, gradientAtNoFlow), new Vector2(1.0, 0.0)), 1.0));
                var duct = CreateDuct(0.4);
                ((DuctSpecification)duct.Specification).Data.Air.PressureCharacteristic = characteristic;
                // The prepared duct becomes the first component; the second is a default 0.6 duct.
                return CreateUnit(duct).Unit;
            }
            string tag = LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag;
            var asked = new Flow();
            asked.SetVolumeFlow(0.5);
            // Condition data under the air-inlet tag, holding the asked 0.5 m³/s flow and a clone
            // of it.
            var flowData = new MultiFlowData { MultiData = { [tag] = new OneFlowConditionData(asked, (Flow)asked.Clone(), null) } };
            // PortProviderCondition wraps a Winter flow-condition group whose pressure condition
            // uses the HigherThanOrEqual mode on the air-inlet tag.
            var condition = new PortProviderCondition(new FlowConditionGroup("Winter", flowData, new PressureCondition("Winter", flowData, tag, PressureCondition.Modes.HigherThanOrEqual)));
            Product filterUnit = Unit(-1.0);

            // The fan unit satisfies the condition and the filter unit does not. After the failed
            // check, the filter unit's outlet holds no Winter flow.
            Assert.True(condition.IsSatisfied(Unit(1.0)));
            Assert.False(condition.IsSatisfied(filterUnit));
            Assert.Null(filterUnit.Ports()[1].GetFlow("Winter"));
        }

        [Fact]
        public void ProductsBetweenPortsGivesTheComponentsAlongTheBranchInFlowOrder()
        {
            var (unit, first, second) = CreateUnit();
            var path = Assert.Single(ConnectionsHelper.FindConnectionPaths(unit.Ports()));

            // With true the unit itself comes first, followed by the components in flow order;
            // with false only the components are given. Searching from the outlet back to the
            // inlet finds nothing.
            Assert.Equal(new[] { unit, first, second }, path.Input.ProductsBetweenPorts(path.Output, true));
            Assert.Equal(new[] { first, second }, path.Input.ProductsBetweenPorts(path.Output, false));
            Assert.Empty(path.Output.ProductsBetweenPorts(path.Input, true));
        }

        [Fact]
        public void ChangingTheDataSetsTheSpecificationToItsOwnerAgain()
        {
            var (unit, first, second) = CreateUnit();
            var third = CreateDuct(0.8);
            var specification = (UniversalCompoundSpecification)unit.Specification;

            (second.Specification as DuctSpecification).Data.Width = 0.5;
            // Changing the second duct's width and adding a join to a third duct both make the
            // specification set itself again. The new width therefore shows, and the third duct
            // joins both the unit and the path.
            specification.Data.ProductConnectionsData.Add(specification.CreateConnectionData(second, second.Ports()[1], third, third.Ports()[0]));

            Assert.Equal(0.5, second.Width());
            Assert.Same(unit, third.Container);
            var path = Assert.Single(ConnectionsHelper.FindConnectionPaths(unit.Ports()));
            Assert.Equal(new[] { first, second, third, unit }, path.Connections.Select(c => c.Output.Owner).OfType<Product>().Distinct());
        }

        [Fact]
        public void SuppressedSpecificationSetsOnceWhenReleasedAndNotAtAllWhenAskedNotTo()
        {
            var duct = CreateDuct(0.4);
            var specification = (DuctSpecification)duct.Specification;

            // Inside the scope the data change is not applied; disposing the default scope sets
            // the specification once, with the latest data.
            using (specification.SuppressSpecificationSet())
            {
                specification.Data.Width = 0.7;
                Assert.Equal(0.4, duct.Width());
            }
            Assert.Equal(0.7, duct.Width());

            // With false, disposing the scope skips the set, so the width stays at 0.7.
            using (specification.SuppressSpecificationSet(false))
            {
                specification.Data.Width = 0.9;
            }
            Assert.Equal(0.7, duct.Width());
        }

        [Fact]
        public void CloneWithContextCopiesTheComponentsOnceAndJoinsTheCopies()
        {
            var (unit, first, second) = CreateUnit();

            // Cloning runs through a fresh CloningContext. The test expects each component to be
            // copied once and the join to point at the copies.
            var clone = unit.CloneWithContext(new CloningContext());

            var firstClone = clone.Content[0].Item;
            var secondClone = clone.Content[1].Item;
            Assert.NotSame(first, firstClone);
            Assert.Same(clone, firstClone.Container);
            var join = Assert.Single(((UniversalCompoundSpecification)clone.Specification).Data.ProductConnectionsData);
            Assert.Same(firstClone, join.InputProduct);
            Assert.Same(secondClone, join.OutputProduct);
            AssertOnePathThroughBothDucts(clone, firstClone, secondClone);
            // The source keeps its own components and connections.
            Assert.Same(unit, first.Container);
            AssertOnePathThroughBothDucts(unit, first, second);
        }

        [Fact]
        public void SpecificationConditionTakesSubtypesOfItsTypeButOnlyTheListedTypesWhenGiven()
        {
            var (unit, first, _) = CreateUnit();

            // A single type accepts specifications of that type or derived from it: the duct's
            // specification does, the unit's compound one does not.
            Assert.True(new ProductSpecificationCondition(typeof(SpecificationWithOwnPorts)).IsSatisfied(first));
            Assert.False(new ProductSpecificationCondition(typeof(SpecificationWithOwnPorts)).IsSatisfied(unit));
            // Given as an array, only the listed types themselves are accepted, so the duct's
            // specification is refused although it passes the single-type form above.
            Assert.False(new ProductSpecificationCondition(new[] { typeof(SpecificationWithOwnPorts) }).IsSatisfied(first));
            // With a base type plus a list, the duct specification passes and the unit's does not.
            Assert.True(new ProductSpecificationCondition(typeof(Specification), new[] { typeof(DuctSpecification) }).IsSatisfied(first));
            Assert.False(new ProductSpecificationCondition(typeof(Specification), new[] { typeof(DuctSpecification) }).IsSatisfied(unit));
        }

        [Fact]
        public void UnitReadBackFromXmlHasItsComponentsPortsAndConnections()
        {
            var (unit, _, _) = CreateUnit();
            var reader = new Reader();
            // Each read registers the basic, common, math and product activators and parsers, plus
            // activators for DuctSpecification and DuctData so that those types can be rebuilt.
            reader.Initializators.Add(r =>
            {
                LorsaRa.Common.Helper.AddXMLBasicTypeDeserializators(r.Version, r.Activators, r.XmlParsers);
                LorsaRa.Common.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                LorsaRa.Math.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                r.Activators[typeof(DuctSpecification).ToString()] = new DuctSpecification.Activator();
                r.Activators[typeof(DuctData).ToString()] = new DuctData.Activator();
            });

            var writer = new Writer();
            // The math serializators are registered on the writer before the unit is written.
            LorsaRa.Math.Helper.AddXMLSerializators(writer);
            string xml = LorsaRa.Common.XML.Helper.SerializeToString(unit, writer);
            var read = (Product)LorsaRa.Common.XML.Helper.DeserializeFromString(xml, reader);

            // The unit read back keeps its type, its id, its component data and the single path
            // through both ducts.
            Assert.Equal("Unit", read.Type.Current);
            Assert.Equal(unit.Id, read.Id);
            var first = read.Content[0].Item;
            var second = read.Content[1].Item;
            Assert.Equal(0.6, ((DuctSpecification)second.Specification).Data.Width);
            AssertOnePathThroughBothDucts(read, first, second);
        }
    }
}
