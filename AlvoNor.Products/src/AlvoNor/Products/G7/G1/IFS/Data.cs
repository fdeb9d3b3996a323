/*
 * Holds the dimensions of a flange-type connector and turns them into port geometry. The nested
 * Shape stores five dimensions, A to E, and lists them as its properties. It writes and reads them
 * under those same names when the object is serialized. Data exposes that shape under its own type
 * and maps C, D and E to width, height and depth. It also derives one rectangle from A to D that
 * becomes the region of both air ports. Each nested Activator creates a blank instance for
 * deserialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Flange;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.IFS;

/// <summary>
/// Представляет параметры конкретного соединителя.
/// </summary>
public class Data : LorsaRa.Products.HVAC.Components.Flange.Data
{
    /// <inheritdoc />
    public Data()
    {
    }

    /// <summary>
    /// Описание формы.
    /// </summary>
    public new Shape ShapeDescription
    {
        // The as cast yields null when the base holds a shape of another type, so callers such as
        // UpdatePortRegions have to allow for null.
        get => base.ShapeDescription as Shape;
        set => base.ShapeDescription = value;
    }

    /// <inheritdoc />
    public override double Depth => ShapeDescription.E;
    
    /// <inheritdoc />
    public override double Height => ShapeDescription.D;
    
    /// <inheritdoc />
    public override double Width => ShapeDescription.C;

    /// <inheritdoc />
    public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
    {
        // Reads the shape once and stops without changes when it, Air or either port data is
        // missing, which leaves the existing regions as they were.
        var shape = ShapeDescription;
        if (shape == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
            return;

        // The width is A reduced by the overhang C minus A, that is 2A minus C. With A = 0.5 and C
        // = 0.55 this gives 0.45. The height follows the same rule from B and D.
        var w = shape.A - (shape.C - shape.A);
        var h = shape.B - (shape.D - shape.B);

        // One rectangle instance is assigned to both ports, so after this call the input and the
        // output report the same region.
        var rectangle = new Rectangle(w, h);
            
        Air.InputPortData.Region = rectangle;
        Air.OutputPortData.Region = rectangle;
    }
    
    /// <see cref="LorsaRa.Products.HVAC.Components.Flange.Data.Activator"/>
    /// <inheritdoc />
    public new class Activator : LorsaRa.Products.HVAC.Components.Flange.Data.Activator
    {
        /// <inheritdoc />
        public override object CreateObject(IDeserializationData data)
        {
            return new Data();
        }
    }

    /// <summary>
    /// Описание воздушного клапана.
    /// </summary>
    public class Shape : ShapeDescription
    {
        /// <inheritdoc />
        public Shape(params ImageAppearance[] shapesAppearances): base(shapesAppearances)
        {
        }

        /// <summary>
        /// Built once for the type from the five names A to E, in the same order as the fields and
        /// the serialized keys.
        /// </summary>
        private static readonly IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> _availableProperties =
            new []{"A", "B", "C", "D", "E"}.Select(name => CreateProperty<Shape>(name));
        
        /// <inheritdoc/>
        public override IEnumerable<IProperty> AvailableProperties => _availableProperties;
        
        private double _a;
        private double _b;
        private double _c;
        private double _d;
        private double _e;
        
        /// <summary>
        /// Высота отверстия для прохождения воздуха.
        /// </summary>
        public double A
        {
            get => _a;
            // SetValue receives the property name, whether the value actually changed, the new
            // value and the field to write. The other four setters follow the same pattern.
            set => SetValue("A", value != _a, value, ref _a);
        }

        /// <summary>
        /// Высота слоя канального воздуховода.
        /// </summary>
        public double B
        {
            get => _b;
            set => SetValue("B", value != _b, value, ref _b);
        }

        /// <summary>
        /// Высота выходного фланца.
        /// </summary>
        public double C
        {
            get => _c;
            set => SetValue("C", value != _c, value, ref _c);
        }
        
        /// <summary>
        /// Ширина выходного фланца.
        /// </summary>
        public double D
        {
            get => _d;
            set => SetValue("D", value != _d, value, ref _d);
        }
        
        /// <summary>
        /// Глубина выходного фланца.
        /// </summary>
        public double E
        {
            get => _e;
            set => SetValue("E", value != _e, value, ref _e);
        }

        /// <inheritdoc />
        public override void Serialize(ISerializationData data)
        {
            // The base part is written first, then the five dimensions under keys that
            // FillProperties reads back. Renaming a key here without renaming it there breaks
            // loading.
            base.Serialize(data);
            data.Add(_a, "A");
            data.Add(_b, "B");
            data.Add(_c, "C");
            data.Add(_d, "D");
            data.Add(_e, "E");
        }
        
        /// <see cref="ShapeDescription.Activator"/>
        /// <inheritdoc/>
        public new class Activator : ShapeDescription.Activator
        {
            /// <inheritdoc />
            public override object CreateObject(IDeserializationData data)
            {
                // Creates a Shape with no appearances. Its dimensions are assigned afterwards in
                // FillProperties.
                return new Shape();
            }

            /// <inheritdoc/>
            public override void FillProperties(IDeserializationData data, object item)
            {
                // The fields are assigned directly, so the SetValue path in the setters does not
                // run during loading. Each stored value must be a double for the cast to succeed.
                base.FillProperties(data, item);

                (item as Shape)._a = (double)data.GetPropertyValue("A");
                (item as Shape)._b = (double)data.GetPropertyValue("B");
                (item as Shape)._c = (double)data.GetPropertyValue("C");
                (item as Shape)._d = (double)data.GetPropertyValue("D");
                (item as Shape)._e = (double)data.GetPropertyValue("E");
            }
        }
    }
}
