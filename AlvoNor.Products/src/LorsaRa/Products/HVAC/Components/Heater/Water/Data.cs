/*
 * Defines the data and schema symbol for a component with an air stream and a water stream.
 * AirData extends pressure data with an optional heating characteristic; when that characteristic
 * is set, an AirProcessor built from it is added to the flow processors. The abstract Data holds
 * one AirData and one WaterData. Each data class writes its extra members under fixed keys, and
 * its nested Activator reads them back after base filling. DoClone copies the base, then clones
 * the extra members with the same context. The symbol factory stamps port orientations onto the
 * Air data's ports and builds a rectangle, a plus sign, a diagonal and an ellipse from the shared
 * symbol size.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Properties;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating.Water;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products.Specifications.Flows;
using Collections = LorsaRa.Common.Collections;

namespace LorsaRa.Products.HVAC.Components.Heater.Water
{
    /// <summary>
    /// Pressure data whose heating characteristic may be null; a null characteristic adds no
    /// processor and leaves the base processor list unchanged.
    /// </summary>
    public class AirData : PressureData
    {
        /// <summary>
        /// Registered property for HeatingCharacteristic, appended to AvailableProperties so that
        /// it is listed with the base properties; its display name comes from a resource key.
        /// </summary>
        public static readonly IProperty HeatingCharacteristicProperty =
            Helper.PropertyOf<AirData>(
                "HeatingCharacteristic",
                false,
                false,
                new ResourceValue<string>("WaterHeatingCharacteristic"));

        #region Properties

        /// <summary>
        /// A plain auto-property, assigned directly rather than through SetValue as Data.Air and
        /// Data.Water are; null is a valid value.
        /// </summary>
        public ICharacteristic HeatingCharacteristic { get; set; }

        #endregion

        #region Public Methods

        /// <inheritdoc cref="DataWithContexts.Processors"/>
        public override IEnumerable<IFlowProcessor> Processors =>
            !ReferenceEquals(HeatingCharacteristic, null) ?
            Collections.Helper.Concat(
                base.Processors,
                new AirProcessor(HeatingCharacteristic)) :
            base.Processors;

        /// <inheritdoc cref="IDynamicPropertiesExtended.AvailableProperties"/>
        public override IEnumerable<IProperty> AvailableProperties =>
            Collections.Helper.Concat(
                base.AvailableProperties, HeatingCharacteristicProperty);

        /// <inheritdoc cref="ISerializable.Serialize"/>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // The key must match the one Activator.FillProperties reads, or a reloaded instance
            // loses its characteristic.
            data.Add(HeatingCharacteristic, "HeatingCharacteristic");
        }

        #endregion

        /// <inheritdoc cref="DataWithContexts.DoClone"/>
        protected override object DoClone(object context)
        {
            // The as-cast relies on the base clone returning an AirData; otherwise n would be null
            // and the following assignment would throw.
            AirData n = base.DoClone(context) as AirData;

            // CloneWithContext keeps a null heating characteristic null, as Processors allows it to be null.
            n.HeatingCharacteristic =
                HeatingCharacteristic.CloneWithContext(context);

            return n;
        }

        /// <summary>
        /// <see cref="SerializableActivatorWithId"/> inheritor.
        /// </summary>
        public class Activator : PressureData.Activator
        {
            #region Public Methods

            /// <inheritdoc cref="Activator.CreateObject"/>
            public override object CreateObject(IDeserializationData data)
            {
                // Only an empty instance is created here; FillProperties populates it afterwards,
                // so no constructor arguments are needed.
                return new AirData();
            }

            /// <inheritdoc cref="Activator.FillProperties"/>
            public override void FillProperties(IDeserializationData data, object item)
            {
                // Base values are filled first, then the characteristic; the as-cast yields null
                // for a stored value that is not an ICharacteristic, which leaves the instance
                // without an AirProcessor.
                base.FillProperties(data, item);

                (item as AirData).HeatingCharacteristic =
                    data.GetPropertyValue("HeatingCharacteristic") as ICharacteristic;
            }

            #endregion
        }
    }

    /// <summary>
    /// Specification of the heater data.
    /// </summary>
    public abstract class Data : Components.Data
    {
        /// <summary>
        /// Property of <see cref="Air"/>.
        /// </summary>
        public static readonly IProperty AirProperty =
            Helper.PropertyOf<Data>(
                "Air",
                false,
                false,
                new ResourceValue<string>("Air_Name"));

        /// <summary>
        /// Property of <see cref="Water"/>.
        /// </summary>
        public static readonly IProperty WaterProperty =
            Helper.PropertyOf<Data>(
                "Water",
                false,
                false,
                new ResourceValue<string>("Water_Name"));

        /// <summary>
        /// Backing fields for Air and Water; the Activator and DoClone write them directly,
        /// bypassing the setters' SetValue calls.
        /// </summary>
        private AirData _air;
        private WaterData _water;

        /// <summary>
        /// Air input and output connection characteristics.
        /// </summary>
        public AirData Air
        {
            get => _air;

            // The changed flag uses reference identity: reassigning the same instance reports no
            // change, while a distinct instance counts as a change even if it holds equal values.
            set => base.SetValue(
                AirProperty.Name,
                !ReferenceEquals(value, _air),
                value,
                ref _air);
        }

        /// <summary>
        /// Water input and output connection characteristics.
        /// </summary>
        public WaterData Water
        {
            get => _water;

            // Same reference-identity rule as Air.
            set => base.SetValue(
                WaterProperty.Name,
                !ReferenceEquals(value, _water),
                value,
                ref _water);
        }

        /// <inheritdoc cref="IDynamicPropertiesExtended.AvailableProperties"/>
        public override IEnumerable<IProperty> AvailableProperties =>
            Collections.Helper.Concat(
                base.AvailableProperties, AirProperty, WaterProperty);

        #region ISerializable

        /// <inheritdoc cref="ISerializable.Serialize"/>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // The keys "Air" and "Water" must stay in step with the names read in
            // Activator.FillProperties.
            data.AddReferenceType(_air, "Air");
            data.AddReferenceType(_water, "Water");
        }

        #endregion

        /// <inheritdoc cref="Product.DoClone"/>
        protected override object DoClone(object context)
        {
            Data n = base.DoClone(context) as Data;

            // Both stream objects are cloned with the same context as the base clone and stored
            // straight into the fields of the copy.
            n._air = _air.CloneWithContext(context);
            n._water = _water.CloneWithContext(context);

            return n;
        }

        /// <summary>
        /// <see cref="Components.Data.Activator"/> inheritor.
        /// </summary>
        public abstract class Activator : Components.Data.Activator
        {
            /// <inheritdoc cref="Activator.FillProperties"/>
            public override void FillProperties(
                IDeserializationData data,
                object item)
            {
                // Fields are set directly after base filling; each as-cast leaves its field null
                // when the stored value has another type.
                base.FillProperties(data, item);

                (item as Data)._air = data.GetPropertyValue("Air") as AirData;
                (item as Data)._water = data.GetPropertyValue("Water") as WaterData;
            }
        }
    }

    /// <summary>
    /// Heater schema symbol factory.
    /// </summary>
    public class SchemaSymbolFactory : Products.SchemaSymbolFactory
    {
        /// <inheritdoc cref="Element.ElementSchemaSymbolFactory{T}"/>
        public SchemaSymbolFactory(Specification specification) : base(specification)
        {
        }

        /// <inheritdoc cref="Element.ElementSchemaSymbolFactory{T}.CreateNode"/>
        protected override ISceneNode<Vector2> CreateNode()
        {
            // The as-cast requires the specification's data to be this Data with a non-null Air;
            // otherwise the accesses below throw.
            var data = Specification.Data as Data;

            #region Create Symbol Node

            // All geometry is scaled from the shared symbol size S; with S = 12 the half size is
            // 6.
            double symbolSize = AlvoNor.Products.Helper.SymbolSize;
            double symbolHalfSize = symbolSize / 2.0;

            // Building the node also writes into the Air data. The input port is placed at the
            // left symbol port position and the output port at the right, and both face along
            // Vector2.E1, the positive x axis.
            data.Air.InputPortData.AditionalPortProperties
                [Helper.AppearanceSchemaSymbolPortDataProperty] =
                new PortOrientation<Vector2>(
                    AlvoNor.Products.Helper.SymbolLeftPortPosition,
                    Vector2.E1);

            data.Air.OutputPortData.AditionalPortProperties
                [Helper.AppearanceSchemaSymbolPortDataProperty] =
                new PortOrientation<Vector2>(
                    AlvoNor.Products.Helper.SymbolRightPortPosition,
                    Vector2.E1);

            // A centered rectangle S/2 wide and S tall; with S = 12 it spans x from -3 to 3 and y
            // from -6 to 6.
            var r = new Rectangle(
                new Size2(symbolHalfSize, symbolSize),
                OriginLocation.Center)
                { Mode = GeometryWithBorderModes.StrokeAndFill };

            var pm = new PolylineMesh();
            // The first stroke is horizontal from (-S/6, S/3) to (0, S/3); with S = 12 that is
            // (-2, 4) to (0, 4).
            pm.Points.Add(new Vector2(-symbolHalfSize / 3.0, symbolSize / 3.0));
            pm.Points.Add(new Vector2(0.0, symbolSize / 3.0));
            pm.ChildrenIndexes.Add(new IndexPolyline(0, 1));

            // vec is the stroke's direction and length, (S/6, 0), and vectorCenter is its
            // midpoint, (-S/12, S/3); with S = 12 these are (2, 0) and (-1, 4).
            Vector2 vec = pm.Points[1] - pm.Points[0];
            Vector2 vectorCenter = pm.Points[0] + vec / 2.0;

            // Turning the same two endpoints a quarter turn about the midpoint gives a vertical
            // stroke of equal length crossing the first, which forms a plus; with S = 12 it runs
            // between (-1, 3) and (-1, 5).
            var m = MatrixD2.Rotation(System.Math.PI / 2.0, vectorCenter);
            pm.Points.Add(m.TransformPoint(new Vector2(-symbolHalfSize / 3.0, symbolSize / 3.0)));
            pm.Points.Add(m.TransformPoint(new Vector2(0.0, symbolSize / 3.0)));
            pm.ChildrenIndexes.Add(new IndexPolyline(2, 3));

            // This diagonal joins opposite corners of the rectangle, (S/4, S/2) and (-S/4, -S/2);
            // with S = 12 these are (3, 6) and (-3, -6).
            pm.Points.Add(new Vector2(symbolHalfSize / 2.0, symbolSize / 2.0));
            pm.Points.Add(new Vector2(-symbolHalfSize / 2.0, -symbolSize / 2.0));
            pm.ChildrenIndexes.Add(new IndexPolyline(4, 5));

            // The ellipse parameter is 1.5 times the stroke length, S/4 (3 when S = 12). The
            // initializer then sets StrokeAndFill, replacing the Fill mode passed to the
            // constructor.
            var e = new Ellipse(vec.Norm * 1.5, GeometryWithBorderModes.Fill)
                { Mode = GeometryWithBorderModes.StrokeAndFill };

            // Moves the ellipse from the origin to the center of the plus sign.
            e.Transform(MatrixD2.Translation(vectorCenter));

            #endregion

            // The border bounds -S/4 and S/4 match the rectangle's half width; the children are
            // grouped as border, rectangle, strokes and ellipse.
            return new GroupNode(
                AlvoNor.Products.Helper.CreateSymbolBorderNode(
                    -symbolHalfSize/2.0,
                    symbolHalfSize / 2.0),

                r.Node2D(),
                pm.Node2D(),
                e.Node2D());
        }
    }
}
