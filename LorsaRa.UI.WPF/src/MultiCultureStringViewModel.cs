using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Factories;
using LorsaRa.Common.MVVM;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Edits a text that differs by culture (the model): <see cref="Text"/> is the text of the
    /// current culture (of the invariant culture with editInvariant), <see cref="Items"/> the
    /// texts of all offered cultures. An edit replaces the model by a changed copy, so an
    /// assigning binding writes it back; without a model one is made by the factory.
    /// </summary>
    public class MultiCultureStringViewModel : SimpleViewModelBase<MultiCulture<string>>
    {
        private readonly Factory<MultiCulture<string>> _factory;
        private readonly bool _editInvariant;

        public MultiCultureStringViewModel(Factory<MultiCulture<string>> factory, MultiCulture<string> model, bool editInvariant)
        {
            _factory = factory;
            _editInvariant = editInvariant;
            Model = model;
        }

        /// <summary>The culture <see cref="Text"/> edits.</summary>
        public CultureInfo EditedCulture => _editInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentUICulture;

        /// <summary>The text of <see cref="EditedCulture"/>.</summary>
        public string Text
        {
            get => Model?.GetValue(EditedCulture);
            set => SetText(EditedCulture, value);
        }

        /// <summary>The texts of the offered cultures, the invariant one first.</summary>
        public IEnumerable<CultureText> Items
        {
            get
            {
                var cultures = CultureSelector.Instance?.UsableCultures ?? new[] { CultureInfo.InvariantCulture };
                return cultures.Select(c => new CultureText(this, c)).ToList();
            }
        }

        /// <summary>A text box of <see cref="Text"/>.</summary>
        public static DataTemplate GetSimpleView()
        {
            return Helper.CreateTemplate<TextBox>(TextBox.TextProperty, new Binding(nameof(Text)) { Mode = BindingMode.TwoWay });
        }

        /// <summary>A text box of <see cref="Text"/> above the texts of all cultures.</summary>
        public static DataTemplate GetDefaultView()
        {
            var itemTemplate = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(DockPanel)) };
            var label = new FrameworkElementFactory(typeof(TextBlock));
            label.SetBinding(TextBlock.TextProperty, new Binding(nameof(CultureText.Culture) + "." + nameof(CultureInfo.NativeName)));
            label.SetValue(FrameworkElement.WidthProperty, 120.0);
            label.SetValue(DockPanel.DockProperty, Dock.Left);
            var box = new FrameworkElementFactory(typeof(TextBox));
            box.SetBinding(TextBox.TextProperty, new Binding(nameof(CultureText.Text)) { Mode = BindingMode.TwoWay });
            itemTemplate.VisualTree.AppendChild(label);
            itemTemplate.VisualTree.AppendChild(box);

            var template = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(StackPanel)) };
            var text = new FrameworkElementFactory(typeof(TextBox));
            text.SetBinding(TextBox.TextProperty, new Binding(nameof(Text)) { Mode = BindingMode.TwoWay });
            var expander = new FrameworkElementFactory(typeof(Expander));
            expander.SetValue(HeaderedContentControl.HeaderProperty, Properties.Resources.Language);
            var items = new FrameworkElementFactory(typeof(ItemsControl));
            items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(Items)));
            items.SetValue(ItemsControl.ItemTemplateProperty, itemTemplate);
            expander.AppendChild(items);
            template.VisualTree.AppendChild(text);
            template.VisualTree.AppendChild(expander);
            return template;
        }

        protected override void InitCommands()
        {
        }

        protected override void OnModelChanged(MultiCulture<string> newValue, MultiCulture<string> oldValue)
        {
            base.OnModelChanged(newValue, oldValue);
            OnPropertyChanged(nameof(Text));
            OnPropertyChanged(nameof(Items));
        }

        private void SetText(CultureInfo culture, string value)
        {
            var changed = Model?.Clone() as MultiCulture<string> ?? _factory?.Create() ?? new MultiCulture<string>();
            changed.Set(culture, value);
            Model = changed;
        }

        /// <summary>The text of one culture.</summary>
        public class CultureText
        {
            private readonly MultiCultureStringViewModel _owner;

            public CultureText(MultiCultureStringViewModel owner, CultureInfo culture)
            {
                _owner = owner;
                Culture = culture;
            }

            public CultureInfo Culture { get; }

            public string Text
            {
                get => _owner.Model != null && _owner.Model.HasValue(Culture) ? _owner.Model[Culture] : null;
                set => _owner.SetText(Culture, value);
            }
        }
    }
}
