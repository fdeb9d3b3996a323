/*
 * Checks DynamicProperties, a store of values keyed by registered DynamicProperty objects. The
 * tests cover defaults, change events, validation, cloning, context variants and changes passed on
 * from nested stores, as well as editing through a property's IProperty view. Properties are
 * registered once by name in static fields, and FromName finds the registered object again; each
 * test builds its own stores. The extension methods Value and SetValue work either on a store
 * directly or on an object that exposes one.
 */
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;

namespace LorsaRa.Common.Tests
{
    public class CoreDynamicPropertyTests
    {
        /// <summary>
        /// Owner exposes its store through DP, so the tests can call Value and SetValue on the
        /// owner itself.
        /// </summary>
        private sealed class Owner : IHaveDynamicProperties
        {
            public DynamicProperties DP { get; } = new DynamicProperties();
        }

        /// <summary>
        /// Width defaults to 1.0, and its validator refuses values below 0: setting -1 throws
        /// ArgumentOutOfRangeException. Like StoredProperty in the XML tests, it is registered with
        /// the third argument true.
        /// </summary>
        private static readonly DynamicProperty WidthProperty = DynamicProperty.Register("CoreTests.Width", 1.0, true, DynamicProperty.CoerceWriteValidate(0.0, ComparisonOperators.NotLess));
        private static readonly DynamicProperty TagsProperty = DynamicProperty.Register<List<string>>("CoreTests.Tags", null, true);
        private static readonly DynamicProperty NameProperty = DynamicProperty.Register<MultiCulture<string>>("CoreTests.Name", null, true);

        /// <summary>
        /// Static field initializers run in textual order before this body, so TagsProperty already
        /// exists here, and StateProperty below is set by then too.
        /// </summary>
        static CoreDynamicPropertyTests()
        {
            // Without this, clones would share one list; with it, each clone holds its own copy of
            // the tags.
            TagsProperty.CloneValueMethod = v => new List<string>((List<string>)v);
        }
        private static readonly DynamicProperty StateProperty = DynamicProperty.Register("CoreTests.State", 0.0);

        [Fact]
        public void RegisteredPropertyIsSetClonedAndReportedChanged()
        {
            var owner = new Owner();
            var changes = new List<DynamicProperties.PropertyChangedEventArgs>();
            owner.DP.PropertyChanged += (s, e) => changes.Add((DynamicProperties.PropertyChangedEventArgs)e);

            Assert.Equal(1.0, owner.Value<double>(WidthProperty));
            // The second set with an equal value raises nothing, so exactly one change is
            // recorded, from the default 1.0 to 2.5.
            owner.SetValue(WidthProperty, 2.5);
            owner.SetValue(WidthProperty, 2.5);

            var change = Assert.Single(changes);
            Assert.Same(WidthProperty, change.Property);
            Assert.Equal(2.5, change.NewValue);
            Assert.Equal(1.0, change.OldValue);

            owner.DP.SetValue(TagsProperty, new List<string> { "a" });
            owner.DP.SetValue(NameProperty, new MultiCulture<string>("n"));
            // The clone copies Width, copies the tag list through CloneValueMethod and holds a
            // separate MultiCulture with the same text.
            var clone = (DynamicProperties)owner.DP.Clone();
            Assert.Equal(2.5, clone.Value<double>(WidthProperty));
            Assert.NotSame(owner.DP.GetValue(TagsProperty), clone.GetValue(TagsProperty));
            Assert.Equal(new[] { "a" }, clone.Value<List<string>>(TagsProperty));
            Assert.NotSame(owner.DP.GetValue(NameProperty), clone.GetValue(NameProperty));
            Assert.Equal("n", clone.Value<MultiCulture<string>>(NameProperty).Value);
            // FromName finds the registered object from its name and the owner type.
            Assert.Same(WidthProperty, DynamicProperty.FromName("CoreTests.Width", typeof(DynamicProperties)));
        }

        [Fact]
        public void CoercionRefusesValuesOutsideTheLimit()
        {
            var properties = new DynamicProperties();
            // The validator throws before anything is stored, so the store still has no entry for
            // Width.
            Assert.Throws<ArgumentOutOfRangeException>(() => properties.SetValue(WidthProperty, -1.0));
            Assert.False(properties.Contains(WidthProperty));
        }

        [Fact]
        public void ContextVariantsHoldTheirOwnValues()
        {
            var properties = new DynamicProperties();
            // ForContext gives the same variant object each time for one context, named with the
            // context after @. Its value is kept apart from the default-context value, and the
            // indexer on Property reads it by context name.
            var winter = StateProperty.ForContext("Winter");
            properties.SetValue(winter, 0.5);

            Assert.Same(winter, StateProperty.ForContext("Winter"));
            Assert.Equal("CoreTests.State@Winter", winter.Name);
            Assert.False(winter.HasDefaultContext);
            Assert.Equal(0.5, properties.Value<double>(winter));
            Assert.Equal(0.0, properties.Value<double>(StateProperty));
            Assert.Equal(0.5, StateProperty.Property[properties, "Winter"]);
        }

        [Fact]
        public void CloneBehaviorIgnoreLeavesTheValueOut()
        {
            // Registered inside the test under a name no other test uses.
            var ignored = DynamicProperty.Register<string>("CoreTests.Ignored", null);
            // With Ignore, the value is left out of clones entirely.
            ignored.CloneBehavior = DynamicProperty.CloneBehaviorModes.Ignore;
            var properties = new DynamicProperties();
            properties.SetValue(ignored, "x");

            var clone = (DynamicProperties)properties.Clone();

            Assert.False(clone.Contains(ignored));
        }

        [Fact]
        public void ChangeOfAValueThatNotifiesIsPassedOnWithTheSubArguments()
        {
            var owner = new Owner();
            var inner = new DynamicProperties();
            var holder = DynamicProperty.Register<DynamicProperties>("CoreTests.Inner", null);
            owner.DP.SetValue(holder, inner);
            System.ComponentModel.PropertyChangedEventArgs seen = null;
            owner.DP.PropertyChanged += (s, e) => seen = e;

            // A change in the inner store is raised on the outer store under the holder's name and
            // the inner name joined by a dot. The inner event travels as sub-arguments, and
            // SinglePropertyName returns null for such a joined change.
            inner.SetValue(WidthProperty, 3.0);

            Assert.Equal("CoreTests.Inner.CoreTests.Width", seen.PropertyName);
            var last = Events.Helper.LastSubArguments(seen) as DynamicProperties.PropertyChangedEventArgs;
            Assert.Same(WidthProperty, last.Property);
            Assert.Null(Events.Helper.SinglePropertyName(seen));
        }
    
        [Fact]
        public void ObjectsHoldingEachOtherPassAChangeOnWithoutEnd()
        {
            var holder = DynamicProperty.Register<DynamicProperties>("CoreTests.Other", null);
            var a = new DynamicProperties();
            var b = new DynamicProperties();
            // a and b now hold each other, so a change in b reaches a and, through a, could reach
            // b again.
            a.SetValue(holder, b);
            b.SetValue(holder, a);
            var seen = new List<string>();
            a.PropertyChanged += (s, e) => seen.Add(e.PropertyName);

            // The call returns, and a has seen the change under the joined name, so the cycle does
            // not forward it forever.
            b.SetValue(WidthProperty, 2.0);

            Assert.Contains("CoreTests.Other.CoreTests.Width", seen);
        }

        [Fact]
        public void SettingRegisteredAsEnabledCanBeEditedThroughItsProperty()
        {
            // With the fifth argument true, offerNumber.Property is not read-only for the owner
            // and writes go into the owner's store.
            var offerNumber = DynamicProperty.Register<string>("CoreTests.OfferNumber", null, true, null, true);
            IProperty property = offerNumber.Property;
            var owner = new Owner();

            Assert.False(property.IsReadOnly(owner));
            property.SetValue(owner, "N-1");
            Assert.Equal("N-1", owner.Value<string>(offerNumber));
        }

        [Fact]
        public void IndexOfSearchesFromTheEndWhenAskedAndThrowsOnlyWhenAsked()
        {
            // "filter" is at 1 and 3. The second argument true searches from the end and finds 3;
            // a miss returns -1 and throws only when throwOnNotFound is set.
            var components = new List<string> { "damper", "filter", "heater", "filter" };

            Assert.Equal(1, components.IndexOf(c => c == "filter"));
            Assert.Equal(3, components.IndexOf(c => c == "filter", true));
            Assert.Equal(-1, components.IndexOf(c => c == "cooler", true));
            Assert.Throws<InvalidOperationException>(() => components.IndexOf(c => c == "cooler", throwOnNotFound: true));
        }
    }
}
