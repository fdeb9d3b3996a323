/*
 * Draws humidity states onto a background hx diagram image inside a Canvas. Every refresh (first
 * Loaded, and each time a report page connects) clears the children and loads the bitmap named by
 * the diagram page. It then plots lines and points, turning relative humidity and Kelvin
 * temperature into pixel positions with GetPointInGraphSpace. Labels go left, right or centred
 * relative to the mean position of all lines or points, then are clamped inside the canvas by
 * EnsurePositionIsWithinBounds. Legend entries for inlet and outlet colours are added when lines
 * of those kinds exist. Two popup buttons create the viewer, feeding it from DataContext or from a
 * unit in Tag.
 */
using LorsaRa.UI.WPF;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using LorsaRa.Math.LinearAlgebra;
using global::LorsaRa.Common;
using global::LorsaRa.Common.Collections;
using global::LorsaRa.Common.Colors;
using global::LorsaRa.Common.Qualities;
using global::LorsaRa.Common.WPF.Converters;
using global::LorsaRa.Physics.Flows;
using global::LorsaRa.Physics.Flows.Characteristics;
using global::LorsaRa.Physics.Flows.Characteristics.HxDiagram;

using global::LorsaRa.UI.WPF.Reports;

using global::AlvoNor.Products.Properties;

using Resources = global::AlvoNor.Core.Properties.Resources;
using Colors = global::LorsaRa.Common.Colors.Colors;

namespace AlvoNor.Core.WPF
{
    public class HxDiagramViewer : Canvas, IReportControl
    {
        /// <summary>
        /// Both properties are registered without metadata or change callbacks, so setting them
        /// does not redraw anything; the picture only changes when UpdateContent runs.
        /// </summary>
        public static readonly DependencyProperty HumidityDataProperty = DependencyProperty.Register(nameof(HumidityData), typeof(HumidityData), typeof(HxDiagramViewer));
        public static readonly DependencyProperty HxDiagramProperty = DependencyProperty.Register(nameof(HxDiagram), typeof(GraphHxDiagram), typeof(HxDiagramViewer));
        /// <summary>
        /// Pixel scale factors shared by all instances: the axis values from XAxis.GetValue and
        /// YAxis.GetValue are multiplied by these to get offsets inside the background image.
        /// </summary>
        private static double _graphWidth = 446;
        private static double _graphHeight = 705;
        /// <summary>
        /// Picks the first GraphHxDiagram whose AtmosphericPressure is exactly 100000. If there is
        /// no provider or no match, HxDiagram stays null and UpdateContent leaves the canvas empty.
        /// </summary>
        public HxDiagramViewer()
        {
            var hxDiagramProvider = global::LorsaRa.Physics.Flows.Characteristics.HxDiagram.Provider.Instance;
            if (hxDiagramProvider != null)
            {
                this.HxDiagram = hxDiagramProvider.Diagrams.OfType<GraphHxDiagram>().FirstOrDefault(d => d.AtmosphericPressure == 100000);
            }
            //Ich muss das Laden async behandeln, da sonst beim den Testen die letzten Updates fehlen weil der BackgroundUri hier anscheinend manchmal schon vorhanden ist und manchmal nicht
            this.Loaded += OnLoaded;
        }

        public HumidityData HumidityData
        {
            get { return (HumidityData)GetValue(HumidityDataProperty); }
            set { SetValue(HumidityDataProperty, value); }
        }

        public GraphHxDiagram HxDiagram
        {
            get { return (GraphHxDiagram)GetValue(HxDiagramProperty); }
            set { SetValue(HxDiagramProperty, value); }
        }

        /// <summary>
        /// Report hook; it may run in addition to OnLoaded, which is harmless because UpdateContent
        /// clears all children before drawing.
        /// </summary>
        public void OnPageConnected()
        {
            UpdateContent();
        }
        public void OnPageDisconnected() { }
        public void OnFlowDocumentReady() { }

        /// <summary>
        /// Rebuilds the whole canvas from HxDiagram and HumidityData. Without a diagram, or with no
        /// lines and no points, the canvas ends up empty because the clear happens first.
        /// </summary>
        private void UpdateContent()
        {
            this.Children.Clear();
            if (this.HxDiagram is null)
            {
                return;
            }
            var data = this.HumidityData;
            if (data is null || (global::LorsaRa.Common.Collections.Helper.IsNullOrEmpty(data.Points) && global::LorsaRa.Common.Collections.Helper.IsNullOrEmpty(data.Lines)))
            {
                return;
            }
            // The page's background URI is taken as a path relative to the application folder's
            // Data subfolder.
            string imageFileName = this.HxDiagram.Page.BackgroundUri.OriginalString;
            imageFileName = System.IO.Path.Combine(ApplicationInfo.Instance.Folder, "Data", imageFileName);
            // Stretch.None keeps the bitmap at its native pixel size, which the fixed offsets and
            // scale factors in GetPointInGraphSpace rely on.
            var img = new Image
            {
                Source = new BitmapImage(new Uri(imageFileName)),
                Opacity = 0.75,
                Stretch = Stretch.None,
                Margin = new Thickness { }
            };
            double imageWidth = img.Source.Width;
            double imageheigth = img.Source.Height;
            // The canvas takes the image size; the image height is also the baseline from which y
            // is flipped for every plotted point.
            this.Width = imageWidth;
            this.Height = imageheigth;
            this.Children.Add(img);
            IColor BackgroundColor = null;
            IColor ResultColor = null;
            // ActualWidth is read later as the panel width for clamping labels, so the canvas is
            // measured before any label is created.
            global::LorsaRa.UI.WPF.Helper.Measure(this);
            if (!global::LorsaRa.Common.Collections.Helper.IsNullOrEmpty(data.Lines))
            {
                var lines = data.Lines.ToList();
                // Converts each line's start and end into canvas points, keeping the order of
                // lines so that list[i] belongs to lines[i].
                var list = lines.Select(data =>
                {
                    var p1 = GetPointInGraphSpace(this.HxDiagram, imageheigth, data.StartHumidity, data.StartTemperature);
                    var p2 = GetPointInGraphSpace(this.HxDiagram, imageheigth, data.EndHumidity, data.EndTemperature);
                    return (p1, p2);
                }).ToList();
                // The mean of all line midpoints decides each label's side. Example: midpoints at
                // x 100 and 300 give totalX 200, so the first line is labelled on its left and the
                // second on its right.
                double totalX = list.Average(p => (p.p1.X1 + p.p2.X1) / 2);
                for (int i = 0; i < list.Count; i++)
                {
                    HumidityLine current = lines[i];
                    // The legend colour is taken before the NaN check, so a line that is not drawn
                    // still sets the legend. When several lines of one kind exist, the last one
                    // wins.
                    if (current.IsInlet)
                    {
                        BackgroundColor = current.Color;
                    }
                    else
                    {
                        ResultColor = current.Color;
                    }
                    var (v1, v2) = list[i];
                    // A line with any NaN coordinate gets no shape, dots or label.
                    if (double.IsNaN(v1.X1) || double.IsNaN(v1.X2) || double.IsNaN(v2.X1) || double.IsNaN(v2.X2))
                    {
                        continue;
                    }
                    // The midpoint is symmetric, so computing it before the swap gives the same
                    // value.
                    double middleX = (v1.X1 + v2.X1) / 2;
                    // Sorting, v1 should allways be the left form v2
                    if (v1.X1 > v2.X1)
                    {
                        // Swapping puts the left point into X1/Y1 of the Line; the label code uses
                        // Min/Max of X, so it works either way.
                        global::LorsaRa.Common.Helper.Swap(ref v1, ref v2);
                    }
                    var line = new Line
                    {
                        X1 = v1.X1,
                        X2 = v2.X1,
                        Y1 = v1.X2,
                        Y2 = v2.X2,
                        StrokeThickness = 2,
                        Stroke = ColorToBrush(current.Color),
                    };
                    this.Children.Add(line);
                    this.Children.Add(CreatePointElement(v1.X1, v1.X2, ColorToBrush(current.Color)));
                    this.Children.Add(CreatePointElement(v2.X1, v2.X2, ColorToBrush(current.Color)));
                    var data_description = CreateDataDescription(current.Name, ColorToBrush(current.Color), line, this.ActualWidth, middleX > totalX);
                    if (data_description != null)
                    {
                        this.Children.Add(data_description);
                    }
                }
            }

            if (data.Points != null)
            {
                var points = data.Points.ToList();
                // Points are mapped the same way as line ends; total is their mean position and is
                // used as the reference for label placement.
                var list = points.Select(data => GetPointInGraphSpace(this.HxDiagram, imageheigth, data.Humidity, data.Temperature)).ToList();
                var total = global::LorsaRa.Math.LinearAlgebra.Helper.Average(list);
                for (int i = 0; i < points.Count; i++)
                {
                    var point = points[i];
                    var v1 = list[i];
                    if (double.IsNaN(v1.X1) || double.IsNaN(v1.X2))
                    {
                        continue;
                    }
                    this.Children.Add(CreatePointElement(v1.X1, v1.X2, ColorToBrush(point.Color)));
                    // The label goes right when the point lies right of the mean position and
                    // above when the point lies above it (smaller canvas y). Points whose name
                    // contains the WithoutRecuperation text get a label centred over them instead
                    // (null).
                    bool? alignRight = v1.X1 > total.X1;
                    if (point.Name.Contains(global::AlvoNor.Core.Properties.Resources.WithoutRecuperation))
                    {
                        alignRight = null;
                    }
                    var data_description = CreateDataDescription(point.Name, ColorToBrush(point.Color), v1, this.ActualWidth, alignRight, v1.X2 < total.X2);
                    if (data_description != null)
                    {
                        this.Children.Add(data_description);
                    }
                }
            }

            // Legend entries sit at fixed canvas coordinates, one for inlet and one for outlet,
            // each only when a line of that kind was seen.
            if (BackgroundColor != null)
            {
                this.Children.Add(CreateBrushDescription(global::AlvoNor.Products.Properties.Resources.Inlet, ColorToBrush(BackgroundColor), 30, 770));
            }
            if (ResultColor != null)
            {
                this.Children.Add(CreateBrushDescription(global::AlvoNor.Products.Properties.Resources.Outlet, ColorToBrush(ResultColor), 140, 770));
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= OnLoaded;
            this.UpdateContent();
        }

        /// <summary>
        /// Converts through the shared IColor converter; the as-cast yields null if the converter
        /// returns something that is not a Brush.
        /// </summary>
        private static Brush ColorToBrush(IColor color)
        {
            return IColorToSolidColorBrushConverter.Instance.Convert(color, null, default, default) as Brush;
        }

        /// <summary>
        /// Label for a line: it is centred vertically on the line's mid y, with its centre 10 px
        /// plus half its width beyond the right end (or left end). Example: x from 100 to 200,
        /// label width 60, right side: centre 240, left edge 210, then clamped. The background is
        /// white with alpha 175.
        /// </summary>
        private static UIElement CreateDataDescription(string text, Brush brush, Line line, double panelWidth, bool alignToRight)
        {
            var border = new Border()
            {
                BorderBrush = brush,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(2),
                Padding = new Thickness(2, 1, 2, 1),
                Background = new SolidColorBrush(new System.Windows.Media.Color() { R = 255, B = 255, G = 255, A = 175 })
            };
            var TextBlock = new TextBlock { Text = text, FontSize = 10 };
            border.Child = TextBlock;
            Panel.SetZIndex(border, 99);
            // ActualWidth and ActualHeight are read right after this, so the border is measured
            // first; the z-index of 99 keeps labels above lines and dots.
            global::LorsaRa.UI.WPF.Helper.Measure(border);
            double left = 0, top = 0;
            top = line.Y1 + (line.Y2 - line.Y1) / 2;
            double halfWidth = border.ActualWidth / 2;
            if (alignToRight)
            {
                left = Math.Max(line.X1, line.X2) + border.ActualWidth / 2 + 10;
            }
            else
            {
                left = Math.Min(line.X1, line.X2) - border.ActualWidth / 2 - 10;
            }
            left = EnsurePositionIsWithinBounds(panelWidth, left, halfWidth);
            Canvas.SetLeft(border, left - border.ActualWidth / 2);
            Canvas.SetTop(border, top - border.ActualHeight / 2);
            return border;
        }

        /// <summary>
        /// Moves a centre so the element keeps a 10 px margin from both canvas edges. Example:
        /// width 400, half width 30, centre 385 gives right edge 415 &gt; 390, so the centre
        /// becomes 360. The left check runs first, so a label too wide for the panel is pinned to
        /// the left margin.
        /// </summary>
        private static double EnsurePositionIsWithinBounds(double panelWidth, double centerX, double halfWidth)
        {
            if (centerX - halfWidth < 10)
            {
                centerX = halfWidth + 10;
            }
            else if (centerX + halfWidth > panelWidth - 10)
            {
                centerX = panelWidth - halfWidth - 10;
            }
            return centerX;
        }

        /// <summary>
        /// Label for a point. It sits 2 px above the point (bottom edge) or 2 px below it (top
        /// edge). Horizontally, true puts the left edge 5 px right of the point, null centres the
        /// label on the point, and false puts the right edge 5 px left of the point. The label is
        /// then clamped on its centre and converted back to a left edge.
        /// </summary>
        private static UIElement CreateDataDescription(string text, Brush brush, Vector2 point, double panelWidth, bool? alignToRight, bool alignToTop)
        {
            var border = new Border()
            {
                BorderBrush = brush,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(2),
                Padding = new Thickness(2, 1, 2, 1),
                Background = Brushes.White
            };
            var TextBlock = new TextBlock { Text = text, TextAlignment = TextAlignment.Center, FontSize = 10 };
            border.Child = TextBlock;
            Panel.SetZIndex(border, 99);
            global::LorsaRa.UI.WPF.Helper.Measure(border);
            double x = point.X1;
            double y = point.X2;
            double halfWidth = border.ActualWidth / 2;
            if (alignToTop)
            {
                y = y - border.ActualHeight - 2;
            }
            else
            {
                y = y + 2;
            }
            if (alignToRight ?? false)
            {
                x += 5;
            }
            else if (alignToRight == null)
            {
                x = x - border.ActualWidth / 2;
            }
            else
            {
                x = x - border.ActualWidth - 5;
            }
            x = EnsurePositionIsWithinBounds(panelWidth, x + halfWidth, halfWidth) - halfWidth;
            Canvas.SetTop(border, y);
            Canvas.SetLeft(border, x);
            return border;
        }


        /// <summary>
        /// Legend entry: a 20 px horizontal stroke in the brush, followed by the text, placed at an
        /// absolute canvas position.
        /// </summary>
        private static UIElement CreateBrushDescription(string text, Brush brush, double x, double y)
        {
            var panel = new StackPanel() { Orientation = Orientation.Horizontal };
            var line = new Line
            {
                X1 = 0,
                X2 = 20,
                Y1 = 0,
                Y2 = 0,
                Stroke = brush,
                StrokeThickness = 2,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5)
            };
            var TextBlock = new TextBlock { Text = text, FontSize = 9 };
            Panel.SetZIndex(TextBlock, 99);
            panel.Children.Add(line);
            panel.Children.Add(TextBlock);


            Canvas.SetLeft(panel, x);
            Canvas.SetTop(panel, y);
            return panel;
        }

        /// <summary>
        /// An 8x8 dot with a black outline, offset by half its size so its centre lies exactly on
        /// (x, y).
        /// </summary>
        private static UIElement CreatePointElement(double x, double y, Brush fill)
        {
            var ellipse = new Ellipse()
            {
                Fill = fill,
                Width = 8,
                Height = 8,
                Stroke = Brushes.Black,
                StrokeThickness = 1
            };
            Canvas.SetLeft(ellipse, x - ellipse.Width / 2);
            Canvas.SetTop(ellipse, y - ellipse.Height / 2);
            return ellipse;
        }

        /// <summary>
        /// Computes the humidity ratio at a fixed 100000 Pa, turning the temperature into Kelvin by
        /// adding ZeroCelsius. The ratio is multiplied by 1000 before XAxis maps it to an axis
        /// fraction.
        /// </summary>
        private static double GetHumidityCoordinate(GraphHxDiagram hxDiagram, double humidity, double temperature)
        {
            var hx = global::LorsaRa.Physics.Flows.Helper.HumidityRatioOfMoistAir(humidity, 100000, temperature + global::LorsaRa.Physics.Flows.Helper.ZeroCelsius);
            return hxDiagram.XAxis.GetValue(hx * 1000);
        }

        /// <summary>
        /// The temperature arrives in Kelvin and is converted into the y-axis unit, then clamped to
        /// [-25, 50]; humidity is not clamped. x = 32 + axis value * 446. y is flipped from the
        /// bottom: image height - 40 - axis value * 705. Example: an x-axis value of 0.5 gives x =
        /// 255.
        /// </summary>
        private static Vector2 GetPointInGraphSpace(GraphHxDiagram hxDiagram, double imageheight, double relativeHumidity, double temperature)
        {
            temperature = global::LorsaRa.Common.Qualities.Helper.Convert<double>(temperature, global::LorsaRa.Common.Qualities.SI.Base.Kelvin, hxDiagram.YAxisQuality);
            temperature = Math.Min(50, temperature);
            temperature = Math.Max(-25, temperature);
            return new Vector2(32 + GetHumidityCoordinate(hxDiagram, relativeHumidity, temperature) * _graphWidth, imageheight - 40 - hxDiagram.YAxis.GetValue(temperature) * _graphHeight);
        }
    }

    public class HxDiagramViewerPopupButton : DetailPopupButton
    {
        /// <summary>
        /// HumidityData is null when DataContext holds another type, and the viewer then draws
        /// nothing.
        /// </summary>
        protected override FrameworkElement CreatePopup()
        {
            return new HxDiagramViewer()
            {
                HumidityData = this.DataContext as HumidityData,
                Margin = new Thickness(20, 0, 20, 0)
            };
        }
    }

    public class UnitHxDiagramViewerPopupButton : HxDiagramViewerPopupButton
    {
        /// <summary>
        /// DataContext is set to the unit's data before the base call, so the base popup reads it.
        /// HumidityData is then assigned again explicitly on the created viewer.
        /// </summary>
        protected override FrameworkElement CreatePopup()
        {
            var unitData = this.Tag as Core.Project.UnitData;
            if (unitData != null)
            {
                this.DataContext = unitData.HumidityData;
            }
            var viewer = base.CreatePopup() as HxDiagramViewer;
            if (unitData != null)
            {
                viewer.HumidityData = unitData.HumidityData;
            }

            return viewer;
        }
    }
}
