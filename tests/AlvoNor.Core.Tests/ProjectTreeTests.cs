/*
 * Checks that the project tree view model mirrors the project's product list and finds the items
 * of units and their components. Each test builds a fresh project, binds a TreeViewModel to
 * project.Products by setting Model, and then changes or queries it. A unit item holds one branch
 * item, which holds the item of the unit's HVAC product, and component items such as the fan sit
 * under that.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using AlvoNor.Core.Project;
using AlvoNor.Core.Project.Tree;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class ProjectTreeTests
    {
        /// <summary>
        /// Wraps a bare product of the given type, with a universal specification, into unit data
        /// over all the project's contexts, with winter as the selected one.
        /// </summary>
        private static UnitData Unit(Project.Project project, string type) =>
            new UnitData(new Product { Type = type.Invariant(), Specification = new LorsaRa.Products.HVAC.Units.Universal.Specification() }, project.Contexts.ToArray(), Contexts.WinterContextId);

        [Fact]
        public void ProjectTree_FollowsTheUnitsOfTheProject()
        {
            var project = Project.Project.CreateInitialized();
            var first = Unit(project, "first");
            var second = Unit(project, "second");
            project.Products.Add(first);
            var tree = new TreeViewModel { Model = project.Products };

            // This unit is added after Model is set, so the tree must pick up later changes and
            // not only the list it was given.
            project.Products.Add(second);
            Assert.Equal(2, tree.TreeViewItems.Count);
            Assert.Same(tree.TreeViewItems[1], tree.FindItem(second));
            Assert.Same(tree.TreeViewItems[1], tree.FindUnitItem(second.Unit));

            project.Products.Remove(first);
            Assert.Same(second, Assert.Single(tree.TreeViewItems).UnitData);
            Assert.Null(tree.FindItem(first));
        }

        [Fact]
        public void ProjectTree_FindsAComponentsItemAndItsParentsFromTheUnitDown()
        {
            var project = Project.Project.CreateInitialized();
            var unit = RmeUnit.AddTo(project);
            RmeUnit.WaitForFlow(unit);
            var tree = new TreeViewModel { Model = project.Products };
            var fan = unit.AllComponents.Single(c => c.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification);

            var item = tree.FindItem(fan);

            Assert.Same(fan, item.Tag);
            var unitItem = tree.FindItem(unit);
            var branchItem = Assert.IsType<BranchItem>(Assert.Single(unitItem.Children));
            var unitComponentItem = Assert.Single(branchItem.Children);
            Assert.Same(unit.HVACUnit, unitComponentItem.Tag);
            // The parents run from the unit item down to the fan's immediate parent and leave out
            // the fan item itself.
            Assert.Equal(new object[] { unitItem, branchItem, unitComponentItem }, tree.FindParentsProperty(item));
            Assert.Same(unitComponentItem, item.Parent);
        }
    }
}
