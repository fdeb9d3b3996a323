/*
 * Describes an electric heater product whose plan-view shape holds four dimensions, B, S, H and V,
 * in metres. Height and Width are read straight from V and S, and Depth is fixed at 0.370.
 * CreateShapeDescription builds a default Shape with an image reference but does not assign it, so
 * the caller must set ShapeDescription before Height, Width or UpdatePortRegions can use it.
 * UpdatePortRegions then sizes both air port regions as B by H rectangles. The nested Shape writes
 * its four fields as XML elements, and its Activator reads them back by the same names.
 */
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G7.G1.IBE
{
    /// <summary>
    /// Datový objekt (data výrobku).
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Electric.Data
    {
        /// <summary>
        /// Data geometrického tvaru výrobku v půdorysu.
        /// </summary>
        public new Shape ShapeDescription
        {
            // The `as` cast yields null when the base holds no shape or a shape of another type.
            // Height and Width dereference this without a check, so they need a Shape to be set;
            // UpdatePortRegions does check.
            get { return base.ShapeDescription as Shape; }
            // The property type means only a Shape or null can be assigned through this setter.
            set { base.ShapeDescription = value; }
        }

        /// <summary>
        /// Hloubka výrobku.
        /// </summary>
        public override double Depth { get { return 0.370; } }

        /// <summary>
        /// Výška výrobku.
        /// </summary>
        public override double Height { get { return ShapeDescription.V; } }

        /// <summary>
        /// Šířka výrobku.
        /// </summary>
        public override double Width { get { return ShapeDescription.S; } }

        /// <summary>
        /// Vytvoří data geometrického tvaru výrobku v půdorysu.
        /// </summary>
        public LorsaRa.Products.ShapeDescription CreateShapeDescription()
        {
            // Each call creates a new image appearance and a new Shape, so shapes returned by
            // separate calls share no instances.
            ImageAppearance geometricalImages = new ImageAppearance(new LorsaRa.Common.StaticBaseAndDefaultUriContainer<LorsaRa.Products.ShapeDescription>(new Uri("7/1/IBE/Images/Shape.png", UriKind.Relative)));
            // Sizes are written in millimetres and divided by 1000d to store metres. For example,
            // S = 540 / 1000d = 0.54, which Width then returns. The d suffix forces floating
            // division; integer 540 / 1000 would give 0.
            return new Shape(geometricalImages)
            {
                B = 400 / 1000d,
                S = 540 / 1000d,
                H = 200 / 1000d,
                V = 240 / 1000d,
            };
        }

        /// <summary>
        /// Aktualizuje regiony portů.
        /// </summary>
        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            // The shape is read once, because each read of the property repeats the cast.
            Shape shape = ShapeDescription;
            // When the shape or any air port data is missing, the method returns and leaves any
            // existing regions as they were.
            if (shape == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
                return;

            // Each port gets its own Rectangle instance of the same size. With the defaults, that
            // is 0.40 by 0.20.
            Air.InputPortData.Region = new Rectangle(shape.B, shape.H);
            Air.OutputPortData.Region = new Rectangle(shape.B, shape.H);
        }

        /// <summary>
        /// Vytvořitel dat.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Data.Activator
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
            private static readonly IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> _availableProperties = new string[] { "B", "S", "H", "V" }.Select(name => CreateProperty<Shape>(name));

            /// <summary>
            /// Inicializuje novou instanci třídy <see cref="Shape"/>.
            /// </summary>
            public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances) { }

            /// <summary>
            /// Dostupné vlastnosti tvaru.
            /// </summary>
            public override IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> AvailableProperties { get { return _availableProperties; } }

            /// <summary>
            /// This backing field is written by the B setter through SetValue and directly by the
            /// Activator's FillProperties.
            /// </summary>
            private double _b;
            /// <summary>
            /// Šířka.
            /// </summary>
            public double B
            {
                get { return _b; }
                // SetValue receives the property name, an exact double comparison telling whether
                // the value changed, the new value and the field by reference. Assigning the
                // current value passes false.
                set { SetValue("B", value != _b, value, ref _b); }
            }

            private double _s;
            /// <summary>
            /// Šířka včetně přípojek.
            /// </summary>
            public double S
            {
                get { return _s; }
                set { SetValue("S", value != _s, value, ref _s); }
            }

            private double _h;
            /// <summary>
            /// Výška.
            /// </summary>
            public double H
            {
                get { return _h; }
                set { SetValue("H", value != _h, value, ref _h); }
            }
                        
            private double _v;
            /// <summary>
            /// Výška od osy.
            /// </summary>
            public double V
            {
                get { return _v; }
                set { SetValue("V", value != _v, value, ref _v); }
            }



            /// <summary>
            /// Uloží data vytvořeného objektu.
            /// </summary>
            public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
            {
                // Base data is written first, then B, S, H and V. These element names must match
                // the strings read in FillProperties and listed in _availableProperties, or values
                // will not round-trip.
                base.Serialize(data);
                data.Add(_b, "B", LorsaRa.Common.XML.SerializationType.ElementOnlyAlways);
                data.Add(_s, "S", LorsaRa.Common.XML.SerializationType.ElementOnlyAlways);
                data.Add(_h, "H", LorsaRa.Common.XML.SerializationType.ElementOnlyAlways);
                data.Add(_v, "V", LorsaRa.Common.XML.SerializationType.ElementOnlyAlways);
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
                    // The four fields that follow are assigned directly, so the setters and
                    // SetValue are bypassed while loading. Each (double) cast unboxes the stored
                    // object, which throws if a value is null or not a boxed double. A non-Shape
                    // item makes `as` return null and the assignment throw.
                    base.FillProperties(data, item);
                    (item as Shape)._b = (double)data.GetPropertyValue("B");
                    (item as Shape)._s = (double)data.GetPropertyValue("S");
                    (item as Shape)._h = (double)data.GetPropertyValue("H");
                    (item as Shape)._v = (double)data.GetPropertyValue("V");
                }
            }
        }
    }
}
