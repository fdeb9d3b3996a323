using LorsaRa.Common.Collections;
using AlvoNor.Core.Project;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// Changes of a dynamic property inside the unit's content reach the unit under the product's
    /// "DP." sub-object name.
    /// </summary>
    [Collection(StartupCollection.Name)]
    public class UnitContentChangeTests
    {
        [Fact]
        public void TurningTheCondensationUnitOffOnTheUnitsHvacProduct_RebuildsItsBranches()
        {
            var unit = RmeUnit.AddTo(Project.Project.CreateInitialized());
            var branches = unit.Branches;

            unit.HVACUnit.SetValue(Helper.UseCondensationUnitProperty, false);
            RmeUnit.WaitForFlow(unit);

            Assert.NotSame(branches, unit.Branches);
            // the rebuild finds no direct evaporator, so the flag goes back to its default
            Assert.False(unit.HVACUnit.Contains(Helper.UseCondensationUnitProperty));
        }
    }
}
