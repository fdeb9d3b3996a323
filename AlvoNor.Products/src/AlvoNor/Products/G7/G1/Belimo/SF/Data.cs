using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;

namespace AlvoNor.Products.G7.G1.Belimo.SF;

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
    public override double Height => (ShapeDescription.B) + (2 * ShapeDescription.E);

    /// <inheritdoc />
    public override double Width => (ShapeDescription.A) + (2 * ShapeDescription.E);

    /// <inheritdoc/>
    public ShapeDescription CreateShapeDescription()
    {
        var appearances = new List<ImageAppearance>();

        //Create shape description
        ImageAppearance shapeImage = new(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("7/IBW/Data/Images/Shape.png", UriKind.Relative)));
        appearances.Add(shapeImage);

        // These default dimensions give a starting shape before the user edits it.
        return new Shape(appearances)
        {            
            A = .72,
            B = .62,
            C = 1,
            D = .01,
            E = .02,
            H = .01
        };
    }

    /// <inheritdoc/>
    protected override bool NeedToUpdatePortRegions(string propertyName)
    {
        // Only changes to A or B trigger a port region update, even though the region built below
        // does not read either one.
        return propertyName == nameof(Shape.A) || propertyName == nameof(Shape.B);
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
    /// Represents a shape that can be used in a drawing or diagram.
    /// </summary>
    public class Shape : ShapeDescription
    {
        /// <inheritdoc/>
        public Shape(IEnumerable<ImageAppearance> shapesAppearances) : base(shapesAppearances)
        {
        }

        #region Fields
        private double _a;
        private double _b;
        private double _c;
        private double _d;
        private double _e;
        private double _h;


        /// <summary>
        /// The available properties.
        /// </summary>
        private static readonly IEnumerable<IProperty> _availableProperties = new[] { "A", "B", "C", "D", "E", "H" }.Select(name => CreateProperty<Shape>(name));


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
        /// Gets or sets the value of property H.
        /// </summary>
        public double H
        {
            get => _h;
            set => SetValue("H", value != _h, value, ref _h);
        }


        #endregion

        /// <inheritdoc/>
        public override void Serialize(ISerializationData data)
        {
            // Values are written under the property names, and a reader must fetch them under the
            // same names.
            base.Serialize(data);
            data.AddValueType<double>(_a, nameof(A));
            data.AddValueType<double>(_b, nameof(B));
            data.AddValueType<double>(_c, nameof(C));
            data.AddValueType<double>(_d, nameof(D));
            data.AddValueType<double>(_e, nameof(E));
            data.AddValueType<double>(_h, nameof(H));
        }
    }
}
