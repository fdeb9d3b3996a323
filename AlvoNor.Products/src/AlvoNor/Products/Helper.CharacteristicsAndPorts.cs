/*
 * Helpers for HVAC product data and the scene model. One routine rebuilds the air-side pressure
 * characteristics and valid volume-flow ranges of water heaters, water coolers and direct
 * evaporators in a data source. Another turns port regions and anchor lines into 3D dimension data
 * for drawings. Others unlink regulators, actuators and mixing valves from the products they
 * belong to, parse transport module sizes, compute heating power and water flow, choose scheme
 * image names, and measure the main box of a scene node. Feet nodes are tagged with FeetGroup by
 * AddFeetNode, and MainBoxBoundingBox reads that tag to include or leave out feet.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Dimensions.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Intervals;
using LorsaRa.Physics.Materials.Intervals;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using AlvoNor.Products.G9.Universal;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Specification = LorsaRa.Products.HVAC.Components.Specification;
using PortData = LorsaRa.Products.Specifications.PortData;
using Flows = LorsaRa.Products.Specifications.Flows;
using Heater = LorsaRa.Products.HVAC.Components.Heater;
using Cooler = LorsaRa.Products.HVAC.Components.Cooler;
using DirectEvaporator = LorsaRa.Products.HVAC.Components.DirectEvaporator;
using Filter = LorsaRa.Products.HVAC.Components.Filter;
using Damper = LorsaRa.Products.HVAC.Components.Damper;
using Recuperator = LorsaRa.Products.HVAC.Units.Recuperator;
using Units = LorsaRa.Products.HVAC.Units;
using Universal = AlvoNor.Products.G9.Universal;
using DimensionData3ModelingHelper = LorsaRa.Modelling.Dimensions.D3.Helper;
using Rectangle = LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle;
using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;
using BoundingBox = LorsaRa.Math.LinearAlgebra.Geometry.D3.BoundingBox;

namespace AlvoNor.Products
{
    /// <summary>
    /// The helper class.
    /// </summary>
    public static partial class Helper
    {
        /// <summary>
        /// Regenerates the water heater pressure characteristics.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="predicate">The predicate.</param>
        public static void RegenerateWaterHeaterPressureCharacteristics(this IDataSource dataSource, Predicate<Specification> predicate = null)
        {
            // Takes every product specification in the data source and keeps water heaters, water
            // coolers and direct evaporators. When a predicate is given, it must also accept the
            // specification; a null predicate keeps all three kinds.
            Specification[] products =
                (from p in dataSource.Query<Product>().Select(p => p.Specification).OfType<Specification>().ToArray()
                 where ((p is Heater.Water.Specification || p is Cooler.Water.Specification || p is DirectEvaporator.Specification) && (predicate == null || predicate(p)))
                 select p).ToArray();

            // Pairs each product with its air-side heating, cooling or evaporator characteristic.
            // A product joins only if that characteristic depends on volume flow and its pressure
            // characteristic is either missing or active. An inactive pressure characteristic
            // leaves the product untouched.
            List<Tuple<Specification, IVolumeFlowDependantCharacteristic>> characteristicToRegenerate = new List<Tuple<Specification, IVolumeFlowDependantCharacteristic>>();
            foreach(var product in products)
            {
                if(product is Heater.Water.Specification hws &&
                    hws.Data.Air.HeatingCharacteristic is IVolumeFlowDependantCharacteristic hwc &&
                    (hws.Data.Air.PressureCharacteristic == null || hws.Data.Air.PressureCharacteristic.IsActive))
                {
                    characteristicToRegenerate.Add(Tuple.Create<Specification, IVolumeFlowDependantCharacteristic>(product, hwc));
                }
                else if(product is Cooler.Water.Specification cws &&
                    cws.Data.Air.CoolingCharacteristic is IVolumeFlowDependantCharacteristic cwc &&
                    (cws.Data.Air.PressureCharacteristic == null || cws.Data.Air.PressureCharacteristic.IsActive))
                {
                    characteristicToRegenerate.Add(Tuple.Create<Specification, IVolumeFlowDependantCharacteristic>(product, cwc));
                }
                else if(product is DirectEvaporator.Specification des &&
                    des.Data.Air.Characteristic is IVolumeFlowDependantCharacteristic dec &&
                    (des.Data.Air.PressureCharacteristic == null || des.Data.Air.PressureCharacteristic.IsActive))
                {
                    characteristicToRegenerate.Add(Tuple.Create<Specification, IVolumeFlowDependantCharacteristic>(product, dec));
                }
            }

            // This step is about 4.1667. It goes unchanged to CreateCharacteristic for every
            // product.
            const double volumeFlowStep = (15000.0 / 3600.0);

            foreach(var p in characteristicToRegenerate)
            {
                Specification product = p.Item1;
                double minVolumeFlow, maxVolumeFlow;
                // CreateCharacteristic builds the new pressure characteristic from the performance
                // characteristic. It also returns the volume-flow bounds, which become the port's
                // valid flow below.
                IVolumeFlowDependantCharacteristic pressureCharacteristic = CreateCharacteristic(p.Item2, volumeFlowStep, out minVolumeFlow, out maxVolumeFlow);

                PressureData airProductData = null;
                // The three type checks match the filter that filled the list, so one of them
                // always sets airProductData.
                if(product is Heater.Water.Specification)
                    airProductData = (product as Heater.Water.Specification).Data.Air;
                else if(product is Cooler.Water.Specification)
                    airProductData = (product as Cooler.Water.Specification).Data.Air;
                else if(product is DirectEvaporator.Specification)
                    airProductData = (product as DirectEvaporator.Specification).Data.Air;
            
                PortData portData = airProductData.InputPortData;
                Flows.PortData convertedData = portData as Flows.PortData;
                // Valid flow can only be stored on a Flows.PortData. Plain port data is replaced
                // by a new Flows.PortData that keeps the old region and copies every additional
                // port property by key.
                if(convertedData == null)
                {
                    airProductData.InputPortData = convertedData = new Flows.PortData();
                    airProductData.InputPortData.Region = portData.Region;
                    foreach(KeyValuePair<DynamicProperty, object> a in portData.AditionalPortProperties)
                        convertedData.AditionalPortProperties[a.Key] = a.Value;
                }
                // The interval is closed at both ends, so flows equal to the computed minimum or
                // maximum count as valid.
                IFlowInterval flowInterval = CreateVolumeFlowInterval(minVolumeFlow, maxVolumeFlow);
                convertedData.ValidFlow = flowInterval;
                // The pressure characteristic is assigned after the port data, so both describe
                // the same recomputed flow range.
                airProductData.PressureCharacteristic = pressureCharacteristic;
            }
        }
     
        /// <summary>
        /// Wraps a closed volume-flow range in a FlowInterval with an empty material interval. For
        /// example, 0.5 and 2.0 give a containment for 0.5 ≤ flow ≤ 2.0 on the volume flow
        /// property.
        /// </summary>
        private static IFlowInterval CreateVolumeFlowInterval(double minVolumeFlow, double maxVolumeFlow)
        {
            FlowInterval interval = new FlowInterval(new MaterialInterval());
            interval.Children.Add((LorsaRa.Physics.Flows.Helper.VolumeFlowProperty.ToFlowContainment(new DoubleInterval(minVolumeFlow, true, maxVolumeFlow, true))));
            return interval;
        }

        /// <summary>
        /// Appends dimension data for each port to dimensionsData. The three delegates format the
        /// values of rectangle, circle and anchor dimensions. The tag is copied onto every
        /// dimension created.
        /// </summary>
        public static void AddPortsDimensionsData(
           IList<IDimensionData<Vector3>> dimensionsData,
           IEnumerable<PortDimensionData> portsDimensionData,
           Func<double, string> rectangleValueDelegate,
           Func<double, string> ellipseValueDelegate,
           Func<double, string> anchorValueDelegate,
           string tag = null)
        {
            // A null port list adds nothing. Null entries, and entries without a region or
            // orientation, are skipped one by one.
            if (portsDimensionData == null)
                return;

            foreach (PortDimensionData pdd in portsDimensionData)
            {
                IRegion portRegion = pdd?.Region;
                PortOrientation<Vector3> portOrientation = pdd?.Orientation;
     
                if (portRegion == null || portOrientation == null)
                    continue;

                // Every region dimension starts at the port position. A rotation is appended when
                // the port faces a direction other than the Z axis.
                ITransformation<Vector3, double> transformation = MatrixD3.Translation(portOrientation.Position);
                var elementsDimension = new List<Dimension2Data<Vector3>>();

                // Create anchors first, so that when computing points sequence, the other ports regions line will be appended into the sequence
                foreach (Tuple<Vector3, Vector3> anchor in pdd.Anchors)
                    elementsDimension.Add(DimensionData3ModelingHelper.LineDimensionsData(anchor.Item1, anchor.Item2, anchorValueDelegate));

                // Rectangles are rotated from the Z axis to the port direction. The rotation is
                // skipped when the direction is exactly +Z or −Z, because the region already lies
                // in that plane.
                if (portRegion is Rectangle rectendge)
                {
                    if (Vector3.E3 != portOrientation.Direction && Vector3.E3Negated != portOrientation.Direction)
                        transformation = transformation.AppendIfNotNull(MatrixD3.Rotation(Vector3.E3, portOrientation.Direction, portOrientation.Position));
                    elementsDimension.Add(DimensionData3ModelingHelper.RectangleDimensionsData(rectendge.HalfSize, rectangleValueDelegate, transformation, pdd));
                }
                else if (portRegion is Ellipse ellipse)
                {
                    // A circular ellipse gets a circle dimension built from its half width.
                    // Regions that are neither rectangles nor ellipses add no region dimension,
                    // but their anchors are kept.
                    if (ellipse.IsCircle)
                    {
                        if (Vector3.E3 != portOrientation.Direction && Vector3.E3Negated != portOrientation.Direction)
                            transformation = transformation.AppendIfNotNull(MatrixD3.Rotation(Vector3.E3, portOrientation.Direction, portOrientation.Position));
                        elementsDimension.Add(DimensionData3ModelingHelper.CircleDimensionsData(ellipse.HalfSize.Width, ellipseValueDelegate, transformation, pdd));
                    }
                    else
                    {
                        // A non-circular ellipse is measured like a rectangle from its half size,
                        // so it gets width and height dimensions rather than a diameter.
                        if (Vector3.E3 != portOrientation.Direction && Vector3.E3Negated != portOrientation.Direction)
                            transformation = transformation.AppendIfNotNull(MatrixD3.Rotation(Vector3.E3, portOrientation.Direction, portOrientation.Position));
                        elementsDimension.Add(DimensionData3ModelingHelper.RectangleDimensionsData(ellipse.HalfSize, rectangleValueDelegate, transformation, pdd));
                    }
                }

                foreach (Dimension2Data<Vector3> dimensionData in elementsDimension)
                {
                    dimensionData.Tag = tag;
                    // For an input port, the forbidden direction is the port direction itself. For
                    // an output port it is the negated direction.
                    Vector3 invalidDir = portOrientation.Direction;

                    if (!pdd.IsInput)
                        invalidDir.Negate();

                    // Removes every outgoing direction within squared distance 0.0001 of the
                    // forbidden direction. This keeps dimension lines from being placed along the
                    // flow axis on the wrong side of the port.
                    foreach (Dimension2Position<Vector3> position in dimensionData.Positions)
                        position.OutgoingDirections.Remove(dir => dir.DistanceSquared(invalidDir) < 0.0001);
                }
                dimensionsData.Add(elementsDimension);
            }
               
        }

        /// <summary>
        /// Answers true only when both a heater and a cooler are found and the cooler's index is
        /// the lower one. An electric heater is looked up first, then a water heater. A water
        /// cooler is looked up first, then a direct evaporator.
        /// </summary>
        public static bool IsCoolerBeforeHeater(this Recuperator.Data data)
        {
            int heaterIndex = data.IndexOfComponent<Heater.Electric.Specification>(true);
            if (heaterIndex < 0)
                heaterIndex = data.IndexOfComponent<Heater.Water.Specification>(true);

            int coolerIndex = data.IndexOfComponent<Cooler.Water.Specification>(true);
            if (coolerIndex < 0)
                coolerIndex = data.IndexOfComponent<DirectEvaporator.Specification>(true);

            // A unit missing either component counts as "not cooler before heater".
            if (heaterIndex < 0 || coolerIndex < 0)
                return false;

            return coolerIndex < heaterIndex;
        }

        /// <summary>
        /// Returns a clone of the first product that meets the condition and has filtration class
        /// 3, or null when none matches. The condition is checked first. It must admit only
        /// products with a filter specification, or the class check reads a member of a null cast.
        /// </summary>
        public static Product QueryPrefilterG4(ICondition<Product> filterCondition)
        {
            ValidationHelper.ValidateNonNullArgument(filterCondition, nameof(filterCondition));
            return LorsaRa.Common.Helper.CloneOrDefault(Helper.DataSource.Query<Product>().FirstOrDefault(p => filterCondition.IsSatisfied(p) && (int)(p.Specification as Filter.Specification).FiltrationClass == 3), null);
        }

        /// <summary>
        /// Builds two entries, the input port first and the output port second, each with its
        /// region and orientation and no anchors.
        /// </summary>
        public static PortDimensionData[] CreatePortDimensionData(this ConnectionData data)
        {
            return new PortDimensionData[]
            {
                new PortDimensionData(data.InputPortData.Region, data.InputPortData.PortOrientation(), true, Array.Empty<Tuple<Vector3, Vector3>>()),
                new PortDimensionData(data.OutputPortData.Region, data.OutputPortData.PortOrientation(), false, Array.Empty<Tuple<Vector3, Vector3>>())
            };
        }

        /// <summary>
        /// For each port position, compares every axis except the one given by
        /// AbsMinComponentIndex. It returns the smallest positive absolute difference from the
        /// centre. Zero differences are ignored, so with no positive difference, or no positions,
        /// the result is double.MaxValue.
        /// </summary>
        private static double GetDistanceFromCenter(Vector3 center, params Vector3[] portPositions)
        {
            // We must compute the third coordinate minimum distance from centre, so that the dimension is not too close
            BoundingBox.FromPoints(portPositions);

            double minDist = double.MaxValue;
            foreach (Vector3 v in portPositions)
            {
                int maxCoord = v.AbsMinComponentIndex;
                for (int i = 0; i < 3; ++i)
                {
                    if (i == maxCoord)
                        continue;

                    double diff = Math.Abs(center[i] - v[i]);
                    if (0.0 < diff && diff < minDist)
                        minDist = diff;
                }
            }

            return minDist;
        }

        /// <summary>
        /// Returns a zero vector with two components set. For example, (0, 2.5, 2, 1.0) gives (2.5,
        /// 0, 1.0). If both indices are the same, the second value wins.
        /// </summary>
        private static Vector3 CreateVector(int firstValueIndex, double firstValue, int secondValueIndex, double secondValue)
        {
            Vector3 point = Vector3.Zero;
            point[firstValueIndex] = firstValue;
            point[secondValueIndex] = secondValue;
            return point;
        }

        /// <summary>
        /// Makes the first and last segments of the polyline axis-aligned by inserting corner
        /// points. The list needs at least two points. For example, with points (0,0,0) and (2,3,0)
        /// and input index 1, the corner (0,3,0) is inserted at index 1.
        /// </summary>
        private static void TryAddCorners(IList<Vector3> points, int inputTestedCoordinateIndex, int outputTestedCoordinateIndex)
        {
            Vector3 p0Point = points[0];
            Vector3 p1Point = points[1];
            if (p0Point[inputTestedCoordinateIndex] != p1Point[inputTestedCoordinateIndex])
            {
                Vector3 firstPoint = p0Point;
                firstPoint[inputTestedCoordinateIndex] = p1Point[inputTestedCoordinateIndex];
                points.Insert(1, firstPoint);
            }

            // The last two points are read after any insertion at the start. With a two-point
            // list, p2Point is therefore the corner that was just inserted.
            Vector3 p2Point = points[points.Count - 2];
            Vector3 p3Point = points[points.Count - 1];
            if (p2Point[outputTestedCoordinateIndex] != p3Point[outputTestedCoordinateIndex])
            {
                Vector3 lastPoint = p3Point;
                lastPoint[outputTestedCoordinateIndex] = p2Point[outputTestedCoordinateIndex];
                points.Insert(points.Count - 1, lastPoint);
            }
        }

        /// <summary>
        /// Breaks the link in both directions between a regulator and the product it regulates, and
        /// clears the regulator's per-context state values. A null regulator is ignored.
        /// </summary>
        internal static void UnsetRegulatedProduct(Product regulator)
        {
            if (regulator == null)
                return;

            ISpecificationBase spec = regulator.Specification as ISpecificationBase;
            // The regulated product is read before the link is cleared, so its back reference to
            // the regulator can still be reset afterwards.
            Product oldProduct = spec.RegulatedProduct;
            spec.ClearStateValueForEachContext();
            spec.RegulatedProduct = null;

            if (oldProduct != null && oldProduct.Specification is ISpecificationWithRegulator oldProductSpec)
                oldProductSpec.Regulator = null;
        }

        /// <summary>
        /// Clears the damper's actuator only if the actuator's container is a damper and that
        /// damper holds this exact actuator. In any other case nothing changes.
        /// </summary>
        internal static void UnsetActuatorFromDamper(Product actuator)
        {
            if (!(actuator?.Container?.Specification is Damper.Specification damperSpec))
                return;

            if (damperSpec.Actuator == actuator)
                damperSpec.Actuator = null;
        }

        /// <summary>
        /// Clears every state-property value stored under a non-default context. These are
        /// properties whose names begin with the state property name followed by "@".
        /// ClearValueFast is used when fast is true, ClearValue otherwise.
        /// </summary>
        public static void ClearStateValueForEachContext(this ISpecification specification, bool fast = false)
        {
            string stateString = LorsaRa.Physics.Flows.Helper.StateProperty.Name + "@";

            // The property list is copied to an array first, so the loop walks a fixed list while
            // values are being cleared.
            var properties = specification.DP.Properties.ToArray();
            foreach (var property in properties)
            {
                if (property.HasDefaultContext)
                    continue;
                if (!property.Name.StartsWith(stateString))
                    continue;
                if (fast)
                    specification.DP.ClearValueFast(property);
                else
                    specification.DP.ClearValue(property);
            }
        }

        /// <summary>
        /// Indicates whether this specification contains a regulator.
        /// </summary>
        public static bool ContainsRegulator(this Units.Specification specification, out RegulatorPlacement placement)
        {
            // A regulator with a Universal specification counts as no regulator. In that case, and
            // when there is no regulator, the method returns false with placement D.
            var regulatorSpecification = specification.Regulator?.Specification;

            if (regulatorSpecification != null && regulatorSpecification is Universal.Specification == false)
            {
                placement = regulatorSpecification.Value<RegulatorPlacement>(RegulatorPlacementProperty);
                return true;
            }

            placement = RegulatorPlacement.D;
            return false;
        }

        public static void AddFeetNode(this GroupNode<Vector3> node, ISceneNode<Vector3> feetNode)
        {
            // The node is tagged with FeetGroup before it is added. MainBoxBoundingBox then leaves
            // it out unless includeFeets is set.
            SetBoundingBoxDimesionsGroup(feetNode, FeetGroup);
            node.Children.Add(feetNode);
        }

        /// <summary>
        /// Reads "width x height x depth" and scales each part by 0.001. For example,
        /// "1200x800x600" gives width 1.2, height 0.8 and depth 0.6, passed to Size3 in height,
        /// width, depth order. Parsing uses the current culture, and a text with fewer than three
        /// parts throws.
        /// </summary>
        public static Size3 ParseTransportModuleSize(string sizeText)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(sizeText, "size");

            string[] splited = sizeText.Split('x');
            double height = double.Parse(splited[1]) * 0.001;
            double width = double.Parse(splited[0]) * 0.001;
            double depth = double.Parse(splited[2]) * 0.001;
            return new Size3(height, width, depth);
        }

        public static TransportModuleData CreateModuleData(string size, double weight)
        {
            return new TransportModuleData(ParseTransportModuleSize(size), weight);
        }

        /// <summary>
        /// Fills in the power in W, the temperature rise and the water volume flow needed to heat
        /// air from the input temperature to the requested temperature. It returns early, changing
        /// nothing, when the requested temperature is above the output temperature.
        /// </summary>
        public static void ComputeImmediatePower(
            ref double power, // W
            double airVolumeFlow,
            double requestedTemperature,
            double airInputTemperature,
            double airOutputTemperature,
            ref double temperatureGradient,
            ref double waterVolumeFlow,
            double waterTemperatureDifference)
        {
            const double airDensity = 1.21; //kg/m^3
            const double airSpecificHeatCapacity = 1.01; //kJ/kg/°C
            const double waterSpecificHeatCapacity = 4.182; //kJ/kg/°C

            if (requestedTemperature > airOutputTemperature)
                return;

            if (requestedTemperature > airInputTemperature)
            {
                temperatureGradient = requestedTemperature - airInputTemperature;
                // For example, a flow of 1, a 10 °C rise and a water difference of 10 give 1 ×
                // 1.01 × 1.21 × 10 = 12.221 kW. Power becomes 12221 W, and the water flow is
                // 12.221 / (4.182 × 10) / 1000 ≈ 0.000292.
                double powerToGenerateInKW = power = airVolumeFlow * airSpecificHeatCapacity * airDensity * (requestedTemperature - airInputTemperature);
                power = powerToGenerateInKW * 1000;
                // The absolute value makes the water temperature difference count the same whether
                // it is given as a rise or a drop.
                waterVolumeFlow = ((powerToGenerateInKW) / (waterSpecificHeatCapacity * Math.Abs(waterTemperatureDifference))) / 1000;
            }
            else
                power = waterVolumeFlow = 0.0;
        }

        /// <summary>
        /// The circuit count is clamped to 1 or 2 before it goes into the name. For example, 5
        /// circuits under culture 1031 give "2_Circuit_WITH_MOV_DE.jpg". Only culture 1033 gets a
        /// .png file, and cultures other than 1033 and 1031 get the name with no language suffix.
        /// </summary>
        public static string CondensationUnitSchemeFileName(int directEvaporatorNumberOfCircuits)
        {
            // this method is for schemes of coolers with MOV
            if(directEvaporatorNumberOfCircuits < 1)
                directEvaporatorNumberOfCircuits = 1;
            else if (directEvaporatorNumberOfCircuits > 2)
                directEvaporatorNumberOfCircuits = 2;

            if(CultureInfo.CurrentCulture.LCID == 1033) //English (United States)
                return $"{directEvaporatorNumberOfCircuits}_Circuit_WITH_MOV_EN.png";
            else if(CultureInfo.CurrentCulture.LCID == 1031) //German
                return $"{directEvaporatorNumberOfCircuits}_Circuit_WITH_MOV_DE.jpg";

            return $"{directEvaporatorNumberOfCircuits}_Circuit_WITH_MOV.jpg";
        }

        /// <summary>
        /// Unlinks the valve from its regulated product the same way UnsetRegulatedProduct does. It
        /// then removes the valve from the nearest enclosing universal compound. Null products and
        /// non-ISpecificationBase specifications are ignored.
        /// </summary>
        internal static void UnsetWaterMixingValve(Product waterMixingValve)
        {
            if (waterMixingValve == null)
                return;

            var waterMixingValveSpec = waterMixingValve.Specification as ISpecificationBase;
            if (waterMixingValveSpec == null)
                return;

            var oldProduct = waterMixingValveSpec.RegulatedProduct;
            waterMixingValveSpec.ClearStateValueForEachContext();
            waterMixingValveSpec.RegulatedProduct = null;

            if (oldProduct != null && oldProduct.Specification is ISpecificationWithRegulator)
                (oldProduct.Specification as ISpecificationWithRegulator).Regulator = null;

            // now remove the valve from the enclosing compound specification
            var parent = waterMixingValve.Container;
            // Walks up the containers until one has a UniversalCompoundSpecification. If none is
            // found, the valve stays where it is.
            while (parent != null && parent.Specification is UniversalCompoundSpecification == false)
                parent = parent.Container;
            if (parent != null)
                (parent.Specification as UniversalCompoundSpecification).RemoveComponent(waterMixingValve);
        }

        /// <summary>
        /// Grows a box from every descendant tagged BoundingBoxGroup, and from feet too when
        /// includeFeets is true. Each descendant is measured with its own transformation.
        /// </summary>
        public static IBoundingBox<Vector3> MainBoxBoundingBox(ISceneNode<Vector3> node, bool includeFeets = false)
        {
            if (node == null)
                return null;

            Vector3 min = Vector3.NaN;
            Vector3 max = Vector3.NaN;

            foreach (var child in node.AllChildren())
            {
                string bblabel = child.BoundingBoxDimesionsGroup();
                if (bblabel == BoundingBoxGroup || (includeFeets && bblabel == FeetGroup))
                    child.GrowBoundingBox(ref min, ref max, true, true, child.Transformation);
            }

            // Min stays NaN when no child grew the box, for example when no child carries the
            // tags, so the result is null.
            if (min.IsNaN())
                return null;

            return BoundingBox.FromCorners(min, max);
        }

        /// <summary>
        /// The null from a missing or empty box passes through as null corners.
        /// </summary>
        public static Vector3[] MainBoxCorners(ISceneNode<Vector3> node)
        {
            return MainBoxBoundingBox(node, false)?.Corners;
        }
    }
}
