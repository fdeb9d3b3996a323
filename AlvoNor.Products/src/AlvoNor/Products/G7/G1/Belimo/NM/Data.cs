using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;

namespace AlvoNor.Products.G7.G1.Belimo.NM;

/// <summary>
/// Represents a data class for the Belimo actuator.
/// </summary>
public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Data"/> class.
    /// </summary>
    public Data()
    {
        // When the shaft port data is not yet present, the port region call simply returns.
        UpdatePortRegions();
    }

    /// <inheritdoc />
    public new Shape ShapeDescription => base.ShapeDescription as Shape;

    /// <inheritdoc />
    public override double Depth => ShapeDescription.C;

    /// <inheritdoc />
    public override double Height => ShapeDescription.B;

    /// <inheritdoc />

    public override double Width => (ShapeDescription.D) + (ShapeDescription.F) + (ShapeDescription.G);

    /// <inheritdoc/>
    public ShapeDescription CreateShapeDescription()
    {
        // A single image is passed in, which the params constructor of Shape accepts.
        ImageAppearance shapeImage = new(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("7/1/Belimo/NM/Images/Shape.png", UriKind.Relative)));

        // These default dimensions give a starting shape before the user edits it.
        return new Shape(shapeImage)
        {
            //Main Shape
            A = .06,
            B = .062,
            C = .08,
            D = .025,
            E = .124,
            F = .099,
            G = .041
        };
    }

    /// <inheritdoc/>
    protected override bool NeedToUpdatePortRegions(string propertyName)
    {
        // The port region does not depend on any dimension, so no property change needs to update
        // it.
        return false;
    }

    /// <summary>
    /// Updates the port regions of an object.
    /// </summary>
    // Method for update all Port regions references to Shapepart
    public override void UpdatePortRegions()
    {
        if (ShaftPortData == null) return;

        // The shaft region is a fixed .02 ellipse, independent of the shape dimensions.
        ShaftPortData.Region = new Ellipse(.02D);
    }

    /// <summary>
    /// This class is responsible for activating and creating new instances of the Data class.
    /// </summary>
    public new class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
    {
        /// <inheritdoc />
        public override object CreateObject(IDeserializationData data)
        {
            // Only an empty Data is created here; its stored values are filled in by the
            // deserializer after this call.
            return new Data();
        }
    }

    /// <summary>
    /// Represents a shape that can be used in a drawing or diagram.
    /// </summary>
    public class Shape : ShapeDescription
    {
        /// <inheritdoc/>
        public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances)
        {
        }

        #region Fields
        private double _a;
        private double _b;
        private double _c;
        private double _d;
        private double _e;
        private double _f;
        private double _g;


        /// <summary>
        /// The available properties.
        /// </summary>
        private static readonly IEnumerable<IProperty> _availableProperties = new[] {"A", "B", "C", "D", "E", "F", "G" }.Select(name => CreateProperty<Shape>(name));


        #endregion

        #region Properties

        /// <inheritdoc/>
        public override IEnumerable<IProperty> AvailableProperties => _availableProperties;


        /// <summary>
        /// Gets or sets the value of property A.
        /// </summary> 
        public double A
        {
            get => _a;
            // The changed flag compares the value exactly, so setting the same value again raises
            // no change.
            set => SetValue("A", value != _a, value, ref _a);
        }

        /// <summary>
        /// Gets or sets the value of property B.
        /// </summary>
        public double B
        {
            get => _b;
            set => SetValue("B", value != _b, value, ref _b);
        }

        /// <summary>
        /// Gets or sets the value of property C.
        /// </summary>
        public double C
        {
            get => _c;
            set => SetValue("C", value != _c, value, ref _c);
        }

        /// <summary>
        /// Gets or sets the value of property D.
        /// </summary>
        public double D
        {
            get => _d;
            set => SetValue("D", value != _d, value, ref _d);
        }

        /// <summary>
        /// Gets or sets the value of property E.
        /// </summary>
        public double E
        {
            get => _e;
            set => SetValue("E", value != _e, value, ref _e);
        }

        /// <summary>
        /// Gets or sets the value of property F.
        /// </summary>
        public double F
        {
            get => _f;
            set => SetValue("F", value != _f, value, ref _f);
        }

        /// <summary>
        /// Gets or sets the value of property G.
        /// </summary>
        public double G
        {
            get => _g;
            set => SetValue("G", value != _g, value, ref _g);
        }


        #endregion

        /// <inheritdoc/>
        public override void Serialize(ISerializationData data)
        {
            // Values are written under the property names, and FillProperties reads them back
            // under those same names.
            base.Serialize(data);
            data.AddValueType<double>(_a, nameof(A));
            data.AddValueType<double>(_b, nameof(B));
            data.AddValueType<double>(_c, nameof(C));
            data.AddValueType<double>(_d, nameof(D));
            data.AddValueType<double>(_e, nameof(E));
            data.AddValueType<double>(_f, nameof(F));
            data.AddValueType<double>(_g, nameof(G));
        }

        /// <summary>
        /// This class represents an activator for deserializing a Shape object from a serialized data stream.
        /// </summary>
        public new class Activator : ShapeDescription.Activator
        {
            /// <inheritdoc />
            public override object CreateObject(IDeserializationData data)
            {
                // The params constructor is called with no images; any stored appearances come
                // from the base FillProperties.
                return new Shape();
            }

            /// <inheritdoc />
            public override void FillProperties(IDeserializationData data, object item)
            {
                // The base runs first, then the fields are set directly so no change notifications
                // fire during loading; a missing value makes the unboxing cast throw.
                base.FillProperties(data, item);

                (item as Shape)._a = (double)data.GetPropertyValue(nameof(A));
                (item as Shape)._b = (double)data.GetPropertyValue(nameof(B));
                (item as Shape)._c = (double)data.GetPropertyValue(nameof(C));
                (item as Shape)._d = (double)data.GetPropertyValue(nameof(D));
                (item as Shape)._e = (double)data.GetPropertyValue(nameof(E));
                (item as Shape)._f = (double)data.GetPropertyValue(nameof(F));
                (item as Shape)._g = (double)data.GetPropertyValue(nameof(G));
            }
        }
    }
}
