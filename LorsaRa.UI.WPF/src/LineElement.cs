/*
 * Draws a horizontal line across its full width with Pen; during layout it asks for all the width
 * offered and a height equal to the pen thickness.
 */
using System.Windows;
using System.Windows.Media;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Линия.
    /// </summary>
    public class LineElement : FrameworkElement
    {
        #region Dependency properties

        /// <summary>
        /// Свойство <see cref="Pen"/>.
        /// </summary>
        public static readonly DependencyProperty PenProperty = DependencyProperty.Register(nameof(Pen), typeof(Pen), typeof(LineElement), new FrameworkPropertyMetadata(new Pen(SystemColors.WindowTextBrush, 1.0), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        #endregion

        public Pen Pen
        {
            get
            {
                return (Pen)GetValue(PenProperty);
            }
            set
            {
                SetValue(PenProperty, value);
            }
        }

        #region Overrides

        protected override Size MeasureOverride(Size availableSize)
        {
            // http://social.msdn.microsoft.com/Forums/en-US/wpf/thread/973be66b-9e37-49b4-9c71-40ec4fb9f17a/

            Size size = availableSize;

            // An unbounded width, as inside a horizontal StackPanel, is replaced by 100 so the
            // desired size stays finite.
            if (double.IsInfinity(size.Width))
            {
                size.Width = 100;
            }

            Pen pen = Pen;
            // Height follows the pen: zero without a pen, otherwise the absolute thickness, for
            // example 2 for a pen of thickness 2.
            if (pen == null)
            {
                size.Height = 0;
            }
            else
            {
                size.Height = System.Math.Abs(pen.Thickness);
            }

            return size;
        }




        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // The line runs along the top edge, at y = 0, from 0 to ActualWidth.
            drawingContext.DrawLine(Pen, new Point(0, 0), new Point(ActualWidth, 0));
        }

        #endregion
    }
}
