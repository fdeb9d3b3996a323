/*
 * Exercises the new-unit wizard on a fresh project over the shipped catalogue. Open loads the
 * catalogue and builds the wizard. Choose returns an action that sets page one's category and
 * moves to page two. Offered runs a change and waits until page two has replaced its item list,
 * then returns the offered type names. The tests chain these calls to narrow the list and finally
 * read Result the way Add unit does.
 */
using LorsaRa.Common;
using LorsaRa.Products;
using AlvoNor.Core.Project.Wizards;
using AlvoNor.Core.Project.Wizards.NewUnitWizard;
using Product = LorsaRa.Products.Product;
using Wizard = AlvoNor.Core.Project.Wizards.NewUnitWizard.Data;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class NewUnitWizardTests
    {
        /// <summary>
        /// The new-unit wizard on a new project with the shipped catalogue, as AlvoNor.Core.WPF's Add unit opens it.
        /// </summary>
        private static Wizard Open()
        {
            Startup.Open();
            return new Wizard(Project.Project.CreateInitialized(), false);
        }

        /// <summary>
        /// Makes a change in the wizard, then waits for page two to reload its list and gives the
        /// types it offers.
        /// </summary>
        private static string[] Offered(Wizard wizard, Action change)
        {
            // The page and its current list are captured before the change, so the wait below can
            // tell a reload from the old list.
            var page = wizard.PageTwoData;
            var before = page.Items;
            change();
            // Waits up to 20 s until Items is a new instance and loading is done; a change that
            // does not reload the list fails the test here.
            Assert.True(SpinWait.SpinUntil(() => !ReferenceEquals(page.Items, before) && !page.IsLoadingItems, 20000));
            // Type names in the current culture, such as "RME 250/200 F7 H1".
            return page.Items.Select(p => p.Type.Current).ToArray();
        }

        /// <summary>Chooses <paramref name="category"/> on page one and goes on to page two.</summary>
        private static Action Choose(Wizard wizard, Category category) => () =>
        {
            // The category is set on page one, so when the wizard already stands on page two it
            // first goes back.
            if (wizard.CurrentPage is PageTwoData)
            {
                wizard.GoBack();
            }
            wizard.PageOneData.UnitCategory = category;
            wizard.GoNext();
        };

        [Fact]
        public void PageOneCategory_ChoosesTheUnitFamiliesPageTwoOffers()
        {
            var wizard = Open();

            var inlet = Offered(wizard, Choose(wizard, Category.InletUnit));
            Assert.NotEmpty(inlet);
            // Inlet units are all G2 RM products.
            Assert.All(wizard.PageTwoData.Items, p => Assert.IsType<AlvoNor.Products.G2.RM.Specification>(p.Specification));
            // The first offered unit is preselected.
            Assert.Same(wizard.PageTwoData.Items[0], wizard.PageTwoData.SelectedProduct);

            var recuperation = Offered(wizard, Choose(wizard, Category.RecuperationUnit));
            Assert.NotEmpty(recuperation);
            Assert.All(wizard.PageTwoData.Items, p => Assert.IsType<AlvoNor.Products.G3.Duovent.Specification>(p.Specification));
        }

        [Fact]
        public void PageOneCategory_ChosenAgainAfterAnotherWithTheSameDefaultFlow_RefiltersPageTwo()
        {
            var wizard = Open();
            // Inlet units are chosen first, so that choosing Catalog afterwards must refilter.
            Offered(wizard, Choose(wizard, Category.InletUnit));

            // inlet and catalogue units both start at 100 m³/h and 50 Pa
            var catalogue = Offered(wizard, Choose(wizard, Category.Catalog));

            // Both a recuperation unit and an IRW appear, which shows the list was rebuilt for the
            // new category even though the default flow stayed the same.
            Assert.Contains("EHR 480 Ekonovent H", catalogue);
            Assert.Contains("IRW 800", catalogue);
        }

        [Fact]
        public void PageTwoHeatingTypeAndFlow_NarrowTheInletUnits()
        {
            var wizard = Open();
            // With the page's default heating (electric) and flow, only one inlet unit fits.
            Assert.Equal(new[] { "RME 250/200 F7 H1" }, Offered(wizard, Choose(wizard, Category.InletUnit)));
            var page = wizard.PageTwoData;

            Assert.Equal(new[] { "RMW 250/200 F7 H1" }, Offered(wizard, () =>
            {
                // Switching to a water heater swaps the electric RME for the RMW of the same size.
                page.HeatCondition.WaterHeater = true;
                page.HeatCondition.ElectricHeater = false;
            }));
            // 500 m³/h leaves out the 250/200 size and offers the two larger ones.
            Assert.Equal(new[] { "RMW 500/250 F7 H1", "RMW 800/315 F7 H1" }, Offered(wizard, () => page.InletVolumeFlow = 500 / 3600.0));
        }

        [Fact]
        public void PageTwoDirectEvaporator_OffersNoUnitWithoutOne()
        {
            var wizard = Open();
            Assert.NotEmpty(Offered(wizard, Choose(wizard, Category.RecuperationUnit)));
            var page = wizard.PageTwoData;

            // the electric heater stays asked for too, as the page starts with it
            Offered(wizard, () => page.HeatCondition.DirectEvaporator = true);

            // Every remaining unit carries at least one direct evaporator component.
            Assert.All(page.Items, p => Assert.NotEmpty(ConditionBase.GetComponents(p, typeof(LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification))));
        }

        [Fact]
        public void PageTwoRecuperatorType_LeavesOutUnitsWithAnotherExchanger()
        {
            var wizard = Open();
            Assert.NotEmpty(Offered(wizard, Choose(wizard, Category.RecuperationUnit)));

            // the shipped recuperation units have cross-plate exchangers, the residential EHR 480 a counterflow one
            Assert.Empty(Offered(wizard, () => wizard.PageTwoData.RecuperatorCondition.CrossPlate = false));
            // An empty list leaves no unit selected.
            Assert.Null(wizard.PageTwoData.SelectedProduct);
        }

        [Fact]
        public void Result_IsTheChosenUnitWithTheRequestedFlowAndPressureLossOfEachContext()
        {
            var wizard = Open();
            Offered(wizard, Choose(wizard, Category.InletUnit));
            var page = wizard.PageTwoData;
            // Flow, pressure loss and temperature are set in one change, so page two reloads once.
            Assert.Equal("RME 500/250 F7 H1", Offered(wizard, () =>
            {
                page.InletVolumeFlow = 500 / 3600.0;
                page.InletExternalPressureLoss = 200;
                page.RequestedTemperature = 293.15;
            }).First());
            // With a unit selected on page two the wizard can finish.
            Assert.True(wizard.CanFinish());

            // as AlvoNor.Core.WPF's Add unit takes the result
            var unit = wizard.Result;
            // Blocks until the branches are recalculated before the unit joins the project.
            unit.InvalidateBranches().Wait();
            wizard.Project.Products.Add(unit);

            Assert.Same(unit, Assert.Single(wizard.Project.Products));
            // The unit takes the name entered on page one.
            Assert.Equal(wizard.PageOneData.UnitName, unit.Unit.Name.Current);
            var rm = Assert.Single(unit.Unit.Content).Item;
            // The result holds a clone, so later edits don't touch the catalogue item shown on
            // page two.
            Assert.NotSame(page.SelectedProduct, rm);
            Assert.Equal("RME 500/250 F7 H1", rm.Type.Current);
            // the outlet follows the inlet while "outlet same as inlet" is ticked
            foreach (var context in unit.Contexts)
            {
                foreach (var tag in new[] { LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag, LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag })
                {
                    var branch = unit.GetBranchData(context.Id, tag);
                    // Both the inlet and the outlet branch of every context carry 500 m³/h and 200
                    // Pa.
                    Assert.Equal(500 / 3600.0, branch.RequestedVolumeFlow);
                    Assert.Equal(200, branch.ExternPressureLoss);
                }
            }
            // The RME has one branch, and it carries the requested 293.15 K.
            Assert.Equal(293.15, Assert.Single(unit.Branches).RequestedOutputTemperature);
        }

        [Fact]
        public void Result_OfACatalogueUnitChosenByType_MovesARequestedFlowOutsideTheUnitsRangeIntoIt()
        {
            var wizard = Open();
            Offered(wizard, Choose(wizard, Category.Catalog));
            var page = wizard.PageTwoData;
            // The type condition "rme 500" leaves the single RME 500/250.
            Assert.Equal(new[] { "RME 500/250 F7 H1" }, Offered(wizard, () => ((LorsaRa.Products.Conditions.MultiCultureValueCondition)page.TypeCondition).Value = "rme 500"));

            // the wizard's 100 m³/h lies below the unit's range
            var inlet = Assert.Single(wizard.Result.Branches);

            // The unit's flow domain starts above the wizard's default of 100 m³/h.
            Assert.True(inlet.Domain.FromValue > 100 / 3600.0);
            // The request is moved to the middle of the domain; a domain from 0.1 to 0.3 m³/s
            // would give 0.2.
            Assert.Equal((inlet.Domain.FromValue + inlet.Domain.ToValue) / 2, inlet.RequestedVolumeFlow, 9);
        }

        [Fact]
        public void Finish_IsRefusedOnPageOne_WhileTheViewHoldsARefusedInput_AndWithNoUnitChosen()
        {
            var wizard = Open();
            // On page one no unit is chosen yet.
            Assert.False(wizard.CanFinish());
            Offered(wizard, Choose(wizard, Category.InletUnit));
            Assert.True(wizard.CanFinish());

            // as LorsaRa.UI.WPF's Wizard asks its view for validation errors
            wizard.GetHasValidationErrors = () => true;
            Assert.False(wizard.CanFinish());
            // Cleared so that the following checks see no view errors.
            wizard.GetHasValidationErrors = null;

            // going back drops the choice
            wizard.GoBack();
            // Returning to page two leaves nothing selected, so there is no result.
            wizard.GoNext();
            Assert.False(wizard.CanFinish());
            Assert.Null(wizard.Result);
        }

        [Fact]
        public void NewUnit_FromACatalogueUnitWithAWaterHeater_GetsARegulatorThatAlsoDrivesTheHeater()
        {
            // Options are set on the catalogue before the query, as page two sets them for inlet
            // units with a water heater.
            var catalogue = Startup.Open();
            // as the wizard's second page sets the options for inlet units with a water heater
            catalogue.CurrentOptions.UnitType = AlvoNor.Products.UnitType.SummerWinterUnit;
            catalogue.CurrentOptions.WaterHeater = true;
            catalogue.CurrentOptions.HorizontalConstruction = true;
            var project = Project.Project.CreateInitialized();
            var selected = catalogue.Query<Product>().AsEnumerable().First(p => p.Type?.Current == "RMW 500/250 F7 H1");

            // as the wizard's Result makes the unit
            var unit = project.CreateUnitData(selected.CloneWithContext(new CloningContext(false)), "Unit 1");
            // Inlet and outlet both get 500 m³/h at 100 Pa.
            project.SetupUnitBranchData(unit, 500 / 3600.0, 100, 295.15, 293.15, 500 / 3600.0, 100);

            Assert.Equal("Unit 1", unit.Unit.Name.Current);
            // The new unit starts in the winter context.
            Assert.Equal(Contexts.WinterContextId, unit.CurrentContext);
            var rm = (LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification)Assert.Single(unit.Unit.Content).Item.Specification;
            var regulator = Assert.IsType<AlvoNor.Products.G9.Universal.Specification>(rm.Regulator?.Specification);
            // The heater's regulator is the same instance as the universal regulator's water
            // heater regulator, so one regulator drives both.
            Assert.Same(regulator.Data.WaterHeaterRegulator, ((LorsaRa.Products.HVAC.Components.Heater.Water.Specification)rm.Data.Heater.Specification).Regulator);
        }
    }
}
