/*
 * Holds an electric heater's data: a shape with five dimensions, A to E, sets the reported width,
 * height and depth, and a list of selectable input powers is exposed as an extra property. Both
 * the data and its shape write their values by name. Nested Activator classes rebuild them by
 * first creating an empty instance and then filling it from those same names.
 * CreateShapeDescription supplies the default shape with its image. UpdatePortRegions sizes the
 * air inlet and outlet regions from dimension A once the shape and the air ports exist.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.MBE
{
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Electric.Data
    {
        public static readonly IProperty AvailableInputPowersProperty;

        static Data()
        {
            // The descriptor is built once per type, before any instance exists, so all Data
            // objects share it. The metadata flags are set straight after it is created.
            AvailableInputPowersProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>( nameof(AvailableInputPowers), true, false, null );
            LorsaRa.Common.Metadata.IsReadOnly[AvailableInputPowersProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[AvailableInputPowersProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[AvailableInputPowersProperty.Metadata] = true;
        }

        /// <summary>
        /// Hides the base property with a typed view that is null when the stored shape is not a
        /// Shape. The size overrides below read dimensions through it, so they need a Shape to be
        /// present.
        /// </summary>
        public new Shape ShapeDescription => base.ShapeDescription as Shape;

        public override double Depth { get => ShapeDescription.C; }
        /// <summary>
        /// With the default shape, height is 0.100 - 0.025 + 0.105 = 0.180, depth is C = 0.4 and
        /// width is A = 0.100.
        /// </summary>
        public override double Height { get => ShapeDescription.A - 0.025 + ShapeDescription.E; }
        public override double Width { get => ShapeDescription.A; }

        private System.Collections.Generic.IList<double> _availableInputPowers;

        /// <summary>
        /// The list is created empty on first read, so callers never get null and can add to it
        /// directly. There is no setter, so the list object is never replaced.
        /// </summary>
        public System.Collections.Generic.IList<double> AvailableInputPowers
        {
            get
            {
                if (_availableInputPowers == null)
                {
                    _availableInputPowers = new System.Collections.Generic.List<double>();
                }

                return _availableInputPowers;
            }
        }

        public override System.Collections.Generic.IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                // Concat keeps the base properties first and appends the input-power property
                // after them.
                return base.AvailableProperties.Concat(new IProperty[]
                {
                    AvailableInputPowersProperty,
                });
            }
        }

        public override void
            Serialize(
                ISerializationData
                    data) // Uložení hodnot do xml souboru
        {
            base.Serialize(data);
            // Writes the backing field rather than the property, so no list is created here. The
            // name matches the one Activator.FillProperties reads back.
            data.AddArray(_availableInputPowers, nameof(AvailableInputPowers));
        }

        #region Nested Types

        // Nastavení hodnot A až E do shape
        public class Shape : LorsaRa.Products.ShapeDescription
        {
            private static readonly IEnumerable<IProperty> _availableProperties;

            static Shape()
            {
                // Select is deferred, so CreateProperty runs again for all five names each time
                // the sequence is enumerated.
                _availableProperties = new[] {nameof(A), nameof(B), nameof(C), nameof(D), nameof(E)}.Select(name => LorsaRa.Products.ShapeDescription.CreateProperty<Shape>(name));
            }

            /// <summary>
            /// The appearances go to the base; Activator.CreateObject calls this with none.
            /// </summary>
            public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances)
            {
            }


            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            private double _a;

            public double A
            {
                get => _a;
                // Each setter passes whether the value differs from the stored one, and passes the
                // field by reference so SetValue can store it.
                set => SetValue(nameof(A), value != _a, value, ref _a);
            }

            private double _b;

            public double B
            {
                get => _b;
                set => SetValue(nameof(B), value != _b, value, ref _b);
            }

            private double _c;

            public double C
            {
                get => _c;
                set => SetValue(nameof(C), value != _c, value, ref _c);
            }

            private double _d;

            public double D
            {
                get => _d;
                set => SetValue(nameof(D), value != _d, value, ref _d);
            }

            private double _e;

            public double E
            {
                get => _e;
                set => SetValue(nameof(E), value != _e, value, ref _e);
            }

            public override void Serialize(ISerializationData data)
            {
                // The five dimensions are written after the base data, under the same names the
                // Shape activator reads.
                base.Serialize(data);
                data.Add(_a, nameof(A));
                data.Add(_b, nameof(B));
                data.Add(_c, nameof(C));
                data.Add(_d, nameof(D));
                data.Add(_e, nameof(E));
            }


            public new class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                public override object CreateObject(IDeserializationData data)
                {
                    return new Shape();
                }

                public override void FillProperties(IDeserializationData data, object item)
                {
                    // Base properties are filled first. The dimensions are then assigned straight
                    // to the fields, bypassing SetValue and its change check. Each stored value
                    // must unbox to double, since unboxing a missing or differently typed value
                    // throws.
                    base.FillProperties(data, item);

                    (item as Shape)._a = (double) data.GetPropertyValue(nameof(A));
                    (item as Shape)._b = (double) data.GetPropertyValue(nameof(B));
                    (item as Shape)._c = (double) data.GetPropertyValue(nameof(C));
                    (item as Shape)._d = (double) data.GetPropertyValue(nameof(D));
                    (item as Shape)._e = (double) data.GetPropertyValue(nameof(E));
                }
            }
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Data.Activator
        {
            public override object CreateObject(
                IDeserializationData
                    data)
            {
                return new Data();
            }

            public override void FillProperties(
                IDeserializationData
                    data,
                object
                    item) // Nastavení hodnot získaných z xml do pole vytvořeného v Datech
            {
                base.FillProperties(data, item);

                // The as cast gives null for a missing value or one that is not a sequence of
                // doubles. In that case the list is left empty and no error is raised.
                var availableInputPowers =
                    data.GetPropertyValue(nameof(
                        AvailableInputPowers)) as System.Collections.Generic.IEnumerable<double>;
                if (availableInputPowers != null)
                {
                    (item as Data).AvailableInputPowers.Add(availableInputPowers);
                }
            }
        }

        #endregion

        public LorsaRa.Products.ShapeDescription CreateShapeDescription()
        {
            // The image URI is relative, so the container's base decides where it is loaded from.
            var imageAppearance =
                new ImageAppearance( new StaticBaseAndDefaultUriContainer<LorsaRa.Products.ShapeDescription>( new System.Uri( @"7/1/MBE/Images/Shape.png", System.UriKind.Relative ) ) ); //Cesta k obrázku body ohřívače
            // These defaults give the sizes worked out above: width 0.100, height 0.180 and depth
            // 0.4.
            return new Shape( imageAppearance )
                {   //Nastavení hlavních rozměrů z pohledu XY souřadnic
                    A = 0.100,
                    B = 0.285,
                    C = 0.4,
                    D = 0.05,
                    E = 0.105
                };
        }

        //Nastavení hlavních rozměrů z pohledu XY souřadnic -> určení void kde je vstup a výstup vzduchu
        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var shape = ShapeDescription;
            // Returns without change until the shape and both air port data exist, so a later call
            // can still set the regions.
            if (shape == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
            {
                return;
            }

            // Both regions are the same void ellipse built from A, so inlet and outlet always
            // match. With the default shape that value is 0.100.
            Air.InputPortData.Region = new Ellipse( shape.A, GeometryWithBorderModes.Void );
            Air.OutputPortData.Region = new Ellipse( shape.A, GeometryWithBorderModes.Void );
        }
    }
}
