/*
 * Checks that a change inside a NotifyChangeList held by an owner is passed on to the owner's own
 * change events. Owner registers its Products list as a sub-change source and records every event
 * it raises. The tests can then read the joined property names afterwards, such as the name of a
 * list slot or the path to a property of a wrapped item.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;

namespace LorsaRa.Common.Tests
{
    public class CoreChangeNotificationTests
    {
        private sealed class Part : NotifyPropertyChange
        {
            private string _name;

            public string Name
            {
                get => _name;
                set => SetValue(value, ref _name);
            }
        }

        private sealed class Owner : NotifyPropertyChange
        {
            public Owner()
            {
                // Registering before any item is added means every item the tests add is followed
                // from the start.
                RegisterSubChange(true, Products, nameof(Products));
            }

            public NotifyChangeList<object> Products { get; } = new NotifyChangeList<object>();

            public List<System.ComponentModel.PropertyChangedEventArgs> Changes { get; } = new();

            /// <summary>
            /// The event is recorded before the base call, so Changes lists the events in the order
            /// the owner raised them.
            /// </summary>
            protected override void DoOnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
            {
                Changes.Add(e);
                base.DoOnPropertyChanged(e);
            }
        }

        [Fact]
        public void ListItemChangesAreNamedWithTheIndexType()
        {
            var owner = new Owner();
            var first = new Part();
            var second = new Part();
            owner.Products.Add(first);

            // Replacing slot 0 is reported under a name built from the list name and the indexer's
            // parameter type, Int32, not the index value; the sub-arguments carry the replaced
            // item as OldValue.
            owner.Products[0] = second;
            var replaced = owner.Changes.Single(c => c.PropertyName == "Products.Item[Int32]");
            var item = Assert.IsType<IndexedItemsChangedEventArgs<int>>(replaced.SubArguments());
            Assert.Same(first, item.OldValue);

            // After the replacement the new item is followed, so its Name change arrives prefixed
            // with the slot name.
            second.Name = "b";
            Assert.Contains(owner.Changes, c => c.PropertyName == "Products.Item[Int32].Name");
        }

        [Fact]
        public void ChangeOfAContentItemReachesTheOwner()
        {
            var owner = new Owner();
            var part = new Part();
            // Wrapping the part in ItemQuantity adds one more level, Item, between the slot and
            // Name in the reported path.
            owner.Products.Add(new ItemQuantity<Part>(part));

            part.Name = "a";

            Assert.Contains(owner.Changes, c => c.PropertyName == "Products.Item[Int32].Item.Name");
        }
    }
}
