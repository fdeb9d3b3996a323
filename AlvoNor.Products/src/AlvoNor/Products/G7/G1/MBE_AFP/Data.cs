/*
 * Holds the MBE-AFP heater's data: a shape with the single dimension A, a list of available input
 * powers, and round port regions derived from A. The static constructor registers
 * AvailableInputPowers as a property and sets its read-only metadata, and AvailableProperties
 * appends it to the base list. The list is written as an array on serialize and refilled from the
 * stored value by the activator on load. Shape writes A as an attribute and its activator reads it
 * back. UpdatePortRegions turns A into an ellipse region on both air ports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Data;
using LorsaRa;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.MBE_AFP
{
    public class Data: LorsaRa.Products.HVAC.Components.Heater.Electric.Data
    {
        #region Property definition

        /// <summary>
        /// Set once in the static constructor and exposed through AvailableProperties.
        /// </summary>
        public static readonly IProperty AvailableInputPowersProperty;

        #endregion Property definition

        #region static constructor

        /// <summary>
        /// The three flags are stored on the property's own Metadata object, so they apply to every
        /// Data instance.
        /// </summary>
        static Data()
        {
            AvailableInputPowersProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("AvailableInputPowers",
                true, false);
            LorsaRa.Common.Metadata
                .IsReadOnly[AvailableInputPowersProperty.Metadata] = false;
            LorsaRa.Common.Metadata
                .IsReadOnlyValue[AvailableInputPowersProperty.Metadata] = false;
            LorsaRa.Common.Metadata
                .IsReadOnlyValueAccess[AvailableInputPowersProperty.Metadata] = true;
        }

        #endregion

        #region IData implementation

        /// <summary>
        /// Null unless the base shape is this namespace's Shape; UpdatePortRegions checks for that.
        /// </summary>
        new public Shape ShapeDescription
        {
            get { return base.ShapeDescription as Shape; }
            set { base.ShapeDescription = value; }
        }

        /// <summary>
        /// All three outer dimensions report a fixed -1 here, whatever the shape.
        /// </summary>
        public override double Depth => -1;

        public override double Height => -1;

        public override double Width => -1;


        #endregion IData implementation

        #region Member definition

        /// <summary>
        /// Created on the first read of AvailableInputPowers and left null until then; Serialize
        /// passes this field rather than the property.
        /// </summary>
        private IList<double> _availableInputPowers;

        /// <summary>
        /// Never returns null, and each read returns the same list instance, so callers add to it
        /// in place, as the activator does.
        /// </summary>
        public IList<double> AvailableInputPowers
        {
            get
            {
                if (_availableInputPowers == null)
                {
                    _availableInputPowers = new List<double>();
                }
                return _availableInputPowers;
            }
        }


        #endregion member definition

        #region IProperties implementation

        /// <summary>
        /// Concat is lazy, so the base list is read again on each enumeration.
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties
        {
            get { return base.AvailableProperties.Concat(new[] { AvailableInputPowersProperty }); }
        }

        #endregion IProperties implementation

        #region serialization

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddArray(_availableInputPowers, "AvailableInputPowers");
        }

        #endregion serialization

        #region abstract method implementations

        /// <summary>
        /// Leaves the regions unchanged when the shape, Air or either port data is missing.
        /// Otherwise both ports get their own new Ellipse built from the same A.
        /// </summary>
        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var shape = ShapeDescription;
            if (shape == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
            {
                return;
            }

            Air.InputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(shape.A);
            Air.OutputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(shape.A);
        }

        #endregion abstract method implementation

        #region Activator

        public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }

            /// <summary>
            /// The stored value is used only if it is an IEnumerable&lt;double&gt;, and it is
            /// passed to Add on the existing list, which the getter creates if needed.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                var avIntakeAirVolume = data.GetPropertyValue("AvailableInputPowers") as IEnumerable<double>;
                if (avIntakeAirVolume != null)
                {
                    (item as Data).AvailableInputPowers.Add(avIntakeAirVolume);
                }


            }
        }

        #endregion Activator

        #region Shape

        /// <summary>
        /// Shape carrying only the dimension A, listed through a property sequence built from the
        /// name "A".
        /// </summary>
        public new class Shape : LorsaRa.Products.ShapeDescription
        {
            private static readonly IEnumerable<IProperty> _availableProperties;

            private double _a;

            static Shape()
            {
                _availableProperties = new[] { "A" }
                    .Select(name => LorsaRa.Products.ShapeDescription.CreateProperty<Shape>(name));
            }

            public Shape(params ImageAppearance[] shapesAppearances)
                : base(shapesAppearances)
            {
            }

            public override IEnumerable<IProperty> AvailableProperties
            {
                get { return _availableProperties; }
            }

            public double A
            {
                get { return _a; }
                // The change test uses exact double inequality, so assigning the current A again
                // passes false.
                set { SetValue("A", value != _a, value, ref _a, false); }
            }

            public override void Serialize(ISerializationData data)
            {
                base.Serialize(data);
                data.Add(_a, "A", SerializationType.Attribute);
            }

            public new class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                public override object CreateObject(IDeserializationData data)
                {
                    return new Shape();
                }

                /// <summary>
                /// Writes A straight into the field without going through the setter's SetValue
                /// call; the stored value must unbox as double, or the cast throws.
                /// </summary>
                public override void FillProperties(IDeserializationData data, object item)
                {
                    base.FillProperties(data, item);
                    (item as Shape)._a = (double)data.GetPropertyValue("A");
                }
            }
        }

        #endregion Shape
    }
}
