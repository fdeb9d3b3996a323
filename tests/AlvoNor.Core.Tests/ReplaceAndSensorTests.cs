using LorsaRa.Common;
using LorsaRa.Common.Conditions;
using LorsaRa.Products.Specifications;
using AlvoNor.Core.Project.Wizards;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class ReplaceAndSensorTests
    {
        [Fact]
        public void AddSensor_OffersTheCatalogueSensorsAndTheChosenOneJoinsTheUnit()
        {
            var unit = RmeUnit.AddTo(AlvoNor.Core.Project.Project.CreateInitialized());
            RmeUnit.WaitForFlow(unit);
            // the condition AlvoNor.Core.WPF's Add sensor passes
            var dialog = new NewSensorViewModel("Add sensor", new PredicateCondition<Product>(p => p.Specification is AlvoNor.Products.G9.Sensor.General.Specification), DataSource.Instance);
            Assert.True(SpinWait.SpinUntil(() => !dialog.DataSourceFilter.IsLoadingItems && dialog.Items != null && dialog.SelectedProduct != null, 30000));

            Assert.NotEmpty(dialog.Items);
            Assert.Same(dialog.Items.First(), dialog.SelectedProduct);
            // as AlvoNor.Core.WPF adds it: a bare connection holding a clone
            var spec = unit.Specification;
            spec.Data.ProductConnectionsData.Add(new UniversalCompoundSpecificationData.ConnectionData(dialog.SelectedProduct.Clone()));
            spec.Set(spec.Owner);
            RmeUnit.WaitForFlow(unit);

            var sensor = Assert.Single(unit.MARComponents, p => p.Specification is AlvoNor.Products.G9.Sensor.General.Specification);
            Assert.Equal(dialog.SelectedProduct.Type.Current, sensor.Type.Current);
            Assert.NotSame(dialog.SelectedProduct, sensor);
        }

        [Fact]
        public void ReplaceUnit_OffersTheCatalogueUnitsForTheFlowAndHeating_AndTheReplacementKeepsTheBranchData()
        {
            var project = AlvoNor.Core.Project.Project.CreateInitialized();
            var unit = RmeUnit.AddTo(project);
            RmeUnit.WaitForFlow(unit);
            var old = unit.HVACUnit;

            var dialog = new ReplaceUnitViewModel(project, old);
            Assert.True(SpinWait.SpinUntil(() => !dialog.DataSourceFilter.IsLoadingItems && dialog.DataSourceFilter.Items != null && dialog.SelectedProduct != null, 30000));

            // of the catalogue's electric units: neither the replaced one nor the RME 250/200, too small for 400 m³/h
            Assert.Equal(new[] { "RME 800/315 F7 H1" }, dialog.DataSourceFilter.Items.Select(p => p.Type.Current));
            Assert.Same(dialog.DataSourceFilter.Items.First(), dialog.SelectedProduct);

            // as AlvoNor.Core.WPF replaces it: the other components and the old unit leave, the chosen one is the unit's only connection
            var replacement = dialog.SelectedProduct.CloneOrDefault();
            foreach (var component in unit.Components.Except(new[] { old }).ToArray())
            {
                Helper.RemoveComponent(unit, component);
            }
            Helper.RemoveComponent(unit, old);
            unit.Specification.Data.ProductConnectionsData.Add(new UniversalCompoundSpecificationData.ConnectionData(replacement));
            unit.Specification.Set(unit.Unit);
            RmeUnit.WaitForFlow(unit);

            Assert.Equal("RME 800/315 F7 H1", unit.HVACUnit.Type.Current);
            // the replaced unit's branch data stays: requested flow, extern loss and temperature
            var inlet = unit.AirInletBranch;
            Assert.Equal(400 / 3600.0, inlet.RequestedVolumeFlow, 9);
            Assert.Equal(100, inlet.ExternPressureLoss);
            Assert.Equal(295.15, inlet.RequestedOutputTemperature);
            // as AlvoNor.Core.WPF closes the dialog, it lets go of the catalogue
            dialog.Clear();
            Assert.Null(dialog.DataSourceFilter.DataSource);
        }
    }
}
