/*
 * Holds the model data of one air-handling unit: its specification, the components on its four air
 * paths, its four ports and a Shapes object with dimension sets for a horizontal and a vertical
 * mounting. The constructor adds two default filters, creates the ports with one valid-flow value
 * and the default shapes, then sizes each port's region from the O value of the construction
 * picked by the mounting. Width, Height, Depth and UpdatePortRegions pick the vertical
 * construction for any construction other than Horizontal, and the horizontal one otherwise,
 * including when no specification is set. The Heater setter swaps the heater in the inlet output
 * list inside a suppression scope and then raises a change notice. A change to either
 * construction's O is reported by NeedToUpdatePortRegions, so the regions can be rebuilt from the
 * new value.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Properties;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;
using PropertyDefinitions = LorsaRa.Common.PropertyDefinitions;

namespace AlvoNor.Products.G3.Duovent
{
  /// <summary>
  /// Adds the heater and the two filters to the inherited unit data; an instance made by Activator
  /// starts with a null Specification, which the size getters and UpdatePortRegions check for.
  /// </summary>
  public class Data : LorsaRa.Products.HVAC.Units.Recuperator.Data
  {
    /// <summary>
    /// Descriptors registered once in the static constructor; only HeaterProperty is added to
    /// AvailableProperties.
    /// </summary>
    public static readonly IProperty HeaterProperty;
    public static readonly IProperty InletFilterProperty;
    public static readonly IProperty ExhaustFilterProperty;


    /// <summary>
    /// Looks up each descriptor by the name of the matching property on Data, then sets its group
    /// and display name; Heater gets all three read-only flags set to false, while both filters are
    /// marked read-only, in line with InletFilter and ExhaustFilter having only getters.
    /// </summary>
    static Data()
    {
      IProperty property = PropertyDefinitions.Helper.PropertyOf<Data>("Heater");
      HeaterProperty = property;
      Metadata.Group[property.Metadata] = Resources.Group_Settings;
      Metadata.Name[property.Metadata] = Properties.Resources.Heater;
      Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
      Metadata.IsReadOnlyValue[property.Metadata] = false;
      Metadata.IsReadOnly[property.Metadata] = false;

      property = PropertyDefinitions.Helper.PropertyOf<Data>("InletFilter");
      InletFilterProperty = property;
      Metadata.Group[property.Metadata] = Resources.Group_Settings;
      Metadata.Name[property.Metadata] = Properties.Resources.InletFilter;
      Metadata.IsReadOnly[property.Metadata] = true;

      property = PropertyDefinitions.Helper.PropertyOf<Data>("ExhaustFilter");
      ExhaustFilterProperty = property;
      Metadata.Group[property.Metadata] = Resources.Group_Settings;
      Metadata.Name[property.Metadata] = Properties.Resources.ExhaustFilter;
      Metadata.IsReadOnly[property.Metadata] = true;
    }


    public Data(Specification specification)
      : base()
    {
      // Goes through the typed setter below to the base; the null passed by Activator is accepted
      // here.
      Specification = specification;

      // The recuperator part is a separate product with its own new specification, and each of the
      // four flow lists starts empty.
      Recuperator = new Product() { Specification = new Recuperator.Specification() };
      AirExhaustOutputComponents = new NotifyChangeList<Product>();
      AirExhaustInputComponents = new NotifyChangeList<Product>();
      AirInletInputComponents = new NotifyChangeList<Product>();
      AirInletOutputComponents = new NotifyChangeList<Product>();

      // The inlet filter is class F7 and the exhaust filter G4; they are added to the inlet input
      // and exhaust input lists below.
      var inletFilterProduct = new Product()
      {
        Specification = new Filter.Specification()
          { FiltrationClass = FiltrationClasses.F7 }
      };
      var exhaustFilterProduct = new Product()
      {
        Specification = new Filter.Specification()
          { FiltrationClass = FiltrationClasses.G4 }
      };

      AirInletInputComponents.Add(inletFilterProduct);
      AirExhaustInputComponents.Add(exhaustFilterProduct);


      // The ports and the default shapes are made here, as the flows and regions below need them.
      AirExhaustInputPortData = new LorsaRa.Products.Specifications.Flows.PortData();
      AirExhaustOutputPortData = new LorsaRa.Products.Specifications.Flows.PortData();
      AirInletInputPortData = new LorsaRa.Products.Specifications.Flows.PortData();
      AirInletOutputPortData = new LorsaRa.Products.Specifications.Flows.PortData();
      base.ShapeDescription = CreateDefaultShapeDescription();

      // Built once from the arguments 1.25 and 313.15 for the exhaust input port, then assigned to
      // the other three ports as well.
      AirExhaustInputPortData.ValidFlow = Helper.CreateDefaultAirFlowInterval(1.25, 313.15);
      AirExhaustOutputPortData.ValidFlow = AirExhaustInputPortData.ValidFlow;
      AirInletInputPortData.ValidFlow = AirExhaustInputPortData.ValidFlow;
      AirInletOutputPortData.ValidFlow = AirExhaustInputPortData.ValidFlow;

      // The port regions are set from the O value of the active mounting.
      UpdatePortRegions();
    }

    /// <summary>
    /// Yields the inherited properties first, in their order, then HeaterProperty last; the filter
    /// descriptors are not added here.
    /// </summary>
    public override IEnumerable<IProperty> AvailableProperties
    {
      get
      {
        var availableProps = base.AvailableProperties;
        foreach(var prop in availableProps)
        {
          yield return prop;
        }

        yield return HeaterProperty;
      }
    }

    /// <summary>
    /// Hides the base property with the model's own Specification type; the getter uses as, so it
    /// returns null both when nothing is set and when the base holds a specification of another
    /// type.
    /// </summary>
    public new Specification Specification
    {
      get
      {
        return base.Specification as Specification;
      }

      set
      {
        base.Specification = value;
      }
    }

    /// <summary>
    /// Typed, read-only view of the base shape; it is null if the base holds a ShapeDescription
    /// that is not a Shapes.
    /// </summary>
    public new Shapes ShapeDescription
    {
      get
      {
        return base.ShapeDescription as Shapes;
      }
    }

    /// <summary>
    /// Width is C of the chosen construction: with the defaults, 1.2 horizontal and 0.86 vertical.
    /// </summary>
    public override double Width
    {
      get 
      {
        if (Specification != null)
        {
          if (Specification.Construction != AlvoNor.Products.Construction.Horizontal)
          {
            return ShapeDescription.VerticalShapeDescription.C;
          }
          else
          {
            return ShapeDescription.HorizontalShapeDesription.C;
          }
        }
        // With no specification, as after Activator, the horizontal construction is used.
        return ShapeDescription.HorizontalShapeDesription.C;
      }
    }

    /// <summary>
    /// Height adds F to A: with the defaults 0.86 + 0.1 = 0.96 horizontal and 1.2 + 0.1 = 1.3
    /// vertical, equal to A of the horizontal and vertical manipulation shapes.
    /// </summary>
    public override double Height
    {
      get
      {
        if (Specification != null)
        {
          if (Specification.Construction != AlvoNor.Products.Construction.Horizontal)
          {
            return ShapeDescription.VerticalShapeDescription.A + ShapeDescription.VerticalShapeDescription.F;
          }
          else
          {
            return ShapeDescription.HorizontalShapeDesription.A + ShapeDescription.HorizontalShapeDesription.F;
          }
        }
        return ShapeDescription.HorizontalShapeDesription.A + ShapeDescription.HorizontalShapeDesription.F;
      }
    }

    /// <summary>
    /// Depth is B, which is 1.8 in both default constructions, so with the defaults only Width and
    /// Height change with the mounting.
    /// </summary>
    public override double Depth
    {
      get
      {
        if (Specification != null)
        {
          if (Specification.Construction != AlvoNor.Products.Construction.Horizontal)
          {
            return ShapeDescription.VerticalShapeDescription.B;
          }
          else
          {
            return ShapeDescription.HorizontalShapeDesription.B;
          }
        }
        return ShapeDescription.HorizontalShapeDesription.B;
      }
    }

    /// <summary>
    /// Reads the component lists rather than a field, so it shows whatever those lists hold at the
    /// time.
    /// </summary>
    public Product Heater
    {
      get
      {
        // An electric heater is looked for first and a water heater only when none is found, so if
        // both are present the electric one is returned.
        Product heater = FindComponents<Heater.Electric.Specification>(true).FirstOrDefault();
        if (heater == null)
          heater = FindComponents<Heater.Water.Specification>(true).FirstOrDefault();

        return heater;
      }
      set
      {
        // Read before any list is changed, so SetHeater knows which product to take out.
        Product currentHeater = Heater;

        // Assigning the current heater, or null when none is found, returns before any change and
        // raises no notice.
        if (value == currentHeater)
          return;

        // The list edits run inside the scope returned by SuppressSpecificationSet, and the using
        // block disposes it even if SetHeater throws; the notice is raised only after that scope
        // has closed.
        using (Specification.SuppressSpecificationSet(true))
        {
          SetHeater(value, currentHeater);
        }

        // Raised with null old and new values, so listeners have to read Heater again to see the
        // new heater.
        OnPropertyChanged("Heater", null, null);
      }
    }

    /// <summary>
    /// Inlet and exhaust filters differ only in the flag passed to FindComponents, true here and
    /// false for ExhaustFilter; each returns the first match or null.
    /// </summary>
    public Product InletFilter
    {
      get
      {
        return FindComponents<Filter.Specification>(true).FirstOrDefault();
      }
    }

    public Product ExhaustFilter
    {
      get
      {
        return FindComponents<Filter.Specification>(false).FirstOrDefault();
      }
    }


    /// <summary>
    /// Static, so the constructor can build the shapes before the port regions need them; every
    /// call returns new shape objects.
    /// </summary>
    public static ShapeDescription CreateDefaultShapeDescription()
    {
      return Shapes.CreateShapeDescription();
    }

    /// <summary>
    /// Exact string comparison against the property paths, so these strings must match the property
    /// names on Shapes as spelled, including HorizontalShapeDesription; a change to any other
    /// value, such as A or C, answers false even though it changes Width or Height.
    /// </summary>
    protected override bool NeedToUpdatePortRegions(string propertyName)
    {
      return propertyName == "HorizontalShapeDesription.O" || 
          propertyName == "VerticalShapeDescription.O";
    }


    /// <summary>
    /// Every port gets a region sized by the O of the construction for the active mounting type,
    /// chosen by the same rule as Width. Both default constructions use O = 0.45. If any port data
    /// or that construction is null, nothing is changed.
    /// </summary>
    public override void UpdatePortRegions()
    {
      var construction = (Specification != null && Specification.Construction != AlvoNor.Products.Construction.Horizontal)
        ? ShapeDescription.VerticalShapeDescription
        : ShapeDescription.HorizontalShapeDesription;
      // Returning before any assignment means the four regions are set together or not at all.
      if (construction == null || AirExhaustInputPortData == null || AirExhaustOutputPortData == null ||
                  AirInletInputPortData == null || AirInletOutputPortData == null)
      {
        return;
      }

      // Each port gets its own new Ellipse built from the same O, so the four regions are separate
      // objects.
      AirExhaustInputPortData.Region = new Ellipse(construction.O);
      AirExhaustOutputPortData.Region = new Ellipse(construction.O);
      AirInletInputPortData.Region = new Ellipse(construction.O);
      AirInletOutputPortData.Region = new Ellipse(construction.O);
    }

    /// <summary>
    /// Keeps the given heater at the front of AirInletOutputComponents. Example: with [X, old] and
    /// new heater H, old is removed to give [X] and H is inserted at 0 to give [H, X]; with an
    /// empty list H is added; with a null heater the old one is only removed.
    /// </summary>
    private void SetHeater(Product heater, Product currentHeater)
    {
      IList<Product> ac = AirInletOutputComponents;

      // A null list is replaced by a new empty one; in that case the old heater is not looked for.
      if (ac == null)
      {
        AirInletOutputComponents = new NotifyChangeList<Product>();
        ac = AirInletOutputComponents;
      }
      else if (currentHeater != null && ac.Contains(currentHeater))
      {
        //Move old heater out
        ac.Remove(currentHeater);
      }

      if(heater != null)
      {
        // Both branches end with the heater at index 0; with items present it goes in front of
        // them.
        if(ac.Count > 0)
        {
          ac.Insert(0, heater);
          return;
        }
        ac.Add(heater);
      }      
    }

    /// <summary>
    /// Creates the data without a specification; the stored values are filled in after.
    /// </summary>
    public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
    {
      /// <summary>
      /// No specification is passed, so until one is set the size properties and the port regions
      /// use the horizontal construction.
      /// </summary>
      public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data(null);
    }


    /// <summary>
    /// Holds the two mounting constructions and the two manipulation shapes as child shape
    /// descriptions; its own base is given no appearances.
    /// </summary>
    public class Shapes : ShapeDescription
    {
      public static readonly IProperty HorizontalShapeDesriptionProperty;
      public static readonly IProperty VerticalShapeDescriptionProperty;
      public static readonly IProperty HorizontalManipulationShapeDescriptionProperty;
      public static readonly IProperty VerticalManipulationShapeDescriptionProperty;
      

      private Construction _horizontalShapeDesription;
      private Construction _verticalShapeDescription;
      private HorizontalManipulation _horizontalManipulationShape;
      private VerticalManipulation _verticalManipulationShape;


      /// <summary>
      /// Registers the four child properties by name; only the two constructions get display names,
      /// and all four get the same three flag values.
      /// </summary>
      static Shapes()
      {
        IProperty property = PropertyDefinitions.Helper.PropertyOf<Shapes>("HorizontalShapeDesription");
        HorizontalShapeDesriptionProperty = property;
        Metadata.Name[property.Metadata] = "Horizontal shape";
        Metadata.IsReadOnlyValueAccess[property.Metadata] = true;
        Metadata.IsReadOnlyValue[property.Metadata] = false;
        Metadata.IsReadOnly[property.Metadata] = false;

        property = PropertyDefinitions.Helper.PropertyOf<Shapes>("VerticalShapeDescription");
        VerticalShapeDescriptionProperty = property;
        Metadata.Name[property.Metadata] = "Vertical shape";
        Metadata.IsReadOnlyValueAccess[property.Metadata] = true;
        Metadata.IsReadOnlyValue[property.Metadata] = false;
        Metadata.IsReadOnly[property.Metadata] = false;

        property = PropertyDefinitions.Helper.PropertyOf<Shapes>("VerticalManipulationShape");
        VerticalManipulationShapeDescriptionProperty = property;
        Metadata.IsReadOnlyValueAccess[property.Metadata] = true;
        Metadata.IsReadOnlyValue[property.Metadata] = false;
        Metadata.IsReadOnly[property.Metadata] = false;

        property = PropertyDefinitions.Helper.PropertyOf<Shapes>("HorizontalManipulationShape");
        HorizontalManipulationShapeDescriptionProperty = property;
        Metadata.IsReadOnlyValueAccess[property.Metadata] = true;
        Metadata.IsReadOnlyValue[property.Metadata] = false;
        Metadata.IsReadOnly[property.Metadata] = false;
      }


      /// <summary>
      /// All four children must be non-null; they are checked before any is stored, then assigned
      /// through the setters, so each goes through SetValue.
      /// </summary>
      public Shapes(Construction horizontalShape, Construction verticalShape, HorizontalManipulation horizontalManipulationShape, VerticalManipulation verticalManipulationShape)
        : base(null)
      {
        ValidationHelper.ValidateNonNullArgument(horizontalShape, "horizontalShape");
        ValidationHelper.ValidateNonNullArgument(verticalShape, "verticalShape");
        ValidationHelper.ValidateNonNullArgument(horizontalManipulationShape, "horizontalManipulationShape");
        ValidationHelper.ValidateNonNullArgument(verticalManipulationShape, "verticalManipulationShape");

        HorizontalShapeDesription = horizontalShape;
        VerticalShapeDescription = verticalShape;
        HorizontalManipulationShape = horizontalManipulationShape;
        VerticalManipulationShape = verticalManipulationShape;
      }

      /// <summary>
      /// Builds the default shapes. The vertical construction swaps A and C of the horizontal one
      /// (0.86 and 1.2). The other values are shared, including B = 1.8 and O = 0.45, but E, the
      /// height of the port centres over the feet: the ports sit mid-height on the casing (the
      /// vertical one's pair, F apart, around it). Image paths are relative URIs resolved against
      /// the container's base.
      /// </summary>
      public new static ShapeDescription CreateShapeDescription()
      {
        var horizontalShapeAppearances = new List<ImageAppearance>();
        var horAppearance = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("3/Duovent/Images/HorizontalShape.png", UriKind.Relative)));
        horizontalShapeAppearances.Add(horAppearance);
        var horizontalShape = new Construction(horizontalShapeAppearances)
        {
          A = 0.86,
          B = 1.8,
          C = 1.2,
          E = 0.53,
          F = 0.1, 
          G = 0.289,
          H = 0.2095,
          M = 0.8, 
          N = 1.0, 
          P = 0.59, 
          O = 0.45
        };

        var verticalShapeAppearances = new List<ImageAppearance>();
        var verAppearance = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("3/Duovent/Images/VerticalShape.png", UriKind.Relative)));
        verticalShapeAppearances.Add(verAppearance);
        var verticalShape = new Construction(verticalShapeAppearances)
        {
          A = 1.2,
          B = 1.8,
          C = 0.86,
          E = 0.65,
          F = 0.1,
          G = 0.289,
          H = 0.2095,
          M = 0.8,
          N = 1.0,
          P = 0.59,
          O = 0.45
        };

        var verticalManipulationShapeAppearances = new List<ImageAppearance>();
        var verManipulationAppearance = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("3/Duovent/Images/VerticalManipulationShape.png", UriKind.Relative)));
        verticalManipulationShapeAppearances.Add(verManipulationAppearance);
        // A of 1.3 equals the vertical Height of 1.2 + 0.1, and C of 0.9 is larger than the
        // vertical Width of 0.86.
        var verticalManipulationShape = new VerticalManipulation(verticalManipulationShapeAppearances)
        {
          A = 1.3,
          B = 1.8,
          C = 0.9
        };

        var horizontalManipulationShapeAppearances = new List<ImageAppearance>();
        var horManipulationAppearance = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("3/Duovent/Images/HorizontalManipulationShape.png", UriKind.Relative)));
        horizontalManipulationShapeAppearances.Add(horManipulationAppearance);
        // A of 0.96 equals the horizontal Height of 0.86 + 0.1, and B of 1.8 equals the Depth of
        // both constructions.
        var horizontalManipulationShape = new HorizontalManipulation(horizontalManipulationShapeAppearances)
        {
          A = 0.96,
          B = 1.8,
          C = 0.9,
          D = 0.9,
          E = 1.0,
          F = 1.2
        };

        // All four children are built above, so the null checks in the constructor pass.
        return new Shapes(horizontalShape, verticalShape, horizontalManipulationShape, verticalManipulationShape);
      }

      /// <summary>
      /// The four shapes are not written, so a loaded one has the default shapes.
      /// </summary>
      public class Activator : LorsaRa.Products.ShapeDescription.Activator
      {
        public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => CreateShapeDescription();
      }




      /// <summary>
      /// Lists the four child descriptors, vertical construction first; each is the object
      /// registered in the static constructor.
      /// </summary>
      public override IEnumerable<IProperty> AvailableProperties
      {
        get
        {
          yield return VerticalShapeDescriptionProperty;
          yield return HorizontalShapeDesriptionProperty;
          yield return HorizontalManipulationShapeDescriptionProperty;
          yield return VerticalManipulationShapeDescriptionProperty;
        }
      }

      /// <summary>
      /// The name passed to SetValue must equal the property name; it is also the first part of the
      /// path that NeedToUpdatePortRegions compares.
      /// </summary>
      public Construction HorizontalShapeDesription
      {
        get { return _horizontalShapeDesription; }
        set { SetValue<Construction>("HorizontalShapeDesription", value, ref _horizontalShapeDesription, true); }
      }

      public Construction VerticalShapeDescription
      {
        get { return _verticalShapeDescription; }
        set { SetValue<Construction>("VerticalShapeDescription", value, ref _verticalShapeDescription, true); }
      }

      public HorizontalManipulation HorizontalManipulationShape
      {
        get { return _horizontalManipulationShape; }
        set { SetValue<HorizontalManipulation>("HorizontalManipulationShape", value, ref _horizontalManipulationShape, true); }
      }

      public VerticalManipulation VerticalManipulationShape
      {
        get { return _verticalManipulationShape; }
        set { SetValue<VerticalManipulation>("VerticalManipulationShape", value, ref _verticalManipulationShape, true); }
      }


      /// <summary>
      /// One mounting's set of eleven dimension values, each stored through SetValue with an
      /// explicit change flag.
      /// </summary>
      public class Construction : ShapeDescription
      {
        private double _a;
        private double _b;
        private double _c;
        private double _e;
        private double _f;
        private double _h;
        private double _p;
        private double _g;
        private double _o;
        private double _m;
        private double _n;
        private static readonly IEnumerable<IProperty> _availableProperties;


        static Construction()
        {
          // Only ten names are listed: E is left out, so it is not among the available properties
          // although it has a field and a setter and differs between the defaults. Select is
          // deferred, so CreateProperty runs again for each name every time the sequence is
          // enumerated.
          _availableProperties = new[] { "A", "B", "C", "F", "G", "H", "M", "N", "P", "O" }.Select(name => CreateProperty<Construction>(name));
        }

        public Construction(IEnumerable<ImageAppearance> shapesAppearances) : base(shapesAppearances)
        {
        }

        public override IEnumerable<IProperty> AvailableProperties
        {
          get
          {
            return _availableProperties;
          }
        }


        public double A
        {
          get { return _a; }
          set
          {
            // The change flag uses exact != comparison, so any difference counts, and NaN is
            // always reported as changed because NaN != NaN.
            SetValue<double>("A", value != _a, value, ref _a, true);
          }
        }

        public double B
        {
          get { return _b; }
          set
          {
            SetValue<double>("B", value != _b, value, ref _b, true);
          }
        }

        public double C
        {
          get { return _c; }
          set
          {
            SetValue<double>("C", value != _c, value, ref _c, true);
          }
        }

        public double E
        {
          get { return _e; }
          set
          {
            SetValue<double>("E", value != _e, value, ref _e, true);
          }
        }

        public double F
        {
          get { return _f; }
          set
          {
            SetValue<double>("F", value != _f, value, ref _f, true);
          }
        }

        public double G
        {
          get { return _g; }
          set
          {
            SetValue<double>("G", value != _g, value, ref _g, true);
          }
        }

        public double H
        {
          get { return _h; }
          set
          {
            SetValue<double>("H", value != _h, value, ref _h, true);
          }
        }

        public double M
        {
          get { return _m; }
          set
          {
            SetValue<double>("M", value != _m, value, ref _m, true);
          }
        }

        public double N
        {
          get { return _n; }
          set
          {
            SetValue<double>("N", value != _n, value, ref _n, true);
          }
        }

        public double P
        {
          get { return _p; }
          set
          {
            SetValue<double>("P", value != _p, value, ref _p, true);
          }
        }

        /// <summary>
        /// O is the value whose path NeedToUpdatePortRegions answers true for, and
        /// UpdatePortRegions builds each port's Ellipse from it.
        /// </summary>
        public double O
        {
          get { return _o; }
          set
          {
            SetValue<double>("O", value != _o, value, ref _o, true);
          }
        }
      }


      /// <summary>
      /// Six-value shape for the horizontal manipulation outline; unlike Construction, every one of
      /// its values is listed as available.
      /// </summary>
      public class HorizontalManipulation : ShapeDescription
      {
        private double _a;
        private double _b;
        private double _c;
        private double _d;
        private double _e;
        private double _f;
        private static readonly IEnumerable<IProperty> _availableProperties;


        static HorizontalManipulation()
        {
          // Deferred like the list in Construction: the properties are created again on each
          // enumeration.
          _availableProperties = new[] { "A", "B", "C", "D", "E", "F" }.Select(name => CreateProperty<HorizontalManipulation>(name));
        }

        public HorizontalManipulation(IEnumerable<ImageAppearance> shapesAppearances) : base(shapesAppearances)
        {
        }

        public override IEnumerable<IProperty> AvailableProperties
        {
          get
          {
            return _availableProperties;
          }
        }


        public double A
        {
          get { return _a; }
          set
          {
            SetValue<double>("A", value != _a, value, ref _a, true);
          }
        }

        public double B
        {
          get { return _b; }
          set
          {
            SetValue<double>("B", value != _b, value, ref _b, true);
          }
        }

        public double C
        {
          get { return _c; }
          set
          {
            SetValue<double>("C", value != _c, value, ref _c, true);
          }
        }

        public double D
        {
          get { return _d; }
          set
          {
            SetValue<double>("D", value != _d, value, ref _d, true);
          }
        }

        public double E
        {
          get { return _e; }
          set
          {
            SetValue<double>("E", value != _e, value, ref _e, true);
          }
        }

        public double F
        {
          get { return _f; }
          set
          {
            SetValue<double>("F", value != _f, value, ref _f, true);
          }
        }
      }

      /// <summary>
      /// Three-value shape for the vertical manipulation outline, with A, B and C all available.
      /// </summary>
      public class VerticalManipulation : ShapeDescription
      {
        private double _a;
        private double _b;
        private double _c;
        private static readonly IEnumerable<IProperty> _availableProperties;


        static VerticalManipulation()
        {
          _availableProperties = new[] { "A", "B", "C" }.Select(name => CreateProperty<VerticalManipulation>(name));
        }

        public VerticalManipulation(IEnumerable<ImageAppearance> shapesAppearances) : base(shapesAppearances)
        {
        }

        public override IEnumerable<IProperty> AvailableProperties
        {
          get
          {
            return _availableProperties;
          }
        }


        public double A
        {
          get { return _a; }
          set
          {
            // Uses the same exact-comparison change flag as Construction.
            SetValue<double>("A", value != _a, value, ref _a, true);
          }
        }

        public double B
        {
          get { return _b; }
          set
          {
            SetValue<double>("B", value != _b, value, ref _b, true);
          }
        }

        public double C
        {
          get { return _c; }
          set
          {
            SetValue<double>("C", value != _c, value, ref _c, true);
          }
        }
      }
    }
  }
}
