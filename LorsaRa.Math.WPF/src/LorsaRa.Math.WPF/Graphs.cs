using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace LorsaRa.Math.WPF
{
    /// <summary>
    /// Graph canvases laid over each other, drawn in the order of <see cref="Canvases"/>. A new
    /// one holds a <see cref="GraphCanvasAxes"/>, whose axes the other canvases use unless they
    /// have their own.
    /// </summary>
    [ContentProperty(nameof(Canvases))]
    public class Graphs : Grid
    {
        public Graphs()
        {
            Canvases.CollectionChanged += (s, e) =>
            {
                foreach (GraphCanvas canvas in Children)
                {
                    canvas.Graphs = null;
                }
                Children.Clear();
                foreach (var canvas in Canvases)
                {
                    canvas.Graphs = this;
                    Children.Add(canvas);
                }
            };
            Canvases.Add(new GraphCanvasAxes());
        }

        public ObservableCollection<GraphCanvas> Canvases { get; } = new ObservableCollection<GraphCanvas>();
    }
}
