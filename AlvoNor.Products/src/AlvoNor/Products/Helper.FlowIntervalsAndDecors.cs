/*
 * Holds static helpers for flow products. CreateCharacteristic samples a pressure characteristic
 * over volume flow, tuning its step until it has a usable number of samples, then stores the
 * samples, scaled to [0, 1], in a graph characteristic with linear axis mappings. Two extension
 * methods read and write a product's recuperator type under one property key. Two factories build
 * default flow intervals that bound temperature and volume flow. The remaining methods build 2D
 * symbol lead lines and 3D box geometry as scene nodes; the rectangle generators add their results
 * straight to the node passed in.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Intervals;
using LorsaRa.Physics.Materials.Intervals;
using LorsaRa.Products;
using Line = LorsaRa.Math.LinearAlgebra.Geometry.D2.Line;
using Polygon = LorsaRa.Math.LinearAlgebra.Geometry.D3.Polygon;
using Rectangle = LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle;

namespace AlvoNor.Products;

public static partial class Helper
{
    /// <summary>
    /// Generates pressure characteristics for the device.
    /// </summary>
    /// <param name="pressureCharacteristic">Pressure characteristic source as function.</param>
    /// <param name="maximalVolumeFlow">Maximal volume flow for which the graph is generated.</param>
    /// <param name="minVolumeFlow">(OUT) Resulting minimal volume flow of the generated characteristic.</param>
    /// <param name="maxVolumeFlow">(OUT) Resulting maximal volume flow of the generated characteristic.</param>
    /// <returns>Generated characteristic.</returns>
    private static IVolumeFlowDependantCharacteristic CreateCharacteristic(IVolumeFlowDependantCharacteristic pressureCharacteristic, double maximalVolumeFlow, out double minVolumeFlow, out double maxVolumeFlow)
    {
        // Both outputs are set up front so they are defined even when the method returns null.
        minVolumeFlow = maxVolumeFlow = 0.0;
        double startVolumeFlow = 0.0;
        // Starting sampling step; the outer loop halves or doubles it to tune how many samples are
        // taken.
        double step = 0.013888888888888888;
        VolumeFlowDependantGraphCharacteristic graphCharacteristic;
        List<Vector2> points;
        double maxPressureGradient;
        
        // Each pass resamples with the current step. startVolumeFlow and maximalVolumeFlow are not
        // reset between passes, so after a pass narrows them, later passes start at the first
        // non-zero flow and end at the last one.
        while (true)
        {
            graphCharacteristic = VolumeFlowDependantGraphCharacteristic.CreateInitialized();
            points = new List<Vector2>();

            // Holds the most negative gradient seen in this pass; it stays 0 when no gradient is
            // negative.
            maxPressureGradient = 0.0;
            bool foundMinVolumeFlow = false;
            double currentVolumeFlow = startVolumeFlow;

            while (currentVolumeFlow <= maximalVolumeFlow)
            {
                // Flows at or above 500 end sampling at the last sample below that limit, so the
                // loop never walks past it.
                if (currentVolumeFlow >= 500)
                {
                    maximalVolumeFlow = currentVolumeFlow - step;
                    break;
                }

                // The gradient is read for a length of 1.0 at the current flow.
                double pressureGradient = pressureCharacteristic.VolumeFlowToPressureGradient(1.0, currentVolumeFlow);

                //It's necessary to generated also extrapolated points, that the flow chart is not "cut".
                //Otherwise, the flow chart will not be consistent with the true calculations.

                //Finding of first non zero pressure gradient for all length side.
                if (pressureGradient != 0.0)
                {
                    // Only the first non-zero sample moves the start; in the same pass, zero
                    // samples before it are still added to points.
                    if (!foundMinVolumeFlow)
                    {
                        foundMinVolumeFlow = true;
                        startVolumeFlow = currentVolumeFlow;
                    }
                }
                //Stopping at the first zero pressure gradient after the non zero ones.
                else
                {
                    if (foundMinVolumeFlow)
                    {
                        // Example with step s: if the first non-zero gradient is at 2s and the
                        // first zero after it is at 12s, the start becomes 2s, the end becomes
                        // 11s, and points holds the 12 samples from 0 to 11s.
                        maximalVolumeFlow = currentVolumeFlow - step;
                        break;
                    }
                }

                //Make big enough for spline interpolation.
                if (pressureGradient < maxPressureGradient)
                    maxPressureGradient = pressureGradient;

                // Samples are kept in the graph's own axis units, converted from SI cubic metres
                // per second and pascals.
                double xData = LorsaRa.Common.Qualities.Helper.Convert(currentVolumeFlow, LorsaRa.Common.Qualities.SI.Derived.CubicMeterPerSecond, graphCharacteristic.XAxisQuality);
                double yData = LorsaRa.Common.Qualities.Helper.Convert(pressureGradient, LorsaRa.Common.Qualities.SI.Derived.PascalDifference, graphCharacteristic.YAxisQuality);

                points.Add(new Vector2(xData, yData));

                currentVolumeFlow += step;
            }

            //Need about 20 points.
            if (!foundMinVolumeFlow || points.Count < 10)
            {
                // Too few samples means the step is halved. From the starting step, one halving
                // lands exactly on the limit and is allowed; a second halving drops below it and
                // returns null. A pass with 10 to 35 samples is accepted, and more than 35 doubles
                // the step.
                step /= 2.0;

                //Not enough volume flow range to find better step.
                if (step < 0.006944444444444444)
                    return null;
            }
            else if (points.Count <= 35)
                break;
            else
                step *= 2.0;
        }

        // The closed range runs from the first non-zero flow to the last kept flow, still in SI
        // units at this point.
        Interval<double> range = new Interval<double>(startVolumeFlow, true, maximalVolumeFlow, true);

        // Both ends are converted to X axis units so they match the stored X values of the
        // samples.
        range.ToValue = LorsaRa.Common.Qualities.Helper.Convert(range.ToValue, LorsaRa.Common.Qualities.SI.Derived.CubicMeterPerSecond, graphCharacteristic.XAxisQuality);
        range.FromValue = LorsaRa.Common.Qualities.Helper.Convert(range.FromValue, LorsaRa.Common.Qualities.SI.Derived.CubicMeterPerSecond, graphCharacteristic.XAxisQuality);

        // The outputs stay in SI units, unlike range.
        minVolumeFlow = startVolumeFlow;
        maxVolumeFlow = maximalVolumeFlow;

        //Round up to nearest 5 Pa.
        maxPressureGradient -= maxPressureGradient % 5.0;

        // Just above, C# % keeps the sign of the dividend, so a negative value moves toward zero:
        // -23 % 5 is -3, and -23 becomes -20. The page's upper flow is the kept maximum multiplied
        // by 3600.
        graphCharacteristic.Page = graphCharacteristic.CreatePage(maximalVolumeFlow * 3600, 0,
            0, maxPressureGradient);

        // The pressure-gradient Y axis maps maxPressureGradient to 0 and 0 to 1.
        graphCharacteristic.Graph.YAxes[LorsaRa.Physics.Flows.Characteristics.Helper.PressureGradientAxisKey] =
            new LorsaRa.Math.Axis(new LinearSplineInterpolation(new Vector2(maxPressureGradient, 0), new Vector2(0, 1)),
                new Interval<double>(0, true, maxPressureGradient, true, true));

        //Axis x for volume flow.
        graphCharacteristic.XAxis.Function = new LinearSplineInterpolation(new Vector2(range.FromValue, 0), new Vector2(range.ToValue, 1));
        // The X axis maps the converted range linearly onto [0, 1], and its inverse range is that
        // unit interval.
        graphCharacteristic.XAxis.Range = range;
        graphCharacteristic.XAxis.InverseRange = new DoubleInterval(0, true, 1, true);


        //Now need to scale X axis and Y axis values to [0, 1]
        double yMax = points.Select(p => p.X2).Max() * 1.1;

        //Axis y for pressure drop.
        graphCharacteristic.YAxis.Function = new LinearSplineInterpolation(new Vector2(maxPressureGradient, 0), new Vector2(yMax, 1));
        // The Y axis runs from maxPressureGradient to 10% past the largest stored Y value; for
        // example, a largest value of 40 gives 44.
        graphCharacteristic.YAxis.Range = new Interval<double>(maxPressureGradient, true, yMax, true);
        graphCharacteristic.YAxis.InverseRange = new DoubleInterval(0, true, 1, true);

        // Each sample is scaled in place with the same ranges the axes use. For example, with an X
        // range of 2 to 12, an X value of 7 becomes 0.5.
        for (int i = points.Count - 1; i >= 0; i--)
        {
            Vector2 p = points[i];

            double x = (p.X1 - range.FromValue) / range.Length();
            double y = (p.X2 - graphCharacteristic.YAxis.Range.FromValue) / graphCharacteristic.YAxis.Range.Length();

            // NaN appears, for example, as 0/0 when a range has zero length and a sample sits on
            // its start; a plain Exception is then thrown.
            if (double.IsNaN(x) || double.IsNaN(y))
                throw new Exception();

            points[i] = new Vector2(x, y);
        }

        // All scaled samples form one linear spline with extrapolation switched off, and it is
        // added to the spline set with weight 1.0.
        LinearSplineInterpolation item = new LinearSplineInterpolation(points);

        item.AllowExtrapolation = false;

        graphCharacteristic.SplineSetInterpolation.Items.Add(new SplineSetItem(item, 1.0));

        return graphCharacteristic;
    }

    /// <summary>
    /// Gets recuperator type.
    /// </summary>
    /// <param name="p">This <see cref="Product"/>.</param>
    /// <returns>Recuperator type.</returns>
    public static LorsaRa.Products.HVAC.Components.Recuperator.Type RecuperatorType(this Product p)
    {
        // Reads the value stored under RecuperatorTypeProperty, the same key SetRecuperatorType
        // writes, so the two round-trip.
        return p.Value<LorsaRa.Products.HVAC.Components.Recuperator.Type>(RecuperatorTypeProperty);
    }

    /// <summary>
    /// Sets recuperator type.
    /// </summary>
    /// <param name="p">This <see cref="Product"/>.</param>
    /// <param name="recuperatorType">Recuperator type.</param>
    public static void SetRecuperatorType(this Product p, LorsaRa.Products.HVAC.Components.Recuperator.Type recuperatorType)
    {
        p.SetValue(RecuperatorTypeProperty, recuperatorType);
    }

    /// <summary>
    /// Create air flow interval.
    /// </summary>
    /// <param name="maxVolumeFlow">Maximal volume flow.</param>
    /// <param name="maxTemperature">Maximal temperature.</param>
    /// <returns>Initialized flow interval.</returns>
    public static IFlowInterval CreateDefaultAirFlowInterval(double maxVolumeFlow = 5.0,
        double maxTemperature = 348.15)
    {
        // A closed temperature containment [0, maxTemperature] goes into a material interval, the
        // flow interval wraps that material interval, and a closed volume-flow containment [0,
        // maxVolumeFlow] is added as the flow interval's own child.
        var maxTemperatureInterval = LorsaRa.Physics.Materials.Intervals.Helper.ToMaterialContainment(LorsaRa.Physics.Flows.Helper.TemperatureProperty,
            new Interval<double>(0, true, maxTemperature, true));

        var materialInterval = new MaterialInterval();

        materialInterval.Children.Add(maxTemperatureInterval);

        var flowInterval = new FlowInterval(materialInterval);

        flowInterval.Children.Add(LorsaRa.Physics.Flows.Intervals.Helper.ToFlowContainment(LorsaRa.Physics.Flows.Helper.VolumeFlowProperty,
            new Interval<double>(0, true, maxVolumeFlow, true)));

        return flowInterval;
    }

    /// <summary>
    /// Create watter flow interval.
    /// </summary>
    /// <returns>Initialized flow interval.</returns>
    public static IFlowInterval CreateDefaultWatterFlowInterval()
    {
        // Has the same structure as the air interval, but its bounds are fixed at 473.15 for
        // temperature and 10 for volume flow, with no parameters.
        var maxTemperatureInterval = LorsaRa.Physics.Materials.Intervals.Helper.ToMaterialContainment(LorsaRa.Physics.Flows.Helper.TemperatureProperty,
            new Interval<double>(0, true, 473.15, true));

        var materialInterval = new MaterialInterval();

        materialInterval.Children.Add(maxTemperatureInterval);

        var flowInterval = new FlowInterval(materialInterval);

        flowInterval.Children.Add(LorsaRa.Physics.Flows.Intervals.Helper.ToFlowContainment(LorsaRa.Physics.Flows.Helper.VolumeFlowProperty,
            new Interval<double>(0, true, 10, true)));

        return flowInterval;
    }

    /// <summary>
    /// Draws two lead lines on y = 0: one from the left port to innerLeftOffset and one from
    /// innerRightOffset to the right port. The gap between the two offsets is left for the symbol
    /// body.
    /// </summary>
    public static ISceneNode<Vector2> CreateSymbolBorderNode(double innerLeftOffset, double innerRightOffset)
    {
        LorsaRa.Modelling.Scene.Nodes.D2.GroupNode node = new LorsaRa.Modelling.Scene.Nodes.D2.GroupNode();

        node.Children.Add(new Line(SymbolLeftPortPosition, new Vector2(innerLeftOffset, 0)).Node2D());
        node.Children.Add(new Line(new Vector2(innerRightOffset, 0), SymbolRightPortPosition).Node2D());

        return node;
    }

    /// <summary>
    /// Draws four horizontal stubs, one per port. Each stub keeps its port's X2 and runs to
    /// innerLeftOffset or innerRightOffset.
    /// </summary>
    public static ISceneNode<Vector2> CreateDoubleSymbolBorderNode(double innerLeftOffset, double innerRightOffset)
    {
        LorsaRa.Modelling.Scene.Nodes.D2.GroupNode node = new LorsaRa.Modelling.Scene.Nodes.D2.GroupNode();

        node.Children.Add(new Line(DoubleSymbolTopLeftPortPosition, new Vector2(innerLeftOffset, DoubleSymbolTopLeftPortPosition.X2)).Node2D());
        node.Children.Add(new Line(DoubleSymbolBottomLeftPortPosition, new Vector2(innerLeftOffset, DoubleSymbolBottomLeftPortPosition.X2)).Node2D());

        node.Children.Add(new Line(new Vector2(innerRightOffset, DoubleSymbolTopRightPortPosition.X2), DoubleSymbolTopRightPortPosition).Node2D());
        node.Children.Add(new Line(new Vector2(innerRightOffset, DoubleSymbolBottomRightPortPosition.X2), DoubleSymbolBottomRightPortPosition).Node2D());

        return node;
    }

    /// <summary>
    /// The front face sits at z = +halfSize1.Depth and is sized by halfSize1; the back face sits at
    /// z = -halfSize1.Depth and is sized by halfSize2. Only the four side polygons are built, so
    /// both faces stay open, and the sides slope when the two sizes differ.
    /// </summary>
    public static ISceneNode<Vector3> CreateOpenBoxNode(Size3 halfSize1, Size2 halfSize2)
    {
        Vector3 leftTopFront = new Vector3(-halfSize1.Width, -halfSize1.Height, halfSize1.Depth);
        Vector3 rightTopFront = new Vector3(halfSize1.Width, -halfSize1.Height, halfSize1.Depth);
        Vector3 rightDownFront = new Vector3(halfSize1.Width, halfSize1.Height, halfSize1.Depth);
        Vector3 leftDownFront = new Vector3(-halfSize1.Width, halfSize1.Height, halfSize1.Depth);

        Vector3 leftTopBack = new Vector3(-halfSize2.Width, -halfSize2.Height, -halfSize1.Depth);
        Vector3 rightTopBack = new Vector3(halfSize2.Width, -halfSize2.Height, -halfSize1.Depth);
        Vector3 rightDownBack = new Vector3(halfSize2.Width, halfSize2.Height, -halfSize1.Depth);
        Vector3 leftDownBack = new Vector3(-halfSize2.Width, halfSize2.Height, -halfSize1.Depth);

        Polygon topConnectionBlade = new Polygon(leftTopFront, leftTopBack, rightTopBack, rightTopFront);
        Polygon bottomConnectionBlade = new Polygon(leftDownFront, rightDownFront, rightDownBack, leftDownBack);
        Polygon leftConnectionBlade = new Polygon(leftTopBack, leftTopFront, leftDownFront, leftDownBack);
        Polygon rightConnectionBlade = new Polygon(rightTopFront, rightTopBack, rightDownBack, rightDownFront);

        return new LorsaRa.Modelling.Scene.Nodes.D3.GroupNode(topConnectionBlade.Node3D(), bottomConnectionBlade.Node3D(), leftConnectionBlade.Node3D(), rightConnectionBlade.Node3D());
    }

    public static void GenerateRectanglesFrontBack(double width, double height, double depth, ISceneNode<Vector3> node, CurveMaterial<Vector3> grayMaterial, int count = 2)
    {
        // Each rectangle fills one row minus 0.1 in both directions. For example, width 1, height
        // 2 and count 2 give rectangles 0.9 by 0.9.
        Rectangle rectangle =
            new Rectangle(width - 0.1, height / count - 0.1, OriginLocation.CenterCenter, GeometryWithBorderModes.NoneNone, null)
            {
                Mode = GeometryWithBorderModes.FilledNone
            };
        // -1 places a set on the back face and +1 on the front face, at z = ±depth / 2.
        int[] sides = { -1, 1 };

        double step = height / count;

        foreach (int side in sides)
        {
            double heightOffset = 0;

            // These starts centre the rows: count 2 gives centres at -h/4 and +h/4, and count 3
            // gives -h/3, 0 and +h/3. Any other count starts at 0 and stacks the rows upward from
            // the centre.
            if (count == 2)
                heightOffset = -height / 4;
            else if (count == 3)
                heightOffset = -height / count;

            for (int i = 0; i < count; i++)
            {
                LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<Rectangle> frontRect = rectangle.Node3D(grayMaterial);
                frontRect.Transform(MatrixD3.Translation(0, heightOffset, side * depth / 2));

                node.Children.Add(frontRect);

                heightOffset += step;
            }
        }
    }

    /// <summary>
    /// Mirrors GenerateRectanglesFrontBack for the left and right faces at x = ±width / 2. Here
    /// heightOffset holds the z position along the depth, and the rows are split across depth, not
    /// height.
    /// </summary>
    public static void GenerateRectanglesLeftRight(double width, double height, double depth, ISceneNode<Vector3> node, CurveMaterial<Vector3> grayMaterial, int count, double padding = 0.1)
    {
        Rectangle rectangle = new Rectangle(depth / count - padding, height - padding, OriginLocation.CenterCenter, GeometryWithBorderModes.NoneNone, null)
            {
                Mode = GeometryWithBorderModes.FilledNone
            };

        int[] sides = { -1, 1 };

        double step = depth / count;

        foreach (int side in sides)
        {
            double heightOffset = 0;

            if (count == 2)
                heightOffset = -depth / 4;
            else if (count == 3)
                heightOffset = -depth / count;

            for (int i = 0; i < count; i++)
            {
                LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<Rectangle> frontRect = rectangle.Node3D(grayMaterial);

                // The quarter turn about E2 turns the rectangle toward the side plane, so its
                // depth / count extent lies along z.
                frontRect.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2));
                frontRect.Transform(MatrixD3.Translation(side * width / 2, 0, heightOffset));

                node.Children.Add(frontRect);

                heightOffset += step;
            }
        }
    }
}
