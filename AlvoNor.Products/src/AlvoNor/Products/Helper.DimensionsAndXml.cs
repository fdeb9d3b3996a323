/*
 * Builds the geometric data for dimension lines drawn on 3D product views, and registers the XML
 * activators, parsers and writers that the product types need. For a port, CreatePortDimensionData
 * takes the product corner nearest the port and flattens it along the port's direction with
 * EliminateCoordinate. SplitAnchor then splits that corner into two anchors, each paired with a
 * port point. The cuboid and cylinder helpers add dimension data for a bounding box moved to its
 * position, formatting lengths through ValueDelegate. AddXMLActivators chooses readers by the
 * stored file version, while AddXMLSerializators registers writers with no version check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Dimensions.D3;
using LorsaRa.Physics;
using LorsaRa.Physics.Noises;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using PortData = LorsaRa.Products.Specifications.PortData;
using LorsaRa.Common.XML;
using Filter = LorsaRa.Products.HVAC.Components.Filter;
using Fan = LorsaRa.Products.HVAC.Components.Fan;
using DirectEvaporator = LorsaRa.Products.HVAC.Components.DirectEvaporator;
using Heater = LorsaRa.Products.HVAC.Components.Heater;
using CoolerWater = LorsaRa.Products.HVAC.Components.Cooler.Water;
using Recuperator = LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Units.Universal;

namespace AlvoNor.Products
{
    public static partial class Helper
    {
        /// <summary>
        /// Zeroes the component of vector on the axis where vector2 is largest in absolute value,
        /// which projects vector onto the plane through the origin normal to that axis. For
        /// direction (0, 0, -1) and vector (2, 3, 5) the result is (2, 3, 0). The default branch
        /// throws only if the index lies outside 0 to 2.
        /// </summary>
        public static Vector3 EliminateCoordinate(Vector3 vector, Vector3 vector2)
        {
            switch (vector2.AbsMaxComponentIndex)
            {
                case 0: return new Vector3(0, vector.X2, vector.X3);
                case 1: return new Vector3(vector.X1, 0, vector.X3);
                case 2: return new Vector3(vector.X1, vector.X2, 0);
                default: throw new InvalidOperationException();
            }           
        }

        /// <summary>
        /// This method return anchor point splited into 2 for 2 dimension end point
        /// </summary>
        public static IEnumerable<Vector3> SplitAnchor(Vector3 anchor, Vector3 position)
        {
            // The axis with the smallest absolute component of anchor keeps the position's value
            // in both results; after EliminateCoordinate this is usually the zeroed axis. Each of
            // the other two axes in turn takes the anchor's value. For anchor (0, 4, 6) and
            // position (1, 2, 3) the points are (1, 4, 3) and (1, 2, 6). An index outside 0 to 2
            // yields nothing.
            switch (anchor.AbsMinComponentIndex)
            {
                case 0:
                    yield return new Vector3(position.X1, anchor.X2, position.X3);
                    yield return new Vector3(position.X1, position.X2, anchor.X3);
                    break;
                case 1:

                    yield return new Vector3(anchor.X1, position.X2, position.X3);
                    yield return new Vector3(position.X1, position.X2, anchor.X3);
                    break;
                case 2:

                    yield return new Vector3(anchor.X1, position.X2, position.X3);
                    yield return new Vector3(position.X1, anchor.X2, position.X3);
                    break;
            }
        }

        /// <summary>
        /// Compares every pair by squared distance, which orders pairs the same way as true
        /// distance without a square root. Because the test is strict, the first of equally close
        /// pairs wins. If either array is empty, the pair of zero vectors is returned.
        /// </summary>
        public static Tuple<Vector3, Vector3> FindClosesPair(Vector3[] corners, Vector3[] corners2)
        {
            double dist = double.MaxValue;
            Tuple<Vector3, Vector3> result = Tuple.Create(Vector3.Zero, Vector3.Zero);
            foreach (var corner in corners)
                foreach (var corner2 in corners2)
                {
                    var d = corner.DistanceSquared(corner2);
                    if (d < dist)
                    {
                        dist = d;
                        result = Tuple.Create(corner, corner2);
                    }
                }
            return result;
        }

        public static PortDimensionData CreatePortDimensionData(PortData portData, bool isInput, Vector3[] corners)
        {
            IRegion r = portData.Region;
            // A port with no region, or without the 3D appearance property, gets no dimension
            // data, and the caller receives null rather than an empty object.
            if (r == null || !portData.AditionalPortProperties.ContainsKey(LorsaRa.Products.Helper.Appearance3DModelPortDataProperty))
            {
                return null;
            }

            PortOrientation<Vector3> orientation = PortOrientation(portData);

            if (r is LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse)
            {
                if (corners != null)
                {
                    // The product corner nearest the port centre is flattened along the port's
                    // main axis and then split. Each dimension line therefore runs from the port
                    // centre to a point that shares all but one coordinate with it.
                    Vector3 anchor = corners.ClosestTo(orientation.Position);
                    Vector3 anchor2 = EliminateCoordinate(anchor, orientation.Direction);
                    Vector3[] spliteAnchor = SplitAnchor(anchor2, orientation.Position).ToArray();
                    return new PortDimensionData(r, orientation, isInput, spliteAnchor.Select(a => Tuple.Create(orientation.Position, a)).ToArray());
                }
                else
                {
                    return new PortDimensionData(r, orientation, isInput, Array.Empty<Tuple<Vector3, Vector3>>());
                }
            }

            if (r is LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle)
            {
                MatrixD3 transformation = MatrixD3.Translation(orientation.Position);
                // The rectangle's 2D corners are lifted to the plane X3 = 0 and moved to the port
                // position. The sequence is lazy, so the rotation below is composed into it before
                // anything is evaluated.
                IEnumerable<Vector3> port3dCorners = ((LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle)r).Corners.Select(v2 => transformation.TransformPoint(new Vector3(v2, 0)));

                // Rectangle corners are laid out facing E3, so only ports facing another way are
                // rotated from E3 to their direction about the port position. Both signs of E3 are
                // skipped, so a port facing -E3 keeps the unrotated corners.
                if (Vector3.E3 != orientation.Direction && Vector3.E3Negated != orientation.Direction)
                {
                    MatrixD3 matrix = MatrixD3.Rotation(Vector3.E3, orientation.Direction, orientation.Position);
                    port3dCorners = port3dCorners.Select(v => matrix.TransformPoint(v));
                }

                // With no corners, as in the ellipse branch, the data is returned with no dimension
                // lines.
                if (corners == null)
                {
                    return new PortDimensionData(r, orientation, isInput, Array.Empty<Tuple<Vector3, Vector3>>());
                }
                // The nearest port corner is paired with the nearest product corner, instead of
                // using the port centre, so the dimensions measure to the rectangle's edge.
                var (closestPortCorner, closestCorner) = FindClosesPair(port3dCorners.ToArray(), corners);
                closestCorner = EliminateCoordinate(closestCorner, orientation.Direction);
                var splittedAnchor = SplitAnchor(closestCorner, closestPortCorner).ToArray();
                // The axis that SplitAnchor kept from the port corner is copied into
                // closestCorner, which gives both dimension lines a common start point, each line
                // then running along a single axis. For port corner (1, 2, 3) and flattened corner
                // (0, 4, 6), the start is (1, 4, 6) and the anchors are (1, 4, 3) and (1, 2, 6).
                switch (closestCorner.AbsMinComponentIndex)
                {
                    case 0: closestCorner.X1 = closestPortCorner.X1; break;
                    case 1: closestCorner.X2 = closestPortCorner.X2; break;
                    case 2: closestCorner.X3 = closestPortCorner.X3; break;
                }

                return new PortDimensionData(r, orientation, isInput, splittedAnchor.Select(a => Tuple.Create(closestCorner, a)).ToArray());
            }

            // Regions other than an ellipse or a rectangle are not handled and raise an exception.
            throw new InvalidOperationException();


        }

        public static string EllipseValueDelegate(double value) => "Ø " + ValueDelegate(value);
        /// <summary>
        /// Unlike the other formatters, the value is written as given, with no rounding or scaling
        /// by 1000.
        /// </summary>
        public static string EllipseValueDelegate2(double value) => $"2xG{value}";
        /// <summary>
        /// Rounds to four decimals with midpoints away from zero, multiplies by 1000 and prints at
        /// most one decimal. For example, 0.4567 becomes 456.7 and prints as "456.7", and 0.25
        /// prints as "250".
        /// </summary>
        public static string ValueDelegate(double value) => (System.Math.Round(value, 4, MidpointRounding.AwayFromZero) * 1000).ToString("0.#");

        public static void AddCuboidDimensionData(IList<IDimensionData<Vector3>> dimensionsData, IBoundingBox<Vector3> boundingBox, object tag, bool width = true, bool height = true, bool depth = true, ITransformation<Vector3, double> transformation = null)
        {
            // A missing bounding box adds nothing to the list.
            if (boundingBox is null)
            {
                return;
            }
            // The cuboid dimensions are built around the origin from the half size, so the
            // translation to the box position is combined here with any transformation the caller
            // passes.
            transformation = LorsaRa.Math.LinearAlgebra.Helper.AppendIfNotNull(MatrixD3.Translation(boundingBox.Position), transformation);
            IEnumerable<Dimension2Data<Vector3>> dimension = LorsaRa.Modelling.Dimensions.D3.Helper.CuboidDimensionsData((LorsaRa.Math.LinearAlgebra.Size3)boundingBox.HalfSize, ValueDelegate, transformation, tag, width, height, depth);
            dimensionsData.Add(dimension);
        }
        public static void AddCylinderDimensionData(IList<IDimensionData<Vector3>> dimensionsData, IBoundingBox<Vector3> boundingBox, object tag)
        {
            if (boundingBox is null)
            {
                return;
            }
            // The half size is copied component by component into a Size3, and only the
            // translation to the box position is applied; unlike the cuboid variant, there is no
            // caller transformation. ValueDelegate and EllipseValueDelegate are both passed as
            // formatters.
            var halfSize = boundingBox.HalfSize;
            var transformation = (ITransformation<Vector3, double>)MatrixD3.Translation(boundingBox.Position);
            dimensionsData.Add(LorsaRa.Modelling.Dimensions.D3.Helper.CylinderDimensionsData(new LorsaRa.Math.LinearAlgebra.Size3(halfSize.X1, halfSize.X2, halfSize.X3), ValueDelegate, EllipseValueDelegate, transformation, tag));
        }

        /// <summary>
        /// Keys are type names as written in stored XML. Because entries are set through the
        /// indexer, a later entry for the same key replaces an earlier one. Each version check adds
        /// readers only for files older than the given version.
        /// </summary>
        public static void AddXMLActivators(int version, IDictionary<string, IObjectActivator> activators, IDictionary<string, IXmlParser> parsers)
        {
            // Files before version 32 stored ResourceValue<string> under this product-namespace
            // name, and this entry maps that name to the current activator.
            if (version < 32)
            {
                //ResourceValue<string>
                activators["AlvoNor.Products.ResourceValue`1[System.String]"] = new ResourceValue<string>.Activator();
            }

            activators["AlvoNor.RV.RecuperationCharacteristic"] = new AlvoNor.Products.RV.RecuperationCharacteristic.Activator();
            if (version < 5)
            {
                activators[typeof(DynamicProperty.RegisteredProperty).ToString()] = new DynamicProperty.RegisteredProperty.ActivatorForVersion4();
            }
            if (version < 2)
            {
                activators[typeof(AlvoNor.Products.G7.G1.BRIDA.Data).ToString()] = new AlvoNor.Products.G7.G1.BRIDA.Data.ActivatorForVersion1();
                activators[typeof(AlvoNor.Products.G7.G1.VBM.Data).ToString()] = new AlvoNor.Products.G7.G1.VBM.Data.ActivatorForVersion1();
                activators[typeof(AlvoNor.Products.G7.G1.KAA.Data).ToString()] = new AlvoNor.Products.G7.G1.KAA.Data.ActivatorForVersion1();
                // This maps the ConnectionData name under the Flows namespace to the
                // ConnectionData type in Specifications, for files before version 2.
                activators["LorsaRa.Products.Specifications.Flows.ConnectionData"] = new LorsaRa.Products.Specifications.ConnectionData.Activator();
            }
            // Vectors, sizes and double lists are read as text before version 4 and in binary form
            // from then on, so exactly one set of parsers is registered.
            if (version < 4)
            {
                parsers[typeof(Vector2).ToString()] = new Vector2.XmlParser();
                parsers[typeof(Vector3).ToString()] = new Vector3.XmlParser();
                parsers[typeof(Vector4).ToString()] = new Vector4.XmlParser();

                parsers[typeof(Size2).ToString()] = new Size2.XmlParser();
                parsers[typeof(Size3).ToString()] = new Size3.XmlParser();
                LorsaRa.Common.XML.Helper.AddArrayActivator<double>(activators);
            }
            else
            {
                parsers[typeof(Vector2).ToString()] = new Vector2.BinnaryXmlParser();
                parsers[typeof(Vector3).ToString()] = new Vector3.BinnaryXmlParser();
                parsers[typeof(Vector4).ToString()] = new Vector4.BinnaryXmlParser();

                parsers[typeof(Size2).ToString()] = new Size2.XmlBinnaryParser();
                parsers[typeof(Size3).ToString()] = new Size3.XmlBinnaryParser();
                LorsaRa.Common.XML.Helper.AddBinaryDoubleListActivator(activators);
            }

            activators["LorsaRa.Common.Collections.NotifyChangeDictionary`2[System.Double,LorsaRa.Physics.Noises.Noise]"] = LorsaRa.Common.XML.Helper.CreateDictionaryActivator<double, Noise>();
            if (version < 32)
            {
                //ResourceValue<string>
                activators["LorsaRa.Products.HVAC.ResourceValue`1[System.String]"] = new ResourceValue<string>.Activator();
            }

            // Reads the enum's text and replaces every "F5" with "M5" before parsing, so a stored
            // F5 is read as M5. Enum.Parse throws on any name that is not in the enum.
            parsers[typeof(Filter.FiltrationClasses).ToString()] = new LorsaRa.Common.XML.DelegateXmlParser((r, xmlReader) =>
            {
                xmlReader.Read();
                var value = xmlReader.Value;
                value = value.Replace("F5", "M5");
                return (Filter.FiltrationClasses)Enum.Parse(typeof(Filter.FiltrationClasses), value);
            });
            LorsaRa.Common.XML.Helper.AddEnumParser<LorsaRa.Products.HVAC.Components.Recuperator.Type>(parsers);
            activators[typeof(Fan.AirData).ToString()] = new Fan.AirData.Activator();
            activators[typeof(CoolerWater.AirData).ToString()] = new CoolerWater.AirData.Activator();
            activators[typeof(DirectEvaporator.AirData).ToString()] = new DirectEvaporator.AirData.Activator();
            activators[typeof(Heater.Electric.AirData).ToString()] = new Heater.Electric.AirData.Activator();
            activators[typeof(Heater.Water.AirData).ToString()] = new Heater.Water.AirData.Activator();
            activators[typeof(Heater.Water.WaterData).ToString()] = new Heater.Water.WaterData.Activator();
            activators[typeof(CoolerWater.AirData).ToString()] = new CoolerWater.AirData.Activator();
            activators[typeof(CoolerWater.WaterData).ToString()] = new CoolerWater.WaterData.Activator();
            activators[typeof(Recuperator.AirData).ToString()] = new Recuperator.AirData.Activator();
            activators[typeof(StaticBaseAndDefaultUriContainer<ShapeDescription>).ToString()] = new StaticBaseAndDefaultUriContainer<ShapeDescription>.Activator();
            activators[typeof(LorsaRa.Products.HVAC.Units.Universal.Specification).ToString()] = new LorsaRa.Products.HVAC.Units.Universal.Specification.Activator();
            activators[typeof(LorsaRa.Products.HVAC.Units.Universal.Specification.ConnectionData).ToString()] = new LorsaRa.Products.HVAC.Units.Universal.Specification.ConnectionData.Activator();
            LorsaRa.Common.XML.Helper.AddNotifyChangeListActivator<Filter.FiltrationClasses>(activators);
            LorsaRa.Common.XML.Helper.AddArrayActivator<Filter.FiltrationClasses>(activators);
        }
        /// <summary>
        /// Recuperator.Type and FiltrationClasses are written through ToString, which for an enum
        /// gives its name. This matches the text read by the parsers that AddXMLActivators
        /// registers for them.
        /// </summary>
        public static void AddXMLSerializators(IWriter writer)
        {
            LorsaRa.Common.XML.Helper.AddEnumXmlWriter<Helper.RevolutionControl>(writer);
            LorsaRa.Common.XML.Helper.AddEnumXmlWriter<Construction>(writer);
            LorsaRa.Common.XML.Helper.AddEnumXmlWriter<ConstructionDesign>(writer);
            LorsaRa.Common.XML.Helper.AddEnumXmlWriter<Orientation>(writer);
            LorsaRa.Common.XML.Helper.AddEnumXmlWriter<FlangeType>(writer);
            LorsaRa.Common.XML.Helper.AddBinaryDoubleListSerializator(writer);
            LorsaRa.Common.XML.Helper.AddEnumXmlWriter<FluidType>(writer);
            LorsaRa.Common.XML.Helper.AddEnumXmlWriter<AlvoNor.Products.G2.RM.ManipulationSpacePositions>(writer);
            LorsaRa.Common.XML.Helper.AddEnumXmlWriter<AlvoNor.Products.G3.EHR280.TypeOfFlangeConfiguration>(writer);

            writer.XmlWriters[typeof(Recuperator.Type)] = LorsaRa.Common.XML.Helper.ToStringWriter;
            writer.XmlWriters[typeof(Filter.FiltrationClasses)] = LorsaRa.Common.XML.Helper.ToStringWriter;
            LorsaRa.Common.XML.Helper.AddNotifyChangeListSerializator<LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses>(writer);
        }

        /// <summary>
        /// Runs when the circuit count changes; the sender is expected to be the DynamicProperties
        /// that changed. For each context-dependent input power property, the per-circuit property
        /// of the same context receives the power divided by the circuit count. For example, 9000
        /// over 3 circuits gives 3000.
        /// </summary>
        private static void OnNumberOfCircuitsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DynamicProperties dynamicProperties = sender as DynamicProperties;
            int numberOfCircuits = dynamicProperties.Value<int>(NumberOfCircuitsProperty);
            // Zero or negative counts are treated as one, which also keeps the division below from
            // dividing by zero.
            if (numberOfCircuits < 1)
            {
                // Nemoze byt menej
                numberOfCircuits = 1;
            }

            // The loop runs over a copy, so writing values inside it cannot alter the sequence
            // being enumerated.
            foreach (DynamicProperty dynamicProperty in dynamicProperties.Properties.ToArray())
            {
                if (!dynamicProperty.IsContextIndependent)
                {
                    var key = dynamicProperty.DefaultContextProperty;
                    if (key == LorsaRa.Products.Helper.ImmediateInputPowerProperty)
                    {
                        string context = dynamicProperty.Context;
                        var value = dynamicProperties.Value<double>(dynamicProperty);
                        dynamicProperties.SetValue(ImmediatePowerPerSingleCircuitProperty.ForContext(context), value / numberOfCircuits);
                    }
                }
            }
        }

        /// <summary>
        /// Returns, for each box, the two lower corners nearest the other box's centre, ordered
        /// along X1 or X3 as chosen by x1. These give matching edge endpoints for a dimension
        /// between the two boxes.
        /// </summary>
        private static void GetDimensionEdges(LorsaRa.Math.LinearAlgebra.Geometry.D3.BoundingBox first, LorsaRa.Math.LinearAlgebra.Geometry.D3.BoundingBox second, bool x1, out Vector3[] firstBBCorners, out Vector3[] secondBBCorners)
        {
            //Zistí mi najbližšie body
            Vector3[] firstBBCorners_ = first.Corners.Where(c => c.X2 < first.Position.X2).ToArray();
            // Only corners below the centre on X2 are kept, which for a box with height are the
            // four corners of its lower face.
            Vector3[] secondBBCorners_ = second.Corners.Where(c => c.X2 < second.Position.X2).ToArray();
            Array.Sort(firstBBCorners_, ComparisonHelper.ToComparer<Vector3>((a, b) => a.DistanceSquared(second.Position).CompareTo(b.DistanceSquared(second.Position))));
            Array.Sort(secondBBCorners_, ComparisonHelper.ToComparer<Vector3>((a, b) => a.DistanceSquared(first.Position).CompareTo(b.DistanceSquared(first.Position))));
            // After sorting by distance to the other box's centre, resizing to two keeps the
            // nearest pair. If fewer than two corners passed the filter, the missing entries are
            // default vectors.
            Array.Resize(ref firstBBCorners_, 2);
            Array.Resize(ref secondBBCorners_, 2);
            // Usporiada v spravnom poradi 
            if (x1)
            {
                // Sorting both pairs by the same coordinate gives the two edges the same
                // direction, so index 0 of each array lies on the same side.
                Array.Sort(firstBBCorners_, ComparisonHelper.ToComparer<Vector3>((a, b) => a.X1.CompareTo(b.X1)));
                Array.Sort(secondBBCorners_, ComparisonHelper.ToComparer<Vector3>((a, b) => a.X1.CompareTo(b.X1)));
            }
            else
            {
                Array.Sort(firstBBCorners_, ComparisonHelper.ToComparer<Vector3>((a, b) => a.X3.CompareTo(b.X3)));
                Array.Sort(secondBBCorners_, ComparisonHelper.ToComparer<Vector3>((a, b) => a.X3.CompareTo(b.X3)));
            }

            firstBBCorners = firstBBCorners_;
            secondBBCorners = secondBBCorners_;
        }
    }
}
