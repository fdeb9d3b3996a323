using LorsaRa.Common;
using LorsaRa.Products;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class NewUnitWizardTests
    {
        [Fact]
        public void NewUnit_FromACatalogueUnitWithAWaterHeater_GetsARegulatorThatAlsoDrivesTheHeater()
        {
            var catalogue = Startup.Open();
            // as the wizard's second page sets the options for inlet units with a water heater
            catalogue.CurrentOptions.UnitType = AlvoNor.Products.UnitType.SummerWinterUnit;
            catalogue.CurrentOptions.WaterHeater = true;
            catalogue.CurrentOptions.HorizontalConstruction = true;
            var project = Project.Project.CreateInitialized();
            var selected = catalogue.Query<Product>().AsEnumerable().First(p => p.Type?.Current == "RMW 500/250 F7 H1");

            // as the wizard's Result makes the unit
            var unit = project.CreateUnitData(selected.CloneWithContext(new CloningContext(false)), "Unit 1");
            project.SetupUnitBranchData(unit, 500 / 3600.0, 100, 295.15, 293.15, 500 / 3600.0, 100);

            Assert.Equal("Unit 1", unit.Unit.Name.Current);
            Assert.Equal(Contexts.WinterContextId, unit.CurrentContext);
            var rm = (LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification)Assert.Single(unit.Unit.Content).Item.Specification;
            var regulator = Assert.IsType<AlvoNor.Products.G9.Universal.Specification>(rm.Regulator?.Specification);
            Assert.Same(regulator.Data.WaterHeaterRegulator, ((LorsaRa.Products.HVAC.Components.Heater.Water.Specification)rm.Data.Heater.Specification).Regulator);
        }
    }
}
