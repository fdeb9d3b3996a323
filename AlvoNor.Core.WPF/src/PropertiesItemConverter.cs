/*
 * A multi-value converter that picks the object a properties view should show: BaseItem first,
 * then Product, then the Unit of the UnitData. It expects the values in that order: product, unit
 * data, base item, and a value of the wrong type counts as null. When the unit data has generated
 * branches, it also writes WPF templates into the metadata of the unit's water mixing valve and
 * flange properties. Mixing valve templates are written only once per metadata, and the editor
 * template only for properties not marked read-only. Flange templates are rebuilt on every
 * conversion from the currently connected port.
 */
using LorsaRa.Products;
using AlvoNor.Core.Project;
using AlvoNor.Core.Report.ProductData;
using System;
using System.Windows.Data;
using System.Globalization;
using LorsaRa.Common.WPF;
using static AlvoNor.Core.WPF.Helper;
using LorsaRa.Common;

namespace AlvoNor.Core.WPF
{
    public class PropertiesItemConverter : IMultiValueConverter
    {
        /// <summary>
        /// A single shared instance, since the converter keeps no state of its own.
        /// </summary>
        public static readonly PropertiesItemConverter Instance = new PropertiesItemConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var productProperty = values[0] as Product;
            var unitData = values[1] as UnitData;
            var baseItem = values[2] as BaseItem;

            // Template registration needs branches to be generated; without them only the
            // selection below runs.
            if (unitData != null && unitData.AreBranchesGenerated())
                {
                    var mixingValveProperties = unitData.WaterMixingValveProperties;
                    if (mixingValveProperties != null)
                    {
                        foreach (var mixingValveProperty in mixingValveProperties)
                        {
                            // A viewer template that is already set marks the property as done, so
                            // later conversions don't replace its templates.
                            if (LorsaRa.Common.WPF.Metadata.ViewerTemplate[mixingValveProperty.Metadata] == null)
                            {
                                LorsaRa.Common.WPF.Metadata.ViewerTemplate[mixingValveProperty.Metadata] = WaterMixingValveViewerTemplate;
                                if (LorsaRa.Common.Metadata.IsReadOnly[mixingValveProperty.Metadata] != true) //when it`s not specified, it`s presumed to be false
                                {
                                    LorsaRa.Common.WPF.Metadata.AssigningEditorTemplate[mixingValveProperty.Metadata] = WPFHelper.CreateWaterMixingValveTemplate(mixingValveProperty.Owner);
                                }
                        }
                    }
                }
                var flangeProperties = unitData.FlangeProperties;
                if (flangeProperties != null)
                {
                    foreach (var flangeProperty in flangeProperties)
                    {
                        // The connected port is looked up on every conversion, so the flange
                        // templates follow the current connection; the viewer is built with true
                        // and the editor with false.
                        var connectedPort = FlangeConnectorProperty.ConnectedComponentPort(flangeProperty.UnitData, flangeProperty.OwnerPort);
                        LorsaRa.Common.WPF.Metadata.AssigningEditorTemplate[flangeProperty.Metadata] = WPFHelper.CreateFlangeConnectorPropertyTemplate(flangeProperty.OwnerPort, connectedPort, false);
                        LorsaRa.Common.WPF.Metadata.ViewerTemplate[flangeProperty.Metadata] = WPFHelper.CreateFlangeConnectorPropertyTemplate(flangeProperty.OwnerPort, connectedPort, true);
                    }
                }
            }
            // Example: a product P, unit data U and no base item give P; only when both are null
            // is U.Unit returned.
            if (baseItem != null)
            {
                return baseItem;
            }
            else if (productProperty != null)
            {
                return productProperty;
            }
            else if (unitData != null)
            {
                return unitData.Unit;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; converting back always throws.
            throw new NotSupportedException();
        }
    }
}
