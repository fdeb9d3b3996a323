/*
 * Draws a small map of a tiled scene: a grid of WidthCount by HeightCount outlined squares, with
 * the square at WidthIndex and HeightIndex filled. It measures itself from the counts, box size
 * and spacing. It remembers the arranged rectangle so OnRender can center the grid vertically
 * within it.
 */
using System.Windows;
using System.Windows.Media;
using LorsaRa.Common.Collections;

namespace LorsaRa.Modelling.WPF.Reports
{
    public class SceneViewerPositionControl : UIElement
    {
        public static readonly DependencyProperty WidthCountProperty = DependencyProperty.Register(@"WidthCount", typeof(int), typeof(SceneViewerPositionControl), new PropertyMetadata(0));

        public static readonly DependencyProperty HeightCountProperty = DependencyProperty.Register(@"HeightCount", typeof(int), typeof(SceneViewerPositionControl), new PropertyMetadata(0));

        public static readonly DependencyProperty WidthIndexProperty = DependencyProperty.Register(@"WidthIndex", typeof(int), typeof(SceneViewerPositionControl), new PropertyMetadata(0));

        public static readonly DependencyProperty HeightIndexProperty = DependencyProperty.Register(@"HeightIndex", typeof(int), typeof(SceneViewerPositionControl), new PropertyMetadata(0));

        /// <summary>
        /// Side length of each square, in device-independent units, 7 by default.
        /// </summary>
        public static readonly DependencyProperty BoxSizeProperty = DependencyProperty.Register(@"BoxSize", typeof(double), typeof(SceneViewerPositionControl), new PropertyMetadata(7d));

        /// <summary>
        /// Gap after each square; it also insets the filled marker on all sides.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(@"Spacing", typeof(double), typeof(SceneViewerPositionControl), new PropertyMetadata(2d));

        /// <summary>
        /// Taken from ArrangeCore; OnRender reads only its height.
        /// </summary>
        private Rect _finalRect;



        public int WidthCount
        {
            get { return (int)GetValue(WidthCountProperty); }
            set { SetValue(WidthCountProperty, value); }
        }

        public int HeightCount
        {
            get { return (int)GetValue(HeightCountProperty); }
            set { SetValue(HeightCountProperty, value); }
        }

        public int WidthIndex
        {
            get { return (int)GetValue(WidthIndexProperty); }
            set { SetValue(WidthIndexProperty, value); }
        }

        public int HeightIndex
        {
            get { return (int)GetValue(HeightIndexProperty); }
            set { SetValue(HeightIndexProperty, value); }
        }

        public double BoxSize
        {
            get { return (double)GetValue(BoxSizeProperty); }
            set { SetValue(BoxSizeProperty, value); }
        }

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }



        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            SolidColorBrush brush = Brushes.Black;
            Pen pen = new Pen(brush, 1);

            Rect rect = new Rect();
            rect.Width = BoxSize;
            rect.Height = BoxSize;
            // Centers the grid vertically, e.g. an arranged height of 30 with 2 rows of 9 gives an
            // offset of 6.
            double offsetY = (_finalRect.Height - (HeightCount * (BoxSize + Spacing))) / 2;
            for (int x = 0; x < WidthCount; x++)
            {
                for (int y = 0; y < HeightCount; y++)
                {
                    // Columns start at x 0 with no horizontal centering.
                    rect.X = (BoxSize + Spacing) * x;
                    rect.Y = offsetY + (BoxSize + Spacing) * y;
                    drawingContext.DrawRectangle(null, pen, rect);
                }
            }

            // The filled marker is inset by Spacing on each side, so with the defaults it is a
            // 3-unit square inside a 7-unit outline.
            rect.X = (BoxSize + Spacing) * WidthIndex + Spacing;
            rect.Y = offsetY + (BoxSize + Spacing) * HeightIndex + Spacing;
            rect.Width -= Spacing * 2;
            rect.Height -= Spacing * 2;
            drawingContext.DrawRectangle(brush, null, rect);
        }

        protected override Size MeasureCore(Size availableSize)
        {
            // Includes a trailing gap per square, e.g. 3 columns with the defaults measure 27
            // wide.
            return new Size(WidthCount * (BoxSize + Spacing), HeightCount * (BoxSize + Spacing));
        }

        protected override void ArrangeCore(Rect finalRect)
        {
            base.ArrangeCore(finalRect);
            _finalRect = finalRect;
        }
    }
}
