/*
 * Shows one culture, held in DataContext, as a toggle button kept in step with the application's
 * CultureSelector. Checking the button writes that culture into the selector. A change of the
 * selector's Culture, and the first Loaded event, recompute IsChecked by comparing the selector's
 * culture with DataContext. Opacity follows IsChecked one way through BoolToOpacityConverter.
 */
using LorsaRa.Common;
using LorsaRa.UI.WPF;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.ComponentModel;

namespace AlvoNor.Core.WPF
{
    public class CultureSelectionButton : ToggleButton, IWeakEventListener
    {
        protected CultureSelector CultureSelector
        {
            get
            {
                // The running Application must derive from ApplicationBase, or the as-cast gives
                // null and this access throws.
                return (Application.Current as ApplicationBase).CultureSelector;
            }
        }

        public CultureSelectionButton()
        {
            // Weak listener for the selector's Culture property only, so the subscription itself
            // does not keep this button alive.
            PropertyChangedEventManager.AddListener(CultureSelector, this, "Culture");
            base.Loaded += OnLoaded;
            SetBinding(OpacityProperty, new Binding("IsChecked")
            {
                Mode = BindingMode.OneWay,
                Converter = BoolToOpacityConverter.Instance,
                Source = this
            });
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // True only when the selector's culture equals DataContext, so every button bound to a
            // different culture becomes unchecked.
            base.IsChecked = CultureSelector.Culture.Equals(base.DataContext);
            return true;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            if (base.IsChecked.HasValue && base.IsChecked.Value)
            {
                CultureSelector.Culture = base.DataContext as CultureInfo;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself so this initial sync runs on the first Loaded only.
            base.Loaded -= OnLoaded;
            base.IsChecked = CultureSelector.Culture.Equals(base.DataContext);
        }
    }
}
