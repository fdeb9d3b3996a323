/*
 * Describes a water heater product whose plan-view shape holds seven dimensions, B, H, I, K, M, N
 * and P, in metres. The outer size is derived from them: Height adds 0.038 to H, Width sums P,
 * 0.105, B and 0.058, and Depth is fixed at 0.190. CreateShapeDescription supplies default
 * dimensions and an image but does not assign the shape. UpdatePortRegions makes both air ports B
 * by H rectangles and both water ports ellipses built from N. The nested Shape serializes its
 * seven fields as elements, and its Activator restores them by name through the property setters.
 */
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G7.G1.IBW
{
    /// <summary>
    /// Datový objekt (data výrobku).
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Water.Data
    {
        /// <summary>
        /// Data geometrického tvaru výrobku v půdorysu.
        /// </summary>
        public new Shape ShapeDescription
        {
            // The `as` cast gives null for a missing or foreign shape type. Height and Width
            // dereference the result without a check, so a Shape must be set first.
            get { return base.ShapeDescription as Shape; }
            set { base.ShapeDescription = value; }
        }

        /// <summary>
        /// Hloubka výrobku.
        /// </summary>
        public override double Depth { get { return 0.190; } }

        /// <summary>
        /// Výška výrobku.
        /// </summary>
        public override double Height { get { return ShapeDescription.H + 0.038; } }

        /// <summary>
        /// Šířka výrobku.
        /// </summary>
        public override double Width { get { return ShapeDescription.P + 0.105 + ShapeDescription.B + 0.058; } }

        /// <summary>
        /// Vytvoří data geometrického tvaru výrobku v půdorysu.
        /// </summary>
        public LorsaRa.Products.ShapeDescription CreateShapeDescription()
        {
            // The image path is relative. Every call builds a fresh appearance and a fresh Shape.
            ImageAppearance geometricalImages = new ImageAppearance(new LorsaRa.Common.StaticBaseAndDefaultUriContainer<LorsaRa.Products.ShapeDescription>(new Uri("7/IBW/Data/Images/Shape.png", UriKind.Relative)));
            // Millimetre values are divided by 1000d to get metres. With these defaults, Width =
            // 0.028 + 0.105 + 0.400 + 0.058 = 0.591 and Height = 0.200 + 0.038 = 0.238.
            return new Shape(geometricalImages)
            {
                B = 400 / 1000d,
                H = 200 / 1000d,
                I = 150 / 1000d,
                K = 84 / 1000d,
                M = 43 / 1000d,
                N = 22 / 1000d,
                P = 28 / 1000d,
            };
        }

        /// <summary>
        /// Aktualizuje regiony portů.
        /// </summary>
        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            // The shape is read once, because each read of the property repeats the cast.
            Shape shape = ShapeDescription;
            // All seven references must be present. If any one is missing, nothing is updated,
            // including air ports that do exist.
            if (shape == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null || Water == null || Water.InputPortData == null || Water.OutputPortData == null)
            {
                // Regions already assigned stay in place when this early return is taken.
                return;
            }
            // Both air ports get separate rectangle instances of B by H, which is 0.40 by 0.20
            // with the defaults.
            Air.InputPortData.Region = new Rectangle(shape.B, shape.H);
            Air.OutputPortData.Region = new Rectangle(shape.B, shape.H);
            // Each water port region is an ellipse built from the single value N, which is 0.022
            // by default. The two ports get equal but separate instances.
            Water.InputPortData.Region = new Ellipse(shape.N);
            Water.OutputPortData.Region = new Ellipse(shape.N);
        }

        /// <summary>
        /// Vytvořitel dat.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Data.Activator
        {
            /// <summary>
            /// Vytvoří objekt dat.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) { return new Data(); }
        }

        /// <summary>
        /// Data geometrického tvaru výrobku v půdorysu.
        /// </summary>
        public class Shape : LorsaRa.Products.ShapeDescription
        {
            /// <summary>
            /// Vlastnosti dostupné v tomto tvaru.
            /// </summary>
            private static readonly IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> _availableProperties = new string[] { "B", "H", "I", "K", "M", "N", "P" }.Select(name => CreateProperty<Shape>(name));

            /// <summary>
            /// These backing fields hold the seven dimensions in metres. They are written only
            /// through the property setters, including during deserialization, so every load passes
            /// through SetValue.
            /// </summary>
            private double _b;
            private double _h;
            private double _i;
            private double _k;
            private double _m;
            private double _n;
            private double _p;

            /// <summary>
            /// Inicializuje novou instanci třídy <see cref="Shape"/>.
            /// </summary>
            public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances) { }

            /// <summary>
            /// Dostupné vlastnosti tvaru.
            /// </summary>
            public override IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> AvailableProperties { get { return _availableProperties; } }
            
            /// <summary>
            /// Šířka výrobku.
            /// </summary>
            public double B
            {
                get { return _b; }
                // This follows the same pattern as every dimension setter: the name, an exact
                // inequality test against the stored field, the new value and the field by
                // reference go to SetValue.
                set { SetValue("B", value != _b, value, ref _b); }
            }

            /// <summary>
            /// Výška výrobku bez připojovacích prvků.
            /// </summary>
            public double H
            {
                get { return _h; }
                set { SetValue("H", value != _h, value, ref _h); }
            }

            /// <summary>
            /// Vzdálenost vnějšího otvoru chladiče od strany (D-I)/2
            /// </summary>
            public double I
            {
                get { return _i; }
                set { SetValue("I", value != _i, value, ref _i); }
            }

            /// <summary>
            /// Vzdálenost připojovacího potrubí.
            /// </summary>
            public double K
            {
                get { return _k; }
                set { SetValue("K", value != _k, value, ref _k); }
            }

            /// <summary>
            /// Posunutí připojovacího potrubí.
            /// </summary>
            public double M
            {
                get { return _m; }
                set { SetValue("M", value != _m, value, ref _m); }
            }

            /// <summary>
            /// Průměr připojovacího potrubí.
            /// </summary>
            public double N
            {
                get { return _n; }
                set { SetValue("N", value != _n, value, ref _n); }
            }

            /// <summary>
            /// Šířka připojovacih elementů.
            /// </summary>
            public double P
            {
                get { return _p; }
                // P is the first term of Data.Width, so changing it shifts the product width
                // one-for-one.
                set { SetValue("P", value != _p, value, ref _p); }
            }


            /// <summary>
            /// Uloží data vytvořeného objektu.
            /// </summary>
            public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
            {
                // Base data is written first, then the seven fields. Each element name must match
                // the string FillProperties reads and the list in _availableProperties.
                base.Serialize(data);
                data.Add(_b, "B", LorsaRa.Common.XML.SerializationType.ElementOnlyAlways);
                data.Add(_h, "H", LorsaRa.Common.XML.SerializationType.ElementOnlyAlways);
                data.Add(_i, "I", LorsaRa.Common.XML.SerializationType.ElementOnlyAlways);
                data.Add(_k, "K", LorsaRa.Common.XML.SerializationType.ElementOnlyAlways);
                data.Add(_m, "M", LorsaRa.Common.XML.SerializationType.ElementOnlyAlways);
                data.Add(_n, "N", LorsaRa.Common.XML.SerializationType.ElementOnlyAlways);
                data.Add(_p, "P", LorsaRa.Common.XML.SerializationType.ElementOnlyAlways);
            }

            /// <summary>
            /// Aktivátor objektu.
            /// </summary>
            public new class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                /// <summary>
                /// Vytvoří prázdný objekt.
                /// </summary>
                public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) { return new Shape(); }

                /// <summary>
                /// Načte vlastnosti dat tvaru.
                /// </summary>
                public override void FillProperties(LorsaRa.Common.XML.IDeserializationData data, object item)
                {
                    // Values are restored through the setters, so SetValue sees each change. Each
                    // (double) unboxing throws on a missing value or a non-double value, and a
                    // non-Shape item makes `as` return null and the assignment throw.
                    base.FillProperties(data, item);
                    (item as Shape).B = (double)data.GetPropertyValue("B");
                    (item as Shape).H = (double)data.GetPropertyValue("H");
                    (item as Shape).I = (double)data.GetPropertyValue("I");
                    (item as Shape).K = (double)data.GetPropertyValue("K");
                    (item as Shape).M = (double)data.GetPropertyValue("M");
                    (item as Shape).N = (double)data.GetPropertyValue("N");
                    (item as Shape).P = (double)data.GetPropertyValue("P");
                }
            }
        }
    }
}
