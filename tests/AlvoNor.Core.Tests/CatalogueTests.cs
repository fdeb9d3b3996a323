/*
 * Tests that read the data files copied beside the test binaries. The product catalogue
 * Products.db is opened fresh for each test through a CompressedXmlDataSource; the per-country
 * weather CSV files are read through a CsvDataSource. Catalogue tests set generator options on the
 * DataSource, query products, and check the types, characteristics and ports the catalogue yields.
 * The weather test maps CSV columns onto AreaWeatherData and checks that the values fall in
 * plausible ranges. Unlike CatalogueJobsTests, these tests use neither the shared Startup
 * catalogue nor a collection.
 */
using System.Globalization;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using LorsaRa.Data;
using LorsaRa.Data.DataSets;
using LorsaRa.Physics.Flows.Characteristics.HxDiagram;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The data files the build puts beside the program: the catalogue Data/Products.db opened as
    /// AlvoNor.Core.WPF's OpenDataSource opens it, and the weather files read as AlvoNor.Core.WPF reads them.
    /// </summary>
    public class CatalogueTests
    {
        /// <summary>
        /// AppContext.BaseDirectory is the test output folder, so the build must copy the Data
        /// files there.
        /// </summary>
        private static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Data");

        private static DataSource Open()
        {
            // Each call builds a new source, so option changes made in one test never reach
            // another.
            var compressed = new CompressedXmlDataSource(CompressedXmlDataSource.WriteFormat.XML, null);
            compressed.FileName = Path.Combine(Folder, "Products.db");
            return new DataSource(compressed);
        }

        /// <summary>
        /// Gives the current type names in query order.
        /// </summary>
        private static string[] Types(IEnumerable<Product> products) => products.Select(p => p.Type.Current).ToArray();

        [Fact]
        public void Catalogue_OffersInletUnitsWithTheWaterHeaterVariantsTheirGeneratorMakes()
        {
            var source = Open();
            // Options set before Query decide which variants the generator yields; here these are
            // summer/winter units with a water heater in horizontal construction.
            source.CurrentOptions.UnitType = UnitType.SummerWinterUnit;
            source.CurrentOptions.WaterHeater = true;
            source.CurrentOptions.HorizontalConstruction = true;

            var units = Types(source.Query<Product>().Where(p => p.Specification is AlvoNor.Products.G2.RM.Specification));

            Assert.Contains("RME 500/250 F7 H1", units);
            Assert.Contains("RMW 500/250 F7 H1", units);
            // At least six RM units must be generated, the two named ones included.
            Assert.True(units.Length >= 6);
        }

        [Fact]
        public void Catalogue_OffersResidentialRecuperationUnitsWithACounterflowExchanger()
        {
            var source = Open();
            var residential = new ProductSpecificationCondition(AlvoNor.Products.Helper.ResidentialUnitTypes);

            // The checks below hold for the first residential match in catalogue order.
            var unit = source.Query<Product>().First(residential.IsSatisfied);

            var data = (LorsaRa.Products.HVAC.Units.Recuperator.Data)unit.Specification.Data;
            Assert.Equal(LorsaRa.Products.HVAC.Components.Recuperator.Type.CounterFlow, ((LorsaRa.Products.HVAC.Components.Recuperator.Data)data.Recuperator.Specification.Data).Type);
            Assert.Equal(4, unit.Ports().Count(port => port.IsAirFlowPort()));
        }

        [Fact]
        public void Catalogue_OffersRecuperationUnitsWithAPlateExchangerInTheirHeaterVariants()
        {
            var source = Open();
            source.CurrentOptions.UnitType = UnitType.Recuperation;
            source.CurrentOptions.WaterHeater = true;
            source.CurrentOptions.HorizontalConstruction = true;
            source.CurrentOptions.ElectricHeater = true;
            source.CurrentOptions.VerticalConstruction = true;

            var units = source.Query<Product>().Where(p => p.Specification is AlvoNor.Products.G3.Duovent.Specification).ToList();

            // Only the bypass (" BP") variants are compared, sorted ordinally so the catalogue's
            // order does not matter. All six sizes and constructions must be generated when both
            // heaters and both constructions are on.
            Assert.Equal(new[] { "Duovent-D 80 1H BP", "Duovent-D 80 1V BP", "Duovent-DC 80 1H BP", "Duovent-DC 80 1V BP", "Duovent-DI 80 1H BP", "Duovent-DI 80 1V BP" },
                Types(units).Where(t => t.EndsWith(" BP")).OrderBy(t => t, StringComparer.Ordinal));

            // the water variant takes the water heater of the power its size names, the bypass the actuator of its type
            var water = units.Single(p => p.Type.Current == "Duovent-DC 80 1H BP");
            var data = (AlvoNor.Products.G3.Duovent.Data)water.Specification.Data;
            Assert.IsType<AlvoNor.Products.G3.Duovent.Heater.Water.Specification>(data.Heater.Specification);
            Assert.Equal("LM24A", data.BypassActuator.Type.Current);
            Assert.Equal(LorsaRa.Products.HVAC.Components.Recuperator.Type.CrossPlate, ((LorsaRa.Products.HVAC.Components.Recuperator.Data)data.Recuperator.Specification.Data).Type);
            Assert.Equal(4, water.Ports().Count(port => port.IsAirFlowPort()));
        }

        [Fact]
        public void Catalogue_OffersSeveralFreeProductsOfEachAccessoryKind()
        {
            var source = Open();
            // A free product is a container product outside the component group; a product with no
            // groups counts as free.
            var free = source.Query<Product>().Where(p => ProductContainerCondition.Instance.IsSatisfied(p)
                && (p.Groups == null || p.Groups.All(g => g.Id != AlvoNor.Products.Helper.ComponentGroupGuId))).ToList();

            foreach (var kind in new[]
            {
                typeof(LorsaRa.Products.HVAC.Components.Damper.Specification), typeof(LorsaRa.Products.HVAC.Components.Filter.Specification),
                typeof(LorsaRa.Products.HVAC.Components.Heater.Electric.Specification), typeof(LorsaRa.Products.HVAC.Components.Heater.Water.Specification),
                typeof(LorsaRa.Products.HVAC.Components.Silencer.Specification), typeof(LorsaRa.Products.HVAC.Components.FlangeConnector.Specification),
                typeof(LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification), typeof(LorsaRa.Products.Electrical.Components.Actuator.Specification),
                typeof(LorsaRa.Products.HVAC.Components.Sensor.Thermal.Specification), typeof(LorsaRa.Products.HVAC.Components.Recuperator.Specification),
            })
            {
                // kind.FullName is the failure message, naming the kind that has one product or
                // none.
                Assert.True(free.Count(p => kind.IsInstanceOfType(p.Specification)) > 1, kind.FullName);
            }
            Assert.All(free.Where(p => p.Specification is LorsaRa.Products.HVAC.Components.Damper.Specification),
                p => Assert.Contains(p.Ports(), port => port.IsAirFlowPort()));
            // the water coils and plate exchangers are AlvoNor.Core's DBCoils and Heatex characteristics, stored under the names DataSource registers
            Assert.All(free.Where(p => p.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification),
                p => Assert.IsType<DmbCoils.WaterHeatingCharacteristic>(((LorsaRa.Products.HVAC.Components.Heater.Water.Data)p.Specification.Data).Air.HeatingCharacteristic));
            Assert.All(free.Where(p => p.Specification is LorsaRa.Products.HVAC.Components.Recuperator.Specification),
                p => Assert.IsType<Heatex.RecuperationCharacteristic>(((LorsaRa.Products.HVAC.Components.Recuperator.Data)p.Specification.Data).AirInlet.RecuperationCharacteristic));
        }

        [Fact]
        public void Catalogue_OffersTheRegulatorsAUnitAccepts()
        {
            var source = Open();
            var unit = source.Query<Product>().First(p => p.Specification is AlvoNor.Products.G3.EHR480.Specification);
            var specification = (LorsaRa.Products.HVAC.Units.Specification)unit.Specification;

            // The as cast hands IsValidRegulator null for products that are not regulators.
            var regulators = source.Query<Product>().Where(p => specification.IsValidRegulator(p.Specification as LorsaRa.Products.Regulators.ISpecificationBase));

            // Sorting makes the assertion independent of catalogue order.
            Assert.Equal(new[] { "CTR07", "CTR08" }, Types(regulators).OrderBy(t => t));
        }

        [Fact]
        public void Catalogue_GivesTheSmallestCondensationUnitAboveThePowerAtTheVoltage()
        {
            var source = Open();

            // 6000 at 230 gives UU 7.1, 8000 at 400 gives UU 10.0, and 20000 at 400 matches no
            // unit, so the result is null.
            Assert.Equal("UU 7.1", AlvoNor.Products.UU.Specification.FindOptimalCondensationUnit(source, 6000, 230).Type.Current);
            Assert.Equal("UU 10.0", AlvoNor.Products.UU.Specification.FindOptimalCondensationUnit(source, 8000, 400).Type.Current);
            Assert.Null(AlvoNor.Products.UU.Specification.FindOptimalCondensationUnit(source, 20000, 400));
        }

        [Fact]
        public void Catalogue_HoldsTheHxDiagramAndTheComponentGroup()
        {
            var source = Open();

            var diagram = source.Query<GraphHxDiagram>().First();

            // Enthalpy must rise with temperature at the same second argument, 293.15 against
            // 283.15.
            Assert.True(diagram.ComputeEnthalpy(293.15, 50) > diagram.ComputeEnthalpy(283.15, 50));
            // The group that the free-product test excludes must itself be stored in the
            // catalogue.
            Assert.Contains(source.Query<Group>(), g => g.Id == AlvoNor.Products.Helper.ComponentGroupGuId);
        }

        [Fact]
        public void WeatherFiles_ReadAsTheProjectLocationsOfFourCountries()
        {
            // as WPFHelper.Templates.cs reads them: "cs" culture, temperatures in °C shifted to K
            var weather = new CsvDataSource(new CultureInfo("cs"));
            // Example: "-15" becomes 258.15, and text that does not parse becomes 0.0.
            Func<object, object> kelvin = v => double.TryParse((string)v, out double t) ? 273.15 + t : 0.0;
            Func<object, object> number = v => double.TryParse((string)v, out double h) ? h : 0.0;
            // Each tuple maps a CSV column to an AreaWeatherData property; the Area column has no
            // converter.
            foreach (var (column, property, convert) in new (string, string, Func<object, object>)[]
            {
                ("Area", nameof(AreaWeatherData.Name), null), ("WinterTemperature", nameof(AreaWeatherData.WinterTemperature), kelvin),
                ("WinterRelativeHumidity", nameof(AreaWeatherData.WinterRelativeHumidity), number), ("SummerTemeprature", nameof(AreaWeatherData.SummerTemperature), kelvin),
                ("SummerRelativeHumidity", nameof(AreaWeatherData.SummerRelativeHumidity), number),
            })
            {
                // The processors are added once and reused for all four files; only FileName
                // changes.
                weather.DataSetProcessors.Add(new PropertyDataSetProcessor<AreaWeatherData> { ColumnName = column, PropertyName = property, ValueConverter = convert });
            }

            foreach (var country in new[] { "CS", "SK", "DE", "UK" })
            {
                weather.FileName = Path.Combine(Folder, $"AreaWeather_{country}.csv");
                var areas = weather.Query<AreaWeatherData>().ToArray();

                Assert.True(areas.Length > 2, country);
                Assert.All(areas, a =>
                {
                    Assert.False(string.IsNullOrEmpty(a.Name));
                    // Ranges are checked in °C after subtracting 273.15. An unparsed temperature
                    // gives 0.0, that is -273.15 °C, and fails the range.
                    Assert.InRange(a.WinterTemperature - 273.15, -25, 0);
                    Assert.InRange(a.SummerTemperature - 273.15, 20, 40);
                    Assert.InRange(a.WinterRelativeHumidity, 30, 100);
                    Assert.InRange(a.SummerRelativeHumidity, 30, 100);
                });
            }
        }
    }
}
