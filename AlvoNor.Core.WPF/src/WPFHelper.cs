/*
 * Lazily builds WPF templates and a group style on first access and caches them in static fields,
 * so later gets return the same shared object. The caches are not locked, so this relies on being
 * used from the UI thread.
 */
using LorsaRa.Math;
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.PropertyDefinitions;
using AlvoNor.Core.WPF.Project;
using AlvoNor.Service.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace AlvoNor.Core.WPF
{
    public static partial class WPFHelper
    {
        private static DataTemplate _reportSettingsTemplate;
        private static DataTemplate _flangeConnectorViewerTemplate;
        private static DataTemplate _hxDiagramButtonTemplate;
        private static DataTemplate _unitHxDiagramButtonTemplate;
        private static DataTemplate _mbeInputPowerTemplate;
        private static GroupStyle _simpleGroupStyle;

        public static DataTemplate HxDiagramTemplate
        {
            get
            {
                // With no current application, nothing is cached and null is returned; a later get
                // tries again.
                if (_hxDiagramButtonTemplate == null && Application.Current != null)
                {
                    _hxDiagramButtonTemplate = LorsaRa.UI.WPF.Helper.CreateTemplate<HxDiagramViewerPopupButton>(
                        FrameworkElement.DataContextProperty,
                        "");
                }

                return _hxDiagramButtonTemplate;
            }
        }


        public static DataTemplate UnitHxDiagramTemplate 
        {
            get 
            {
                if (_unitHxDiagramButtonTemplate == null)
                {
                    _unitHxDiagramButtonTemplate = LorsaRa.UI.WPF.Helper.CreateTemplate<UnitHxDiagramViewerPopupButton>(
                        FrameworkElement.DataContextProperty,
                        "");
                    // This Tag binding is added once, when the cached template is built, so every
                    // button made from the template gets it.
                    _unitHxDiagramButtonTemplate.VisualTree.SetBinding(FrameworkElement.TagProperty, PropertyControl.CreateOtherItemPropertyBinding());
                }


                return _unitHxDiagramButtonTemplate;
            }
        }


        public static DataTemplate MBEInputPowerTemplate { get { return _mbeInputPowerTemplate; } }

        public static GroupStyle SimpleGroupStyle
        {
            get
            {
                if(_simpleGroupStyle == null)
                {
                    // This getter needs Application.Current to be set. If the found resource is
                    // not a GroupStyle, `as` gives null, so the lookup runs again on the next get.
                    _simpleGroupStyle = Application.Current.FindResource(
                        new ComponentResourceKey(typeof(ProjectViewModel), "SimpleGroupKey")) as GroupStyle;
                }

                return _simpleGroupStyle;
            }
        }
    }
}
