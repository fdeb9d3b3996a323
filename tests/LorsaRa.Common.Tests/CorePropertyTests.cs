/*
 * Checks property descriptors built over CLR properties: change notification with and without the
 * subclass callback, and sub-properties that read and write through a parent value. It also covers
 * read-only properties and metadata lookup by owner type and context. Descriptors come from
 * PropertyDefinitions.Helper and act on plain objects passed in at call time.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;

namespace LorsaRa.Common.Tests
{
    public class CorePropertyTests
    {
        private class Box
        {
            public Inner Data { get; set; } = new Inner();
            /// <summary>
            /// Computed has no setter, so its descriptor is made with PropertyOfReadOnly.
            /// </summary>
            public double Computed => Data.Width * 2;
        }

        private class Inner
        {
            public double Width { get; set; } = 1.0;
        }

        private class Filter : Events.NotifyPropertyChange
        {
            private double _flow;
            private object _selected;
            public List<string> Callbacks { get; } = new();

            /// <summary>
            /// The second argument tells SetValue whether the value changed, and the callback flag
            /// lets the overridden DoOnPropertyChanged run.
            /// </summary>
            public double Flow { get => _flow; set => SetValue(nameof(Flow), value != _flow, value, ref _flow, raiseOnPropertyChangedCallback: true); }

            /// <summary>
            /// This overload takes no changed flag, and the callback flag is false, so the override
            /// is skipped.
            /// </summary>
            public object Selected { get => _selected; set => SetValue(nameof(Selected), value, ref _selected, raiseOnPropertyChangedCallback: false); }

            /// <summary>
            /// Records every name that reaches the callback before passing it on, which lets the
            /// test compare callbacks against raised events.
            /// </summary>
            protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
            {
                Callbacks.Add(propertyName);
                base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            }
        }

        [Fact]
        public void SetValueWithoutCallbackRaisesTheEventButSkipsTheSubclassCallback()
        {
            var filter = new Filter();
            var raised = new List<string>();
            filter.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            filter.Flow = 2.0;
            filter.Selected = "unit";

            // Both sets reach PropertyChanged, but only Flow reaches the callback.
            Assert.Equal(new[] { "Flow", "Selected" }, raised);
            Assert.Equal(new[] { "Flow" }, filter.Callbacks);
        }

        [Fact]
        public void SubPropertyReadsAndWritesThroughTheParentValue()
        {
            var width = PropertyDefinitions.Helper.PropertyOf<Inner>(nameof(Inner.Width), true, false, new InvariantValue<string>("Width"));
            // SubProperty chains Box.Data, then Inner.Width. The clone holds its own metadata, so
            // the name set next applies only to it, while width keeps "Width".
            var property = PropertyDefinitions.Helper.SubProperty(PropertyDefinitions.Helper.PropertyOf<Box>(nameof(Box.Data)), width).CloneWithForcedMetadata();
            Metadata.Name.SetValue(property.Metadata, "Box width");
            var box = new Box();

            // The write goes through box.Data to Width, and the path joins both property names
            // with a dot.
            property.SetValue(box, 3.0);

            Assert.Equal(3.0, box.Data.Width);
            Assert.Equal(3.0, property.GetValue(box));
            Assert.Equal("Data.Width", property.Path);
            Assert.Equal("Box width", property.NameWithMetadata(box));
            Assert.Equal("Width", width.NameWithMetadata(box.Data));
            // The parent value is the object the last step acts on, here box.Data.
            Assert.Same(box.Data, PropertyDefinitions.Helper.GetSubPropertyParentValue(box, property));
        }

        [Fact]
        public void ReadOnlyPropertyRefusesWritesAndNullParentHasNoValue()
        {
            IProperty computed = PropertyDefinitions.Helper.PropertyOfReadOnly<Box>(nameof(Box.Computed));
            var width = PropertyDefinitions.Helper.SubProperty(PropertyDefinitions.Helper.PropertyOf<Box>(nameof(Box.Data)), PropertyDefinitions.Helper.PropertyOf<Inner>(nameof(Inner.Width)));
            // With Data null, TryGetValue on the chained property returns false rather than
            // throwing.
            var box = new Box { Data = null };

            Assert.True(computed.IsReadOnly(box));
            // Writing a read-only property throws InvalidOperationException; reading from an
            // object of another type throws ArgumentException.
            Assert.Throws<InvalidOperationException>(() => computed.SetValue(new Box(), 5.0));
            Assert.False(width.TryGetValue(box, out _));
            Assert.Throws<ArgumentException>(() => computed.GetValue("not a box"));
        }

        [Fact]
        public void MetadataSetForAnOwnerTypeAndContextWinsOverTheGeneralValue()
        {
            // NumberFormat gets a general value, one for owner type Inner and one for Inner in
            // context "report".
            var metadata = new MetadataCollection();
            Metadata.NumberFormat[metadata] = "F1";
            Metadata.NumberFormat.SetValue(metadata, "F3", typeof(Inner));
            Metadata.NumberFormat.SetValue(metadata, "F0", typeof(Inner), "report");
            // derived has no values of its own and falls through to metadata: Box gets F1, Inner
            // gets F3 and Inner in "report" gets F0. StepChange was never set and gives 1.0.
            var derived = new MetadataCollection(metadata);

            Assert.Equal("F1", Metadata.NumberFormat.GetValue(derived, new Box()));
            Assert.Equal("F3", Metadata.NumberFormat.GetValue(derived, new Inner()));
            Assert.Equal("F0", Metadata.NumberFormat.GetValue(derived, new Inner(), "report"));
            Assert.Equal(1.0, Metadata.StepChange.GetValue(derived));
        }
    }
}
