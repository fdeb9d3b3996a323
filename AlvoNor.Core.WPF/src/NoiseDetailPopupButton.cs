/*
 * Button whose content shows a total A-weighted noise level in dB(A) and which, when clicked,
 * opens a centred popup with a detailed noise chart. It decides between unit casing noise and
 * branch noise by looking for a BranchFlowViewModel among its ancestors, both when building the
 * popup and when building the label. The label is rebuilt whenever Noise changes and again each
 * time the popup closes.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using LorsaRa.Physics.Noises;
using LorsaRa.UI.WPF.MVVM;
using AlvoNor.Core.Project;
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.PropertyDefinitions;
using LorsaRa.Physics.WPF;

namespace AlvoNor.Core.WPF
{
    /// <summary>
    /// A button providing a popup with detailed noise information based on a <see cref="Noise"/> object
    /// </summary>
    public class NoiseDetailPopupButton : Button
    {
        public static readonly DependencyProperty NoiseProperty = DependencyProperty.Register("Noise", typeof(Noise), typeof(NoiseDetailPopupButton),
            new PropertyMetadata(OnNoiseChanged));

        static NoiseDetailPopupButton()
        {
            // Shared by every instance: bold, centred chart titles for both viewer kinds.
            _noiseTitleStyle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
            _noiseTitleStyle.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeights.Bold));
            _noiseTitleStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
        }

        public NoiseDetailPopupButton()
        {
            Padding = new Thickness(1, 0, 1, 0);
        }

        public Noise Noise
        {
            get { return (Noise)GetValue(NoiseProperty); }
            set { SetValue(NoiseProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();

            // check containing control
            BranchFlowViewModel branchFlowViewModel = this.FindParentViewModel<BranchFlowViewModel>();

            UIElement uiElement = null;

            // No branch flow ancestor means the button sits in the unit properties view, whose
            // view model is reached through the enclosing ViewHost.
            if (branchFlowViewModel == null)
            {
                // Virtual air handling unit noise
                var control = new FanNoiseViewerWithControl()
                {
                    ShowControls = true
                };

                var unitProperties = this.FindParent<ViewHost>().ViewModel as UnitPropertiesViewModel;
                var unit = unitProperties.Model.Unit;
                control.Title = AlvoNor.Core.Properties.Resources.UnitCasingNoiseGraphTitle;
                control.TitleStyle = _noiseTitleStyle;
                control.Noise = Noise;
                uiElement = control;
            }
            else
            {
                // Branch noise
                var branchPropertiesControl = this.FindParent(dp => dp is PropertiesControl && (dp as PropertiesControl).Value is Branch) as PropertiesControl;
                var title = AlvoNor.Core.Properties.Resources.Report_PortNoiseTitle;
                if (branchPropertiesControl != null)
                {
                    var branch = branchPropertiesControl.Value as Branch;
                    if (branchPropertiesControl.Name == "_inputPortPropertiesControl")
                        title = $"{title} - {branch.InputPort.Name}";
                    else
                        title = $"{title} - {branch.OutputPort.Name}";
                }

                var noiseViewer = new NoiseViewer
                {
                    BorderBrush = null,
                    BorderThickness = new Thickness(),
                    Title = title,
                    Noise = Noise,
                    TitleStyle = _noiseTitleStyle,
                    MinWidth = 400,
                    MinHeight = 300
                };
                uiElement = noiseViewer;
            }

            // Placed centred over the main window rather than beside the button.
            var popup = uiElement.ToPopup(null, true, null, false, true, true);
            popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
            popup.PlacementTarget = Application.Current.MainWindow;
            popup.OpenAndFocus();
            // The handler is removed again in OnPopupClosed, so each click leaves no lasting
            // subscription on its popup.
            popup.Closed += OnPopupClosed;
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            var popup = sender as System.Windows.Controls.Primitives.Popup;
            popup.Closed -= OnPopupClosed;
            // Rebuilds the label after the popup is gone so it shows the values current at that
            // point.
            RegenerateContent(Noise);
        }

        private void RegenerateContent(Noise noise)
        {
            if (noise != null)
            {
                var textBlock = new TextBlock
                {
                    Margin = new Thickness(5, 0, 5, 0)
                };

                double aWeightedTotalNoisePower = 0.0;

                // check containing control
                BranchFlowViewModel branchFlowViewModel = this.FindParentViewModel<BranchFlowViewModel>();
                if (branchFlowViewModel == null) // AHU casing noise
                {
                    var viewHost = this.FindParent<ViewHost>();
                    if (viewHost != null)
                    {
                        var unitProperties = viewHost.ViewModel as UnitPropertiesViewModel;
                        var unitData = unitProperties.Model;
                        var unit = unitData.Unit;
                        // The unit case reads the casing noise from the unit model rather than
                        // from the noise argument; if no ViewHost is found, the total stays 0.0.
                        aWeightedTotalNoisePower = unitData.CasingNoise.TotalNoisePower;
                    }
                }
                else // branch flow noise
                {
                    // Branch flow noise uses the A-filtered total of the bound noise itself.
                    aWeightedTotalNoisePower = noise.AFilteredTotalNoisePower;
                }

                // Rounded to whole decibels, e.g. 42.6 becomes "43 dB(A)".
                textBlock.Text = $"{aWeightedTotalNoisePower:F0} dB(A)";
                Content = textBlock;
            }
            else
            {
                // Without a noise the button shows no label.
                Content = null;
            }
        }

        private static void OnNoiseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NoiseDetailPopupButton).RegenerateContent(e.NewValue as Noise);
        }

        private static Style _noiseTitleStyle;
    }
}
