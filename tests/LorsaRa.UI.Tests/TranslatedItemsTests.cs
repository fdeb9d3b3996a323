using System.Collections.ObjectModel;
using LorsaRa.Common.Collections;

namespace LorsaRa.UI.Tests
{
    /// <summary>
    /// The list editor and the project tree show one translated item per source item and follow
    /// the changes of the source (TranslatingObservableCollection).
    /// </summary>
    public class TranslatedItemsTests
    {
        [Fact]
        public void TranslatedItemsFollowEveryChangeOfTheSource()
        {
            var source = new ObservableCollection<int> { 1, 2, 3 };
            var items = new Labels(source);
            Assert.Equal(new[] { "#1", "#2", "#3" }, items);

            source.Insert(0, 9);
            source.RemoveAt(2);
            source[1] = 5;
            source.Move(0, 2);
            Assert.Equal(source.Select(i => "#" + i), items);

            source.Clear();
            Assert.Empty(items);

            items.Items = new[] { 4 };
            Assert.Equal(new[] { "#4" }, items);
        }

        private class Labels : TranslatingObservableCollection<int, string>
        {
            public Labels(IEnumerable<int> items) : base(items)
            {
            }

            public override string TranslateItem(int item) => "#" + item;
        }
    }
}
