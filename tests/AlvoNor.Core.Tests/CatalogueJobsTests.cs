/*
 * Integration tests that open the shipped catalogue through Startup and drive the view models
 * behind the program's dialogs: add component, add flange connector, replace unit, the
 * circuit-count editor and the water heater's mixing valve. Each test builds a new initialized
 * project, adds a unit and waits for its flow computation with RmeUnit.WaitForFlow. It then checks
 * the product types a dialog offers or the component the computation picks. Dialogs load their
 * items in the background, so results are read only after SpinWait polling sees loading finish,
 * and the test fails after 30 seconds. Tests in the StartupCollection do not run in parallel with
 * each other.
 */
using System.ComponentModel;
using LorsaRa.Common;
using LorsaRa.Common.Factories;
using LorsaRa.Products.Regulators;
using AlvoNor.Core.Project;
using AlvoNor.Core.Project.Wizards;
using AlvoNor.Service.Tests;
using Esu = AlvoNor.Products.G7.G1.ESU.Specification;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The jobs AlvoNor.Core.WPF opens on the shipped catalogue reach parts of it: add component, flange
    /// connector, replace unit and the water heater's mixing valve.
    /// </summary>
    [Collection(StartupCollection.Name)]
    public class CatalogueJobsTests
    {
        /// <summary>A catalogue unit in a new project as the wizard adds it, 300 m³/h each way; <paramref name="ask"/> sets the wizard's options.</summary>
        private static UnitData AddUnit(AlvoNor.Core.Project.Project project, Func<Product, bool> which, Action<DataSource.GeneratorOptions> ask = null)
        {
            // Removes whatever synchronization context the test runner set on this thread before
            // the catalogue and project are used.
            SynchronizationContext.SetSynchronizationContext(null);
            var catalogue = Startup.Open();
            // The options are set before the query so that the catalogue's generator yields the
            // variants they ask for; with ask null they stay as Startup.Open left them.
            ask?.Invoke(catalogue.CurrentOptions);
            // First throws when no product matches, which fails the test.
            var selected = catalogue.Query<Product>().AsEnumerable().First(which);
            // The project gets a clone, so the shared catalogue entry is not the unit being
            // edited.
            var unit = project.CreateUnitData(selected.CloneWithContext(new CloningContext(false)), "Unit 1");
            // 300 / 3600.0 turns 300 m³/h into about 0.0833 m³/s, used for both branches.
            project.SetupUnitBranchData(unit, 300 / 3600.0, 100, 295.15, 293.15, 300 / 3600.0, 100);
            project.Products.Add(unit);
            // Waiting here means branches and ports are computed before callers read them.
            RmeUnit.WaitForFlow(unit);
            return unit;
        }

        /// <summary>
        /// Reads the shared Startup.Catalogue rather than opening it again, matches on the type's
        /// current name and returns a clone.
        /// </summary>
        private static Product Catalogue(string type) => Startup.Catalogue.Query<Product>().AsEnumerable().First(p => p.Type?.Current == type).CloneWithContext(new CloningContext(false));

        private static IEnumerable<string> Offered(NewComponentViewModel dialog)
        {
            // The wait ends once loading stops and Items is set; SpinUntil returns false after 30
            // s, and the assertion then fails.
            Assert.True(SpinWait.SpinUntil(() => !dialog.DataSourceFilter.IsLoadingItems && dialog.Items != null, 30000));
            return dialog.Items.Select(p => p.Type.Current);
        }

        [Theory]
        [InlineData("EHR 480 Ekonovent H", new[] { "MAA 150/600", "MBW 150-2" })]
        [InlineData("Duovent-DI 80 1H", new[] { "MBE 450/15,0", "MAA 450/900" })]
        public void AddComponent_OffersTheRoundPartsThatFitTheUnitsPorts(string unitType, string[] offered)
        {
            // as AlvoNor.Core.WPF adds at the inlet branch's output port
            var branch = AddUnit(AlvoNor.Core.Project.Project.CreateInitialized(), p => p.Type?.Current == unitType).AirInletBranch;
            var dialog = new NewComponentViewModel("Add component", Helper.CreateBranchAccessoriesCondition(branch, branch.OutputPort), DataSource.Instance);

            // Assert.Equal on sequences also compares order, so the types must be offered in
            // exactly this order.
            Assert.Equal(offered, Offered(dialog));
        }

        [Fact]
        public void AddComponent_AtAnRmUnitsAdjustableFlange_OffersTheFlangeConnectorThatFitsIt()
        {
            var unit = RmeUnit.AddTo(AlvoNor.Core.Project.Project.CreateInitialized());
            var connection = Helper.InsertComponent(unit.Specification, unit.AirInletBranch.OutputPort, Catalogue("MSK 250"));
            RmeUnit.WaitForFlow(unit);

            // as AlvoNor.Core.WPF's TryAddFlangeConnectors picks the unit's flange in the new connection and asks for its connector
            var flange = Assert.Single(connection.Products.SelectMany(p => unit.ProductFlangeProperties(p)), p => connection.ConnectionPorts.Contains(p.OwnerPort));
            // The flange found must belong to the unit itself, not to the inserted component.
            Assert.Same(unit.HVACUnit, flange.Owner);
            var damperPort = FlangeConnectorProperty.ConnectedComponentPort(unit, flange.OwnerPort);
            // The condition pairs the unit's flange port with the port it meets on the connected
            // component, so only connectors fitting both are offered.
            var dialog = new NewComponentViewModel("Add flange connector", Helper.CreateFlangeConenctorCondition(flange.OwnerPort, damperPort), DataSource.Instance);

            Assert.Equal(new[] { "KAA 250" }, Offered(dialog));
        }

        [Fact]
        public void ReplaceUnit_OffersTheResidentialUnitsThatReplaceTheEhr480()
        {
            var project = AlvoNor.Core.Project.Project.CreateInitialized();
            var unit = AddUnit(project, p => p.Specification is AlvoNor.Products.G3.EHR480.Specification);

            var dialog = new ReplaceUnitViewModel(project, unit.HVACUnit);
            // This waits for the first load. Setting RemoteControler starts another load, which is
            // why the second wait requires a non-empty list.
            Assert.True(SpinWait.SpinUntil(() => !dialog.DataSourceFilter.IsLoadingItems && dialog.DataSourceFilter.Items != null, 30000));
            // the IDEO 325 comes with a remote controller, which the user asks for in the dialog
            dialog.ResidencyUnitParametersCondition.RemoteControler = true;
            Assert.True(SpinWait.SpinUntil(() => !dialog.DataSourceFilter.IsLoadingItems && dialog.DataSourceFilter.Items?.Any() == true, 30000));

            // Every product left must be the IDEO 325, and the dialog must have selected the first
            // of them.
            Assert.All(dialog.DataSourceFilter.Items, p => Assert.Equal("IDEO 325 ECOWATT", p.Type.Current));
            Assert.Same(dialog.DataSourceFilter.Items.First(), dialog.SelectedProduct);
            dialog.Clear();
        }

        [Fact]
        public void NumberOfCircuits_ADuoventCompactsDirectEvaporatorOffersTheUnitsValidCounts()
        {
            // a horizontal recuperation unit with a direct evaporator, as asked for in the wizard
            var unit = AddUnit(AlvoNor.Core.Project.Project.CreateInitialized(), p => p.Specification is AlvoNor.Products.G3.DuoventCompact2018.Specification s && s.Data.Cooler != null,
                o => { o.UnitType = AlvoNor.Products.UnitType.Recuperation; o.DirectEvaporator = o.HorizontalConstruction = true; });
            var evaporator = Assert.Single(unit.ReportItems.OfType<Report.ProductData.DirectEvaporatorData>());

            // as AlvoNor.Core.WPF's editor for NumberOfCircuits (WPFHelper.Templates.cs) makes its view model
            var counts = ((AlvoNor.Products.ISpecificationWithValidDirectEvaporatorCircuitCounts)evaporator.Value.Container.Specification).ValidDirectEvaporatorCircuitCounts;
            var circuits = new NumberOfCircuitsViewModel { Model = AlvoNor.Products.Helper.Value<int>(evaporator.Value, AlvoNor.Products.Helper.NumberOfCircuitsProperty), OneEnabled = counts.Contains(1), TwoEnabled = counts.Contains(2) };

            // The valid counts hold only 1, so the editor starts on one circuit and the
            // two-circuit choice is disabled.
            Assert.Equal(new[] { 1 }, counts);
            Assert.True(circuits.One);
            Assert.False(circuits.TwoEnabled);
        }

        [Fact]
        public void WaterHeater_ItsUndersizedMixingValveIsReplacedByOneThatFits()
        {
            // the program registers its dispatcher for the notification timers
            if (!FactoryProvider.Instance.FactoriesFor(typeof(ISynchronizeInvoke), false).Any())
            {
                FactoryProvider.Instance.Register(typeof(ISynchronizeInvoke), new DelegateFactory<ISynchronizeInvoke>("None", () => null));
            }
            // The service process is disposed when the test ends, and its connector is set as the
            // global one before the unit is added.
            using var service = new ServiceProcess();
            AlvoNor.Service.Common.Helper.Connector = service.Connector;
            var unit = AddUnit(AlvoNor.Core.Project.Project.CreateInitialized(), p => p.Specification is AlvoNor.Products.G3.EHR480.Specification);
            var heater = Catalogue("MBW 150-2");
            Helper.InsertComponent(unit.Specification, unit.AirInletBranch.OutputPort, heater);
            RmeUnit.WaitForFlow(unit);

            // the smallest valve, as AlvoNor.Core.WPF connects the chosen one; the unit's computation replaces it
            AlvoNor.Products.Helper.ConnectWaterMixingValve(unit.Specification, heater, Catalogue("ESU C40-V1.0 B"));
            RmeUnit.WaitForFlow(unit);

            var valve = ((ISpecificationWithRegulator)heater.Specification).Regulator;
            var coil = (LorsaRa.Products.HVAC.Components.Specification)heater.Specification;
            // The chosen V4.0 must meet the coil's required Kv while V2.5 must not, which shows
            // V4.0 is the smallest that fits.
            Assert.Equal("ESU C40-V4.0 B", valve.Type.Current);
            Assert.True(((Esu)valve.Specification).IsUsableFor(coil, Esu.GetRequiredKv(coil)));
            Assert.False(((Esu)Catalogue("ESU C40-V2.5 B").Specification).IsUsableFor(coil, Esu.GetRequiredKv(coil)));
        }
    }
}
