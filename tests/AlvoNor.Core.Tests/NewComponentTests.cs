using LorsaRa.Common;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.Regulators;
using AlvoNor.Core.Project.Wizards;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class NewComponentTests
    {
        [Fact]
        public void AddFlangeConnector_OffersTheCatalogueConnectorsThatFitThePortAndGivesACloneOfTheChosenOne()
        {
            var catalogue = Startup.Open();
            var damper = catalogue.Query<Product>().AsEnumerable().First(p => p.Specification is LorsaRa.Products.HVAC.Components.Damper.Specification && ProductContainerCondition.Instance.IsSatisfied(p));
            var port = damper.Ports().First(p => p.IsAirFlowPort());

            var dialog = new NewComponentViewModel("Add flange connector", Helper.CreateFlangeConenctorCondition(port, null), DataSource.Instance);
            Assert.True(SpinWait.SpinUntil(() => !dialog.DataSourceFilter.IsLoadingItems && dialog.Items != null && dialog.SelectedProduct != null, 30000));

            Assert.NotEmpty(dialog.Items);
            Assert.All(dialog.Items, p => Assert.IsAssignableFrom<LorsaRa.Products.HVAC.Components.FlangeConnector.Specification>(p.Specification));
            Assert.Same(dialog.Items.First(), dialog.SelectedProduct);
            var result = dialog.Result.Product;
            Assert.NotSame(dialog.SelectedProduct, result);
            Assert.Equal(dialog.SelectedProduct.Type.Current, result.Type.Current);
        }

        [Fact]
        public void AddWaterMixingValve_ToAWaterHeater_OffersTheEsuValvesByNumberAndConnectsTheChosenOneToItsWaterPorts()
        {
            // a unit of the catalogue's duct water heater, as the wizard's catalogue category makes it
            // (as AlvoNor.Core.WPF places the first component of an empty unit); its branches are not built here
            var project = AlvoNor.Core.Project.Project.CreateInitialized();
            var heater = Startup.Open().Query<Product>().AsEnumerable().First(p => p.Type?.Current == "IBW 250-2").CloneWithContext(new CloningContext(false));
            var spec = project.CreateUnitData(heater, "Unit 1").Specification;

            // as AlvoNor.Core.WPF asks for a valve for an added water heater
            var dialog = new NewComponentViewModel("Add water mixing valve", Helper.CreateWaterMixingValveCondition((LorsaRa.Products.HVAC.Components.Specification)heater.Specification), DataSource.Instance, AlvoNor.Products.Helper.EsuComparer, initialSelectionIndex: 3);
            Assert.True(SpinWait.SpinUntil(() => !dialog.DataSourceFilter.IsLoadingItems && dialog.Items != null && dialog.SelectedProduct != null, 30000));

            // the ESU valves, ESUCH left out, by Kvs (A before B, as EsuComparer sorts them); the fourth is preselected
            Assert.Equal(new[] { "ESU C40-V0.6 A", "ESU C40-V0.6 B", "ESU C40-V1.0 A", "ESU C40-V1.0 B", "ESU C40-V1.6 A", "ESU C40-V1.6 B",
                "ESU C40-V2.5 A", "ESU C40-V2.5 B", "ESU C40-V4.0 B", "ESU C40-V6.3 A", "ESU C40-V6.3 B" }, dialog.Items.Select(p => p.Type.Current));
            Assert.Same(dialog.Items.ElementAt(3), dialog.SelectedProduct);
            var valve = dialog.Result.Product;
            AlvoNor.Products.Helper.ConnectWaterMixingValve(spec, heater, valve, false);

            // the valve regulates the heater and sits in both its water connections, where AlvoNor.Core's WaterMixingValveProperty reads it
            Assert.Same(valve, ((ISpecificationWithRegulator)heater.Specification).Regulator);
            Assert.Equal(2, spec.Data.ProductConnectionData(heater).Count(c => c.Products.Contains(valve)));
        }

        [Fact]
        public void AddRegulation_OffersTheFreeCatalogueRegulatorsTheUnitAccepts_AndTheChosenOneRegulatesIt()
        {
            // the catalogue's EHR 480 in a project as the wizard adds it, 300 m³/h each way
            var unit = RmeUnit.AddTo(AlvoNor.Core.Project.Project.CreateInitialized(), p => p.Specification is AlvoNor.Products.G3.EHR480.Specification, o => { }, 300, 100, 300, 100, 295.15);
            var specification = (ISpecificationWithRegulator)unit.HVACUnit.Specification;
            // the condition AlvoNor.Core.WPF's Add regulation builds (AlvoNor.Core.WPF's converter, a WPF class, reads the same)
            var condition = new ConditionGroup<Product>(new ICondition<Product>[]
            {
                new PredicateCondition<Product>(p => p.Specification is ISpecificationBase r && r.RegulatedProduct == null && specification.IsValidRegulator(r)),
                new PredicateCondition<Product>(p => !(p.Specification is AlvoNor.Products.G9.Universal.Specification)),
            });

            var dialog = new NewComponentViewModel("Add regulation", condition, DataSource.Instance);
            Assert.True(SpinWait.SpinUntil(() => !dialog.DataSourceFilter.IsLoadingItems && dialog.Items != null && dialog.SelectedProduct != null, 30000));

            Assert.Equal(new[] { "CTR07", "CTR08" }, dialog.Items.Select(p => p.Type.Current));
            dialog.SelectedProduct = dialog.Items.Last();
            var regulator = dialog.Result.Product;
            specification.Regulator = regulator;
            RmeUnit.WaitForFlow(unit);

            // the unit takes it and it drives the unit's inlet and exhaust fans
            Assert.Same(regulator, specification.Regulator);
            Assert.Same(unit.HVACUnit, ((ISpecificationBase)regulator.Specification).RegulatedProduct);
            var ctr = (AlvoNor.Products.G9.CTR08.Specification)regulator.Specification;
            Assert.Same(ctr.Data.InletFanRegulator, unit.AirInletBranch.FanSpecification.Regulator);
            Assert.Same(ctr.Data.ExhaustFanRegulator, unit.AirOutletBranch.FanSpecification.Regulator);
        }
    }
}
