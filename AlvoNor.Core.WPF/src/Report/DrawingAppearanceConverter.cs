/*
 * Picks from an appearance list the scene-node appearance whose tag equals the converter
 * parameter, and returns a copy of its node under a new root for a report drawing. The copy's
 * transformation is cleared so it is drawn at its own origin. For recuperator products, branch
 * lines are added on a dedicated layer. Returns null when the value is not such a list or when no
 * appearance matches.
 */
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.HVAC.Units.Recuperator;
using System;
using System.Globalization;
using System.Windows.Data;
using static AlvoNor.Core.Helper;

namespace AlvoNor.Core.WPF.Report
{
    public class DrawingAppearanceConverter : IValueConverter
    {
        public static readonly DrawingAppearanceConverter Instance = new DrawingAppearanceConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not AppearanceList<IAppearance> appearances)
                return null;

            var tag = parameter as string;
            var args = new SceneNodeCloningContext(false, false, 0);

            foreach (var appearance in appearances)
            {
                if (appearance is not SceneNodeAppearance<Vector3> na)
                    continue;

                if (tag.Equals(na.Tag))
                {
                    var root = new SceneNode<Vector3>();
                    // The node is cloned before its transformation is cleared, so that change is
                    // made to the copy rather than to the appearance's own node.
                    var node = na.SceneNode.Clone(args) as ISceneNode<Vector3>;
                    node.Transformation = null;
                    root.Children.Add(node);

                    if (node.Tag is LorsaRa.Products.Product p && p.Specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification)
                    {
                        LorsaRa.Products.Product[] selection = new LorsaRa.Products.Product[] { node.Tag as LorsaRa.Products.Product };
                        ProductModelControl.AddBranchLines(node, selection, selection, 0.1, new LorsaRa.Modelling.Scene.SceneNodeLayer(AlvoNor.Core.Helper.BranchLinesLayerId, null, false));
                    }

                    return root;
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
