/*
 * Builds the rows of a noise table for a unit's report: one NoiseData row for each connection port
 * that gets an arrow, then one row for the casing noise. Each row holds the winter and summer
 * noise of its source. NoiseData exposes octave-band values and a total as strings, through
 * properties its static constructor registers once as table columns. When summer data is printed,
 * a cell shows winter and summer separated by a bar; otherwise it shows only the winter value.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Noises;
using LorsaRa.Products;
using LorsaRa.UI.WPF.Reports;
using AlvoNor.Core.Project;
using AlvoNor.Products.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace AlvoNor.Core.WPF.Report
{
    public class UnitToNoiseDataConverter : System.Windows.Data.IValueConverter
    {
        public static readonly UnitToNoiseDataConverter PortInstance = new UnitToNoiseDataConverter(false);
        private bool _ambienceNoise;

        public UnitToNoiseDataConverter(bool ambienceNoise)
        {
            _ambienceNoise = ambienceNoise;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is UnitData)
            {
                UnitData data = value as UnitData;
                // A null unit yields null rather than an empty row list.
                if (TypeHelper.IsNull(data.Unit))
                    return null;

                List<NoiseData> datas = new List<NoiseData>();

                // Inlet units get no summer values in their port rows; the casing row below passes
                // true regardless.
                bool printSummerData = !data.HVACUnitIsInletUnit;

                IList<IConnectionPort> ports = LorsaRa.Products.Helper.Ports(data.Unit);
                if (!TypeHelper.IsNull(ports))
                {
                    // Only ports that AddArrowForPort accepts become rows, and they keep the order
                    // the helper returns them in.
                    ports = ports.Where(p => AlvoNor.Core.Helper.AddArrowForPort(p)).ToArray();
                    foreach (var port in ports)
                    {
                        var winterNoise = AlvoNor.Core.Helper.GetNoise(port, Contexts.WinterContextId);
                        var summerNoise = AlvoNor.Core.Helper.GetNoise(port, Contexts.SummerContextId);
                        // A missing noise in either context becomes a total of 0 here, and
                        // GetNoiseData also shows 0 for its bands.
                        datas.Add(new NoiseData(port.Name, winterNoise, summerNoise, winterNoise == null ? 0 : winterNoise.TotalNoisePower, summerNoise == null ? 0 : summerNoise.TotalNoisePower, printSummerData));
                    }
                }

                var wn = data.WinterCasingNoise;
                var sn = data.SummerCasingNoise;

                // Both casing noises must be present here, since their totals are read directly.
                double g = wn.TotalNoisePower;
                double s = sn.TotalNoisePower;

                // The casing row always prints both contexts, even for inlet units.
                datas.Add(new NoiseData(AlvoNor.Core.Properties.Resources.UnitCasingNoise, wn, sn, g, s, true));

                return datas;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// One table row: a name, the noise and totals for both contexts, and whether summer values
        /// are printed next to winter ones.
        /// </summary>
        public class NoiseData
        {
            /// <summary>
            /// These are two total columns with different headings. AvailableProperties and
            /// AmbienceAvailableProperties each append one of them.
            /// </summary>
            public static readonly IProperty TotalNoisePowerProperty;
            public static readonly IProperty TotalNoisePressureProperty;
            private string _name;
            private INoise _winterNoise;
            private INoise _summerNoise;
            private double _winterTotalNoisePressure;
            private double _summerTotalNoisePressure;
            private bool _printSummerData;

            public NoiseData(string name, INoise winterNoise, INoise summerNoise, double winterTotalNoisePower, double summerTotalNoisePower, bool printSummerData)
            {
                _name = name;
                _winterNoise = winterNoise;
                _summerNoise = summerNoise;
                _winterTotalNoisePressure = winterTotalNoisePower;
                _summerTotalNoisePressure = summerTotalNoisePower;
                _printSummerData = printSummerData;
            }

            /// <summary>
            /// Registers the table columns once per process. It sets up a left-aligned name column
            /// headed Hz with a bold header, eight octave-band columns and the two total columns.
            /// Each property is registered under the name of a getter below, such as Data63 for the
            /// 63 band.
            /// </summary>
            static NoiseData()
            {
                _availableProperties = new List<IProperty>();

                Style cellStyle = new Style(typeof(TableCell));
                cellStyle.Setters.Add(new Setter()
                {
                    Property = TableCell.TextAlignmentProperty,
                    Value = TextAlignment.Left
                });
                cellStyle.Setters.Add(new Setter()
                {
                    Property = TableCell.PaddingProperty,
                    Value = new Thickness(10, 0, 0, 0)
                });

                Style headerStyle = new Style(typeof(TableCell));
                // The header style builds on the cell style, so headers share its alignment and
                // padding and only add bold text.
                headerStyle.BasedOn = cellStyle;
                headerStyle.Setters.Add(new Setter()
                {
                    Property = TableCell.FontWeightProperty,
                    Value = FontWeights.Bold
                });

                var frequency = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<NoiseData>(nameof(Name), true, false, null);
                LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableCellStyle[frequency.Metadata] = cellStyle;
                LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableHeaderCellStyle[frequency.Metadata] = headerStyle;
                LorsaRa.Common.Metadata.Name[frequency.Metadata] = "Hz";
                // Column widths are star units. With eight bands and one total, a row sums to 0.15
                // + 0.8 + 0.1 = 1.05 stars, which gives the name column about 14 percent of the
                // width.
                LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableColumnWidth[frequency.Metadata] = new GridLength(0.15, GridUnitType.Star);
                _availableProperties.Add(frequency);

                // These are the octave centre frequencies in hertz. Each yields a read-only column
                // headed by its number and read from the DataN getter with the same number.
                foreach (var m in new int[] { 63, 125, 250, 500, 1000, 2000, 4000, 8000 })
                {
                    var property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<NoiseData>("Data" + m, true, false, null);
                    LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = true;
                    LorsaRa.Common.Metadata.Name[property.Metadata] = m.ToString(); 
                    LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableColumnWidth[property.Metadata] = new GridLength(0.1, GridUnitType.Star);
                    _availableProperties.Add(property);
                }

                TotalNoisePowerProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<NoiseData>("TotalNoisePower", true, false, null);
                LorsaRa.Common.Metadata.Name[TotalNoisePowerProperty.Metadata] = Resources.ERPData_AcousticPressure;
                LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableColumnWidth[TotalNoisePowerProperty.Metadata] = new GridLength(0.1, GridUnitType.Star);

                TotalNoisePressureProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<NoiseData>("TotalNoisePower", true, false, null);
                LorsaRa.Common.Metadata.Name[TotalNoisePressureProperty.Metadata] = "Lpa";
                LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableColumnWidth[TotalNoisePressureProperty.Metadata] = new GridLength(0.1, GridUnitType.Star);
            }

            /// <summary>
            /// A shared column list filled only by the static constructor. The two public property
            /// lists each add one total column to it.
            /// </summary>
            private static IList<IProperty> _availableProperties;

            public string Name { get { return _name; } }

            public object Data63 { get { return GetNoiseData(63); } }
            public object Data125 { get { return GetNoiseData(125); } }
            public object Data250 { get { return GetNoiseData(250); } }
            public object Data500 { get { return GetNoiseData(500); } }
            public object Data1000 { get { return GetNoiseData(1000); } }
            public object Data2000 { get { return GetNoiseData(2000); } }
            public object Data4000 { get { return GetNoiseData(4000); } }
            public object Data8000 { get { return GetNoiseData(8000); } }

            public object TotalNoisePower { get { return GetTotalNoisePower(); } }

            /// <summary>
            /// Looks the octave up in each context's acoustic data, treating a missing noise as 0,
            /// and formats with no decimals. For example, winter 52.4 and summer 48.6 give "52 |
            /// 49" when summer is printed, and "52" otherwise.
            /// </summary>
            private string GetNoiseData(int octave)
            {
                var winterValue = _winterNoise == null ? 0 : _winterNoise.AcousticData[octave];
                var summerValue = _summerNoise == null ? 0 : _summerNoise.AcousticData[octave];

                if (_printSummerData)
                {
                    return FormatContextValues(winterValue.ToString("F0"), summerValue.ToString("F0"));
                }

                return winterValue.ToString("F0");
            }

            /// <summary>
            /// Formats the stored totals the same way as the bands, showing winter only when summer
            /// is not printed.
            /// </summary>
            private string GetTotalNoisePower()
            {
                if (_printSummerData)
                {
                    return FormatContextValues(_winterTotalNoisePressure.ToString("F0"), _summerTotalNoisePressure.ToString("F0"));
                }

                return _winterTotalNoisePressure.ToString("F0");
            }

            /// <summary>
            /// Both lists share the name and band columns and differ only in their final total
            /// column.
            /// </summary>
            public static IEnumerable<IProperty> AvailableProperties { get { return LorsaRa.Common.Collections.Helper.Concat(_availableProperties, new IProperty[] { TotalNoisePowerProperty }); } }
            public static IEnumerable<IProperty> AmbienceAvailableProperties { get { return LorsaRa.Common.Collections.Helper.Concat(_availableProperties, new IProperty[] { TotalNoisePressureProperty }); } }

            /// <summary>
            /// Joins the two texts with a bar, winter first, so a cell reads like "45 | 43".
            /// </summary>
            private static string FormatContextValues(object winterValue, object summerValue)
            {
                return winterValue.ToString() + " | " + summerValue.ToString();
            }
        }
    }
}
