/*
 * Extension and static helpers for recuperator units and their parts. The first group keeps the
 * bypass and air-mixing/circulation actuators on the unit's Data in line with the unit's flags:
 * each actuator is kept, replaced or cleared. Other helpers read and write revolution control on
 * regulator specifications and append type-code suffixes to a StringBuilder. Geometry helpers
 * build flange and open-box shapes. The branch-line generators turn each PortData into a position
 * and direction via PortOrientation, compute polyline points, and hand them to the scene node
 * through the Set*BranchLinePoints calls. The Ensure methods read HasAirMixing, HasCirculation and
 * RecuperatorHasBypass, so those must be set before the Ensure methods are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Electrical.Components.Actuator;
using RecuperatorUnitSpecification = LorsaRa.Products.HVAC.Units.Recuperator.Specification;
using RecuperatorData = LorsaRa.Products.HVAC.Units.Recuperator.Data;
using BoundingBox = LorsaRa.Math.LinearAlgebra.Geometry.D3.BoundingBox;


using LorsaRa.Products.Specifications;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.Electrical.Components;
using LorsaRa.Physics;
using Data = LorsaRa.Products.HVAC.Units.Recuperator.Data;

namespace AlvoNor.Products
{
    public static partial class Helper
    {
        /// <summary>
        /// An existing bypass actuator is kept only if IsValidBypassActuator accepts its
        /// specification. Otherwise the first actuator product in DataSource query order that
        /// passes the same test is taken. When nothing matches, the slot is cleared. A unit without
        /// Data is left untouched.
        /// </summary>
        public static void EnsureBypassActuator(this LorsaRa.Products.HVAC.Units.Recuperator.Specification recuperatorUnitSpecification)
        {
            RecuperatorData data = recuperatorUnitSpecification.Data;
            if (data == null)
                return;
            
            if (recuperatorUnitSpecification.RecuperatorHasBypass)
            {
                // `as` yields null when the stored product's specification is not an actuator
                // specification, and that null is what IsValidBypassActuator receives.
                var spec = data.BypassActuator?.Specification as LorsaRa.Products.Electrical.Components.Actuator.Specification;
                if (data.BypassActuator == null || !recuperatorUnitSpecification.IsValidBypassActuator(spec))
                {
                    // With DataSource null the `?.` chain gives null, so the slot falls through to
                    // being cleared below.
                    var actuator = DataSource?.Query<Product>().FirstOrDefault(p => p.Specification is LorsaRa.Products.Electrical.Components.Actuator.Specification 
                                                                                    && recuperatorUnitSpecification.IsValidBypassActuator(p.Specification as LorsaRa.Products.Electrical.Components.Actuator.Specification));
                    if (actuator != null)
                    {
                        // The price-list flag and the name below are applied to the object Clone
                        // returns, not to the queried product instance itself.
                        actuator = actuator.Clone();
                        SetClearPriceListKey(actuator, true);
                        actuator.Name = new ResourceValue<string>("BypassActuator");
                        recuperatorUnitSpecification.Data.BypassActuator = actuator;
                    }
                    else
                    {
                        recuperatorUnitSpecification.Data.BypassActuator = null;
                    }
                }
            }
            else
            {
                data.BypassActuator = null;
            }

            // Air mixing and circulation share one actuator slot. When both HasAirMixing and
            // HasCirculation are true, HasAirMixing is tested first, so the name is
            // MixingActuator.
            if(recuperatorUnitSpecification.HasAirMixing() || recuperatorUnitSpecification.HasCirculation()) {
                var spec = data.AirMixingActuator?.Specification as LorsaRa.Products.Electrical.Components.Actuator.Specification;
                if (data.AirMixingActuator == null || !recuperatorUnitSpecification.IsValidAirMixingActuator(spec))
                {
                    var actuator = DataSource?.Query<Product>().FirstOrDefault(p => p.Specification is LorsaRa.Products.Electrical.Components.Actuator.Specification
                                                                                    && recuperatorUnitSpecification.IsValidAirMixingActuator(p.Specification as LorsaRa.Products.Electrical.Components.Actuator.Specification));
                    if (actuator != null)
                    {
                        actuator = actuator.Clone();
                        SetClearPriceListKey(actuator, true);
                        actuator.Name = recuperatorUnitSpecification.HasAirMixing() ? new ResourceValue<string>("MixingActuator") : new ResourceValue<string>("CirculationActuator");
                        recuperatorUnitSpecification.Data.AirMixingActuator = actuator;
                    }
                    else
                    {
                        recuperatorUnitSpecification.Data.AirMixingActuator = null;
                    }
                }
                else
                {
                    // A valid actuator is kept but renamed, so switching between mixing and
                    // circulation only changes the name. A kept bypass actuator is not renamed.
                    data.AirMixingActuator.Name = recuperatorUnitSpecification.HasAirMixing() ? new ResourceValue<string>("MixingActuator") : new ResourceValue<string>("CirculationActuator");
                }
            }
            else
            {
                data.AirMixingActuator = null;
            }
        }

        /// <summary>
        /// Unlike EnsureBypassActuator, this always builds fresh products around a new T: existing
        /// actuators are replaced without any DataSource lookup or validity check. actuatorType
        /// becomes each product's Type.
        /// </summary>
        public static void EnsureBypassAndAirMixingActuator<T>(this LorsaRa.Products.HVAC.Units.Recuperator.Specification recuperatorUnitSpecification, string actuatorType) where T : LorsaRa.Products.Electrical.Components.Actuator.Specification, new()
        {
            RecuperatorData data = recuperatorUnitSpecification.Data;
            if (data == null)
                return;
            
            if (recuperatorUnitSpecification.RecuperatorHasBypass)
            {
                var actuator = new Product() { Specification = new T() };
                actuator.Type = new MultiCulture<string>(actuatorType);
                SetClearPriceListKey(actuator, true);
                actuator.Name = new ResourceValue<string>("BypassActuator");
                recuperatorUnitSpecification.Data.BypassActuator = actuator;
            }
            else
            {
                data.BypassActuator = null;
            }

            if (recuperatorUnitSpecification.HasAirMixing() || recuperatorUnitSpecification.HasCirculation())
            {
                var actuator = new Product() { Specification = new T() };
                actuator.Type = new MultiCulture<string>(actuatorType);
                SetClearPriceListKey(actuator, true);
                actuator.Name = recuperatorUnitSpecification.HasAirMixing() ? new ResourceValue<string>("MixingActuator") : new ResourceValue<string>("CirculationActuator");
                recuperatorUnitSpecification.Data.AirMixingActuator = actuator;
            }
            else
            {
                data.AirMixingActuator = null;
            }
        }

        /// <summary>
        /// The regulator must be non-null and have a DIGIREG or MINIREG specification. Any other
        /// specification makes the MINIREG `as` cast null, and reading its property then throws.
        /// </summary>
        public static RevolutionControl GetRevolutionControl(Product regulator)
        {
            var specification = regulator.Specification;
            if (specification is AlvoNor.Products.G9.DIGIREG.Specification)
            {
                return (specification as AlvoNor.Products.G9.DIGIREG.Specification).RevolutionControlType;
            }
            else
            {
                return (specification as AlvoNor.Products.G9.MINIREG.Specification).RevolutionControlType;
            }
        }

        /// <summary>
        /// The same precondition as GetRevolutionControl applies: non-DIGIREG specifications are
        /// cast to MINIREG, and a failed cast throws on assignment.
        /// </summary>
        public static void SetRevolutionControl(Product product, RevolutionControl revolutionControl)
        {
            var specification = product.Specification;
            if (specification is AlvoNor.Products.G9.DIGIREG.Specification)
            {
                (specification as AlvoNor.Products.G9.DIGIREG.Specification).RevolutionControlType = revolutionControl;
            }
            else
            {
                (specification as AlvoNor.Products.G9.MINIREG.Specification).RevolutionControlType = revolutionControl;
            }
        }

        /// <summary>
        /// Only FanRegulator specifications match. On false the ref argument keeps whatever value
        /// the caller passed in.
        /// </summary>
        public static bool TryGetFanRevolutionControl(Product product, ref RevolutionControl revolutionControl)
        {
            var specification = product.Specification;
            switch (specification)
            {
                case AlvoNor.Products.G9.FanRegulator.Specification spec:
                    revolutionControl = spec.RevolutionControlType;
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// The suffix starts with a space so it can be appended straight after a type code. A null
        /// regulator gives null, as does any specification other than DIGIREG or MINIREG.
        /// </summary>
        public static string GetRegulationString(Product regulator)
        {
            if (regulator == null)
                return null;

            var specification = regulator.Specification;
            if (specification is AlvoNor.Products.G9.DIGIREG.Specification)
            {
                // A DIGIREG value outside these four cases leaves the switch and reaches the final
                // return null.
                switch ((specification as AlvoNor.Products.G9.DIGIREG.Specification).RevolutionControlType)
                {
                    case RevolutionControl.VAV:
                        return " DVAV";
                    case RevolutionControl.CAV:
                        return " DCAV";
                    case RevolutionControl.COP:
                        return " DCOP";
                    case RevolutionControl.MultiStateMotor:
                        return " D";
                }
            }
            else if (specification is AlvoNor.Products.G9.MINIREG.Specification)
            {
                // For MINIREG only VAV gets its own code; every other value maps to " M".
                if ((specification as AlvoNor.Products.G9.MINIREG.Specification).RevolutionControlType == RevolutionControl.VAV)
                {
                    return " MVAV";
                }
                else
                {
                    return " M";
                }
            }
            return null;
        }

        /// <summary>
        /// The value is read through the dynamic property UnitDesignProperty. Designs other than
        /// these three append nothing, so the builder is unchanged.
        /// </summary>
        public static void AddUnitDesignCode(this IHaveDynamicProperties specification, StringBuilder sb)
        {
            var unitDesign = specification.Value<UnitDesign>(UnitDesignProperty);
            if (unitDesign == UnitDesign.PoolDesign)
            {
                sb.Append(" SP");
            }
            else if (unitDesign == UnitDesign.LacqueredDesign)
            {
                sb.Append(" LAK");
            }
            else if (unitDesign == UnitDesign.SPMAG)
            {
                sb.Append(" SPMAG");
            }
        }

        /// <summary>
        /// The result is a rectangular frame: a plate widened by borderSize on every side, minus
        /// the inner opening. For example, inner 0.5×0.3, border 0.02 and thickness 0.01 give a
        /// 0.54×0.34×0.01 plate with a 0.5×0.3 cut. The cut box is twice as thick as the plate.
        /// </summary>
        public static IGeometry CreateFlangeNode(double innerWidth, double innerHeight, double borderSize, double thickness)
        {
            var box1 = new Cuboid(innerWidth + borderSize * 2, innerHeight + borderSize * 2, thickness);
            var box2 = new Cuboid(innerWidth, innerHeight, thickness * 2);
            return new CSGeometry(box1, box2, CSGOperation.Difference);
        }

        /// <summary>
        /// The default is false, not null, so the orientation is chosen from the size only when a
        /// caller passes null explicitly. In that case the box counts as horizontal when height
        /// exceeds depth.
        /// </summary>
        public static LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh CreateOpenBoxNode(Size3 halfSize, double flangeBorderSize = 0.02, bool? horizontal = false)
        {
            double width = halfSize.Depth;
            double height = halfSize.Height;
            if (!horizontal.HasValue)
            {
                horizontal = height > width;
            }
            // In a horizontal box height and depth trade roles. For example, depth 0.3 and height
            // 0.5 with horizontal null give horizontal true, width 0.5 and height 0.3. That yields
            // a tube 0.6 long, shifted by -0.3 along Z, with no rotation.
            if (horizontal.Value)
            {
                LorsaRa.Common.Helper.Swap(ref width, ref height);
            }
            var polygonMesh = LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.CreateRectangleTubeMesh(halfSize.Width, width, halfSize.Width, width, flangeBorderSize, flangeBorderSize, height * 2);
            polygonMesh.Transform(MatrixD3.Translation(0, 0, -height));
            // Non-horizontal tubes are turned a quarter turn about E1.
            if (!horizontal.Value)
                polygonMesh.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));
            return polygonMesh;
        }

        /// <summary>
        /// Only the two port positions are used, giving a single straight segment; the port
        /// directions are ignored.
        /// </summary>
        public static void SetBranchLinePoints(PortData inputPortData, PortData outputPortData, ISceneNode<Vector3> sceneNode)
        {
            var inputPortOrientation = PortOrientation(inputPortData);
            var input = inputPortOrientation.Position;
            var outputPortOrientation = PortOrientation(outputPortData);
            var output = outputPortOrientation.Position;
            var points = new[] { input, output };
            SetBranchLinePoints(sceneNode, points);
        }

        /// <summary>
        /// The inlet and outlet lines are routed around a square centred on the main box. Each line
        /// runs from a point just past its input port, through the square corners nearest each
        /// port, to a point just before its output port.
        /// </summary>
        public static void GenerateInletOutletBranchLinePoints(PortData inletInputPortData, PortData inletOutputPortData, 
            PortData exhaustInputPortData, PortData exhaustOutputPortData,
            ISceneNode<Vector3> sceneNode, bool addCirculationLine)
        {
            var inletInputPortOrientation = PortOrientation(inletInputPortData);
            var inletOutputPortOrientation = PortOrientation(inletOutputPortData);

            var exhaustInputPortOrientation = PortOrientation(exhaustInputPortData);
            var exhaustOutputPortOrientation = PortOrientation(exhaustOutputPortData);

            var mainBox = MainBoxBoundingBox(sceneNode);
            // Without a main-box bounding box nothing is set on the scene node, not even the inlet
            // or outlet line.
            if (mainBox == null)
                return;

            var boundingBox = BoundingBox.FromPoints(new[] { inletInputPortOrientation.Position,
                inletOutputPortOrientation.Position,
                exhaustInputPortOrientation.Position,
                exhaustOutputPortOrientation.Position});

            var center = mainBox.Position;
            var tempDist = GetDistanceFromCenter(center, inletInputPortOrientation.Position, inletOutputPortOrientation.Position, exhaustInputPortOrientation.Position, exhaustOutputPortOrientation.Position);

            var halfSize = boundingBox.HalfSize;
            // The axis indices 0, 1 and 2 sum to 3, so subtracting the largest and smallest
            // half-size axes leaves the third. For example, width 0 and height 2 give depth 1.
            // This only holds when the two indices differ.
            var width = halfSize.AbsMaxComponentIndex;
            var height = halfSize.AbsMinComponentIndex;
            var depth = 3 - (width + height);
            // The centre's coordinate on the flattest axis becomes the mean of the four ports on
            // that axis, so the corners lie at the ports' average level.
            center[height] = (inletInputPortOrientation.Position[height] + inletOutputPortOrientation.Position[height] + exhaustInputPortOrientation.Position[height] + exhaustOutputPortOrientation.Position[height]) / 4;

            // Each corner pairs the width and depth axis indices with one of the four sign
            // combinations of tempDist.
            var corners = new[]
            {
                center + CreateVector(width, tempDist, depth, tempDist),
                center + CreateVector(width, -tempDist, depth, tempDist),
                center + CreateVector(width, -tempDist, depth, -tempDist),
                center + CreateVector(width, tempDist, depth, -tempDist)
            };

            var inlet = new List<Vector3>();
            // The 0.1 offsets step outward along the input direction and back against the output
            // direction, so the line starts and ends clear of the port faces.
            inlet.Add(inletInputPortOrientation.Position + inletInputPortOrientation.Direction * 0.1);
            inlet.Add(corners.ClosestTo(inletInputPortOrientation.Position));
            inlet.Add(corners.ClosestTo(inletOutputPortOrientation.Position));
            inlet.Add(inletOutputPortOrientation.Position - inletOutputPortOrientation.Direction * 0.1);
            // TryAddCorners receives the dominant axis of each port direction together with the
            // four-point path.
            TryAddCorners(inlet, inletInputPortOrientation.Direction.AbsMaxComponentIndex, inletOutputPortOrientation.Direction.AbsMaxComponentIndex);

            SetInletBranchLinePoints(sceneNode, inlet.ToArray());

            var outlet = new List<Vector3>();
            outlet.Add(exhaustInputPortOrientation.Position + exhaustInputPortOrientation.Direction * 0.1);
            outlet.Add(corners.ClosestTo(exhaustInputPortOrientation.Position));
            outlet.Add(corners.ClosestTo(exhaustOutputPortOrientation.Position));
            outlet.Add(exhaustOutputPortOrientation.Position - exhaustOutputPortOrientation.Direction * 0.1);
            TryAddCorners(outlet, exhaustInputPortOrientation.Direction.AbsMaxComponentIndex, exhaustOutputPortOrientation.Direction.AbsMaxComponentIndex);

            SetOutletBranchLinePoints(sceneNode, outlet.ToArray());

            // The circulation line bridges from exhaust input to inlet output using offset, the
            // vector between them. It uses 10% of offset at the start, 80% across and 10% at the
            // end, which sum to the whole offset. For example, with offset (1,0,0) the x
            // coordinate goes 0.1, 0.1, 0.9, then reaches the end beside the inlet output.
            if (addCirculationLine)
            {
                var offset = inletOutputPortOrientation.Position - exhaustInputPortOrientation.Position;
                var circulation = new List<Vector3>();
                circulation.Add(exhaustInputPortOrientation.Position + exhaustInputPortOrientation.Direction * 0.1 + offset * 0.1);
                // The second point extends the path 1.5×tempDist along the exhaust input
                // direction.
                circulation.Add(circulation[0] + exhaustInputPortOrientation.Direction * tempDist * 1.5);
                circulation.Add(circulation[1] + offset * 0.8);
                circulation.Add(inletOutputPortOrientation.Position - inletOutputPortOrientation.Direction * 0.1 - offset * 0.1);
                
                SetCirculationBranchLinePoints(sceneNode, circulation.ToArray());
            }
        }

        public static void GenerateStraightInletOutletBranchLinePoints(PortData inletInputPortData, PortData inletOutputPortData,
            PortData exhaustInputPortData, PortData exhaustOutputPortData,
            ISceneNode<Vector3> sceneNode, bool addCirculationLine)
        {
            var inletInputPortOrientation = PortOrientation(inletInputPortData);
            var inletOutputPortOrientation = PortOrientation(inletOutputPortData);

            var exhaustInputPortOrientation = PortOrientation(exhaustInputPortData);
            var exhaustOutputPortOrientation = PortOrientation(exhaustOutputPortData);
            
            // Calculating direct lines.
            var outletTempVector = exhaustOutputPortOrientation.Position - exhaustInputPortOrientation.Position;
            var inletTempVector = inletOutputPortOrientation.Position - exhaustInputPortOrientation.Position;

            SetInletBranchLinePoints(sceneNode, inletInputPortOrientation.Position, inletOutputPortOrientation.Position);
            SetOutletBranchLinePoints(sceneNode, exhaustInputPortOrientation.Position, exhaustOutputPortOrientation.Position);

            // The circulation line is a three-sided rectangle whose side lengths are fractions of
            // the two port vectors. For example, with exhaust input at the origin, exhaust output
            // at (0,1,0) and inlet output at (2,0,0), the points are (0.2,0,0), (0.2,0.4,0),
            // (1.8,0.4,0) and (1.8,0,0).
            if (addCirculationLine)
            {
                var p1 = exhaustInputPortOrientation.Position + inletTempVector * 0.1;
                var p2 = p1 + outletTempVector * 0.4;
                var p3 = p2 + inletTempVector * 0.8;
                var p4 = p3 - outletTempVector * 0.4;
                
                SetCirculationBranchLinePoints(sceneNode, p1, p2, p3, p4);
            }
        }

        /// <summary>
        /// Both the inlet and outlet lines come from GenerateBranchLinePoints. The outlet gets
        /// maxDist - 0.1, so its outward leg is 0.1 shorter than the inlet's. The circulation shape
        /// depends on how the inlet output and exhaust input directions relate.
        /// </summary>
        public static void GenerateBranchLinePointsForTopFlanges(PortData inletInputPortData, PortData inletOutputPortData,
            PortData exhaustInputPortData, PortData exhaustOutputPortData,
            ISceneNode<Vector3> sceneNode, double maxDist, bool addCirculationLine)
        {
            var inletInputPortOrientation = PortOrientation(inletInputPortData);
            var inletOutputPortOrientation = PortOrientation(inletOutputPortData);
            var exhaustInputPortOrientation = PortOrientation(exhaustInputPortData);
            var exhaustOutputPortOrientation = PortOrientation(exhaustOutputPortData);

            var points = GenerateBranchLinePoints(inletInputPortOrientation.Position, inletInputPortOrientation.Direction,
                inletOutputPortOrientation.Position, inletOutputPortOrientation.Direction, true, maxDist);
            SetInletBranchLinePoints(sceneNode, points);

            points = GenerateBranchLinePoints(exhaustInputPortOrientation.Position, exhaustInputPortOrientation.Direction,
                exhaustOutputPortOrientation.Position, exhaustOutputPortOrientation.Direction, false, maxDist - 0.1);
            SetOutletBranchLinePoints(sceneNode, points);

            if (addCirculationLine)
            {
                // The ±1 tests with tolerance 0.001 assume unit-length directions, because the dot
                // product is not normalised here.
                var dot = inletOutputPortOrientation.Direction.DotProduct(exhaustInputPortOrientation.Direction);

                // Directions that point the same way get a single straight segment, each end
                // stepped 0.1 off its port.
                if (DoubleHelper.Equal(dot, 1, 0.001))
                {
                    var p1 = exhaustInputPortOrientation.Position - exhaustInputPortOrientation.Direction * 0.1;
                    var p2 = inletOutputPortOrientation.Position + inletOutputPortOrientation.Direction * 0.1;
                    SetCirculationBranchLinePoints(sceneNode, p1, p2);
                }
                else if (DoubleHelper.Equal(dot, -1, 0.001))
                {
                    // Directions that point opposite ways get a loop. It steps out 1.1×maxDist,
                    // which is 10% past the inlet line's maxDist legs. It then crosses 120% of
                    // diff, starting 10% before the exhaust port, and returns along the inlet
                    // output direction.
                    var diff = inletOutputPortOrientation.Position - exhaustInputPortOrientation.Position;
                    var cp1 = exhaustInputPortOrientation.Position - diff * 0.1;
                    var cp2 = cp1 + exhaustInputPortOrientation.Direction.Normalized * maxDist * 1.1;
                    var cp3 = cp2 + diff * 1.2;
                    var cp4 = cp3 + inletOutputPortOrientation.Direction.Normalized * maxDist * 1.1;
                    SetCirculationBranchLinePoints(sceneNode, cp1, cp2, cp3, cp4);
                }
                else
                {
                    var p1 = exhaustInputPortOrientation;
                    var p2 = inletOutputPortOrientation;
                    // The ends are ordered so that p2's direction does not point along +E2. cp2
                    // takes X2 from cp3 and X1 and X3 from cp1, making the elbow of an L-shaped
                    // path. cp1 is lifted 0.05 in Z.
                    if (p2.Direction.DotProduct(Vector3.E2) > 0)
                        LorsaRa.Common.Helper.Swap(ref p1, ref p2);

                    var cp1 = p1.Position + p1.Direction * 0.1 + new Vector3(0, 0, 0.05);
                    var cp3 = p2.Position - p2.Direction * 0.1;
                    var cp2 = new Vector3(cp1.X1, cp3.X2, cp1.X3);
                    SetCirculationBranchLinePoints(sceneNode, cp1, cp2, cp3);
                }
            }
        }

        /// <summary>
        /// When the directions are opposite (dot ≈ -1), the result is four points: each port, plus
        /// a point maxDist out from each along its normalised direction. Otherwise it is five
        /// points: p1 stepped back 0.1, then p1 pushed out maxDist, then an elbow, then points 0.1
        /// either side of p2.
        /// </summary>
        public static Vector3[] GenerateBranchLinePoints(Vector3 inputPosition, Vector3 inputDirection, Vector3 outputPosition, Vector3 outputDirection, bool inlet, double maxDist)
        {
            var dot = inputDirection.DotProduct(outputDirection);
            if (DoubleHelper.Equal(dot, -1, 0.001))
            {
                var cp1 = inputPosition + inputDirection.Normalized * maxDist;
                var cp2 = outputPosition - outputDirection.Normalized * maxDist;
                return new[]
                {
                    inputPosition,
                    cp1,
                    cp2,
                    outputPosition
                };
            }
            else
            {
                var p1 = inputPosition;
                var p2 = outputPosition;

                var direction1 = inputDirection;
                var direction2 = outputDirection;

                var sign = 1.0;
                // If the output direction has a positive E2 component, the two ends and their
                // directions are swapped. For an outlet, sign also flips to -1, reversing every
                // offset below.
                if (inlet)
                {
                    if (direction2.DotProduct(Vector3.E2) > 0)
                    {
                        LorsaRa.Common.Helper.Swap(ref p1, ref p2);
                        LorsaRa.Common.Helper.Swap(ref direction1, ref direction2);
                    }
                }
                else
                {
                    if (direction2.DotProduct(Vector3.E2) > 0)
                    {
                        sign = -1;
                        LorsaRa.Common.Helper.Swap(ref p1, ref p2);
                        LorsaRa.Common.Helper.Swap(ref direction1, ref direction2);
                    }
                }

                var cp1 = p1 - direction1 * 0.1 * sign;
                var cp2 = p1 + direction1 * maxDist * sign;
                var cp4 = p2 - direction2 * 0.1 * sign;
                var cp5 = p2 + direction2 * 0.1 * sign;
                // The elbow keeps cp2's X1 and X2 and takes cp4's X3. For example, an inlet from
                // (0,0,0) with direction (1,0,0) to (0,0,1) with direction (0,0,1) and maxDist 0.5
                // gives no swap. The points are then (-0.1,0,0), (0.5,0,0), (0.5,0,0.9), (0,0,0.9)
                // and (0,0,1.1).
                var cp3 = new Vector3(cp2.X1, cp2.X2, cp4.X3);
                return new[]
                {
                    cp1,
                    cp2,
                    cp3,
                    cp4,
                    cp5
                };
            }
        }

        /// <summary>
        /// A separator is always appended first. The code that follows depends on createType and on
        /// the heater's current type name.
        /// </summary>
        public static void AddWaterHeaterTypeSufix(StringBuilder builder, Product heater, bool createType, bool addDash = true)
        {
            if (addDash)
            {
                builder.Append("-");
            }
            else
            {
                builder.Append(" ");
            }

            if (createType)
            {
                var name = heater?.Type?.Current;
                if (!string.IsNullOrEmpty(name))
                {
                    // The character right after "IBW-" selects DCA or DCB, and any other character
                    // gives DC. For example, "xIBW-A" appends "DCA". When the name lacks "IBW-" or
                    // ends right after it, only the separator is appended.
                    var ind = name.IndexOf("IBW-");
                    if (ind >= 0 && name.Length > ind + 4)
                    {
                        if (name[ind + 4] == 'A')
                        {
                            builder.Append("DCA");
                        }
                        else if (name[ind + 4] == 'B')
                        {
                            builder.Append("DCB");
                        }
                        else
                        {
                            builder.Append("DC");
                        }
                    }
                }
                else
                {
                    // A null heater, a missing type or an empty name falls back to the plain DC
                    // code.
                    builder.Append("DC");
                }
            }
            else
            {
                builder.Append("DC");

            }
        }
    }
}
