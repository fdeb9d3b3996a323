using System;
using System.Globalization;
using System.Windows.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products;

namespace AlvoNor.Core.WPF.Report
{
    /// <summary>
    /// The schema symbol of a product (e.g. a unit, as the schema control shows it) as a detached
    /// scene root, as the report's schema page shows it; null when the product has no symbol.
    /// </summary>
    public class SchemaSymbolConverter : IValueConverter
    {
        public static readonly SchemaSymbolConverter Instance = new SchemaSymbolConverter();

        private static readonly SceneNodeConverter<Vector2> NodeConverter = new SceneNodeConverter<Vector2>(() => new SceneNode<Vector2>());

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return NodeConverter.Convert((value as Product).SchemaSymbolNode(), targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
