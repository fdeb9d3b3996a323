/*
 * Checks that inserting a filter at a unit's inlet output changes the regenerated branch's
 * pressure characteristic by more than 0.5, and that removing the filter restores it.
 */
using AlvoNor.Core.Project.Wizards;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class ComponentInsertTests
    {
        [Fact]
        public void AddComponent_InsertedAtTheInletOutputAddsItsDropToTheRegeneratedBranch_AndRemovingItTakesItOff()
        {
            var unit = RmeUnit.AddTo(AlvoNor.Core.Project.Project.CreateInitialized());
            var branch = Assert.Single(unit.Branches);
            var port = branch.OutputPort;
            var dialog = new NewComponentViewModel("Add component", Helper.CreateBranchAccessoriesCondition(branch, port), DataSource.Instance);
            // The wait also requires SelectedProduct, because Result comes from the selection.
            Assert.True(SpinWait.SpinUntil(() => !dialog.DataSourceFilter.IsLoadingItems && dialog.Items != null && dialog.SelectedProduct != null, 30000));
            string winter = unit.CurrentContext;
            // The branch is fetched again on each call because insertion and removal regenerate
            // the branches; 400 / 3600.0 is about 0.111 m³/s.
            double Loss() => Assert.Single(unit.Branches).GetPressureCharacteristicOfPassiveComponents(winter).VolumeFlowToPressureGradient(1.0, 400 / 3600.0);
            double before = Loss();

            dialog.SelectedProduct = dialog.Items.First(p => p.Type.Current == "MFL 250 F7");
            var filter = dialog.Result.Product;
            Helper.InsertComponent(unit.Specification, port, filter);
            RmeUnit.WaitForFlow(unit);

            // the regenerated branch holds the filter and adds its pressure drop
            Assert.Contains("MFL 250 F7", Assert.Single(unit.Branches).AllComponents.Select(c => c.Type.Current));
            Assert.True(Loss() < before - 0.5);

            Helper.RemoveComponent(unit, filter);
            RmeUnit.WaitForFlow(unit);

            Assert.DoesNotContain("MFL 250 F7", Assert.Single(unit.Branches).AllComponents.Select(c => c.Type.Current));
            // Compares to six decimal places, so removal must restore the original value, not just
            // come close.
            Assert.Equal(before, Loss(), 6);
        }
    }
}
