/*
 * Draws a drag-and-drop insertion marker over an element. The placement is fixed when the adorner
 * is built, and each render pass reads the current Pen to draw one edge line or, for Inside, a
 * frame.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LorsaRa.UI.WPF
{
	/// <summary>
	/// Drag-and-drop insertion marker: a line on one edge of the adorned element, or a frame around
	/// it for Inside.
	/// </summary>
	public class DnDAdorner : Adorner
	{
		/// <summary>
		/// The default Pen is a single instance held in the metadata, so every adorner without its
		/// own Pen shares that same object.
		/// </summary>
		public static readonly DependencyProperty PenProperty =
			DependencyProperty.Register("Pen", typeof(Pen), typeof(DnDAdorner), new PropertyMetadata(new Pen(Brushes.LightGray, 1)));

		public enum Placement
		{
			Above,
			Under,
			Left,
			Right,
			Inside,
			/// <summary>
			/// These are aliases with the same values as Above and Under, so the render switch
			/// needs no separate cases for them.
			/// </summary>
			Top = Above,
			Bottom = Under
		}

		/// <summary>
		/// Set only in the constructor, so showing a different placement needs a new adorner.
		/// </summary>
		private Placement _placement;

		public DnDAdorner(UIElement adornedElement, Placement placement)
			: base(adornedElement)
		{
			_placement = placement;
		}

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

		protected override void OnRender(DrawingContext drawingContext)
		{
			var pen = Pen;
			// Setting Pen to null hides the marker without removing the adorner.
			if (pen == null)
			{
				return;
			}

			// Drawn in the adorned element's own coordinates; the adorner layer places it.
			var size = AdornedElement.RenderSize;
			// A placement value outside the named members matches no case and draws nothing.
			switch (_placement)
			{
			case Placement.Above:
				drawingContext.DrawLine(pen, new Point(0, 0), new Point(size.Width, 0));
				break;

			case Placement.Under:
				drawingContext.DrawLine(pen, new Point(0, size.Height), new Point(size.Width, size.Height));
				break;

			case Placement.Left:
				drawingContext.DrawLine(pen, new Point(0, 0), new Point(0, size.Height));
				break;

			case Placement.Right:
				drawingContext.DrawLine(pen, new Point(size.Width, 0), new Point(size.Width, size.Height));
				break;

			case Placement.Inside:
				drawingContext.DrawRectangle(null, pen, new Rect(new Point(0, 0), new Point(size.Width, size.Height)));
				break;
			}
		}
	}
}
