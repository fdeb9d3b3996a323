/*
 * Checks two item behaviours. A clone gets its own copy of dynamic property values and reports
 * changes to them, and a child group's parent is set while it is among the parent's children and
 * cleared once it is removed.
 */
using LorsaRa.Common.Collections;

namespace LorsaRa.Data.Tests
{
    public class ItemTests
    {
        /// <summary>
        /// An int property with default 0, registered with this test class as its owner.
        /// </summary>
        private static readonly DynamicProperty NumberProperty = DynamicProperty.Register<int>("Number", typeof(ItemTests), 0);

        [Fact]
        public void CloneGetsItsOwnDynamicPropertiesAndReportsTheirChanges()
        {
            Group original = new Group { Name = new MultiCulture<string>("Units") };
            original[NumberProperty] = 1;

            Group clone = (Group)original.Clone();
            List<string> changes = new List<string>();
            clone.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            clone[NumberProperty] = 2;

            Assert.Equal(1, original.Value<int>(NumberProperty));
            Assert.Equal(2, clone.Value<int>(NumberProperty));
            // A change to a dynamic property is reported under a property name that starts with
            // DP.
            Assert.Contains(changes, c => c.StartsWith("DP"));
        }

        [Fact]
        public void SubGroupsKnowTheirParentOnlyWhileTheyAreChildren()
        {
            Group root = new Group();
            Group child = new Group();

            root.Children.Add(child);
            Assert.Same(root, child.Parent);

            root.Children.Clear();
            Assert.Null(child.Parent);
        }
    }
}
