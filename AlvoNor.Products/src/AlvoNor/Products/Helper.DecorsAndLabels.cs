#nullable enable

using LorsaRa.Math;
using LorsaRa.Physics;
using System;
using System.Linq;
using static LorsaRa.Common.Metadata;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Common.Colors;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Common;
using LorsaRa.Modelling.Materials;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.Collections;
using LorsaRa.Products.Electrical;
using LorsaRa.Common.Conditions;
using static LorsaRa.Products.Helper;
using static LorsaRa.Modelling.Scene.Nodes.Helper;
using AlvoNor.Service.Common;
using static AlvoNor.Products.Helper;

namespace AlvoNor.Products 
{
    public static partial class Helper
    {
        /// <summary>
        ///     This will generate some gray colored rectangles to represent a division in 3D, like room dividers, for example.
        /// </summary>
        /// <param name="width">The width of the divider.</param>
        /// <param name="height">the height of the divider.</param>
        /// <param name="depth">The depth of the divider, how much of a space it ocupies in that direction.</param>
        /// <param name="node">Node where the divider nodes will be added.</param>
        /// <param name="grayMaterial">The material descriptor that defines how the rectangle will appear.</param>
        /// <param name="count">How many cuts will be done on the space described by depth.</param>
        /// <param name="padding">Padding for the whole divider, left and right.</param>
        public static void GenerateRectanglesTopBottom(double width, double height, double depth,
            ISceneNode<Vector3> node, CurveMaterial<Vector3> grayMaterial, int count,
            double padding = 0.1)
        {
            // Each strip spans one slice of depth less the padding. For example, depth 0.9 with
            // count 3 gives strips 0.2 deep at the default padding of 0.1. A count of zero divides
            // by zero and yields infinite sizes.
            var greyRectangle = new Rectangle(width - padding, depth / count - padding);
            greyRectangle.Mode = GeometryWithBorderModes.Filled;

            // One set of strips is drawn on the bottom face (-1) and one on the top face (+1), at
            // plus and minus half the height.
            int[] heightDirection = { -1, 1 };

            var nextStartPos = depth / count;

            foreach (var heightDir in heightDirection)
            {
                var currentOffset = 0.0;

                // Starting offsets center the strips only for counts 2 and 3. Depth 1 with count 2
                // starts at -0.25, giving strips at -0.25 and 0.25. Depth 0.9 with count 3 starts
                // at -0.3, giving -0.3, 0 and 0.3. Any other count starts at 0 and runs toward
                // positive Z.
                if (count == 2)
                {
                    currentOffset = -depth / 4d;
                }
                else if (count == 3)
                {
                    currentOffset = -depth / count;
                }

                for (int i = 0; i < count; i++)
                {
                    var descriptionNode = Node3D(greyRectangle, grayMaterial);
                    // The rectangle is rotated about X first so it lies flat. It is then
                    // translated to the top or bottom face, because the translation assumes the
                    // rotated orientation.
                    descriptionNode.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));
                    descriptionNode.Transform(MatrixD3.Translation(0, heightDir * height / 2, currentOffset));

                    node.Children.Add(descriptionNode);

                    currentOffset += nextStartPos;
                }
            }
        }

        /// <summary>
        ///     This will add to the specified node a red rectangle with two solid colored texts vertical (rotated 90 degree from the normal rotation of a vertical text).
        /// </summary>
        /// <param name="firstLabel">The first text that will be shown on the right of the second label.</param>
        /// <param name="secondLabel">The second text that will be shown on the right of the first label.</param>
        /// <param name="width">The width of the 3D space that will contain the the 2 text labels.</param>
        /// <param name="height">The height of the 3D space that will contain the the 2 text labels.</param>
        /// <param name="depth">The depth of the 3D space that will contain the the 2 text labels.</param>
        /// <param name="node">Node where the descriptions nodes will be added.</param>
        /// <param name="depthRatio">0 to make labels at back, 1 to make labels at Z facing and in the middle of depth.</param>
        /// <param name="padding">Padding for the labels container, left and right.</param>
        /// <param name="fontSize">Font size of the 2 labels.</param>
        /// <param name="depthOffset">Offset on depth direction of the 2 labels and the Z position of the containers.</param>
        /// <param name="heightOffset">Offset on heigth direction of the 2 labels and the container.</param>
        public static void GenerateRedTextLabelVertical(string firstLabel,
            string secondLabel,
            double width,
            double height,
            double depth,
            ISceneNode<Vector3> node,
            double depthRatio,
            double padding = 0.1,
            double fontSize = 150,
            double depthOffset = 0.25,
            double heightOffset = 0)
        {
            double currentPos = 0.0;

            var descriptionNode = new TextNode(firstLabel,
                CreateTextMaterial(fontSize, Colors.White, RelativePositions.MiddleLeft, FontWeights.Bold));

            // Only the first label's height is recorded before the second label is built. height2
            // then becomes the sum of both heights and sizes the container.
            var nextStartPos = currentPos + descriptionNode.SizeWithContentBox.Height;

            // Both rotations must happen before the translation so the text is laid onto the side
            // face at -width/2. Swapping the rotation order gives a different final orientation.
            descriptionNode.Transform(MatrixD3.Rotation(Vector3.E2, -System.Math.PI / 2));
            descriptionNode.Transform(MatrixD3.Rotation(Vector3.E1, -System.Math.PI / 2));
            // Both labels share the same translation. They are separated only by their anchors,
            // MiddleLeft for the first and BottomCenter for the second.
            descriptionNode.Transform(MatrixD3.Translation(-width / 2, -height / 2 + 0.1 + heightOffset,
                depthRatio * (depth / 2 - depthOffset)));

            node.Children.Add(descriptionNode);

            descriptionNode = new TextNode(secondLabel,
                CreateTextMaterial(fontSize, Colors.White, RelativePositions.BottomCenter, FontWeights.Normal));

            var height2 = nextStartPos + descriptionNode.SizeWithContentBox.Height;

            descriptionNode.Transform(MatrixD3.Rotation(Vector3.E2, -System.Math.PI / 2));
            descriptionNode.Transform(MatrixD3.Rotation(Vector3.E1, -System.Math.PI / 2));
            descriptionNode.Transform(MatrixD3.Translation(-width / 2, -height / 2 + 0.1 + heightOffset,
                depthRatio * (depth / 2 - depthOffset)));

            node.Children.Add(descriptionNode);

            //RED CONTAINNER
            var redContainnerNode = Node3D(new Rectangle(height2 * 1.25, height - padding),
                CreateSurfaceMaterial(new ColorSRGB(143, 2, 2)));

            redContainnerNode.Transform(MatrixD3.Rotation(Vector3.E2, System.Math.PI / 2));
            // The extra 0.001 puts the container just outside the face. Without it, the container
            // would sit in the same plane as the model surface and could flicker through it.
            redContainnerNode.Transform(MatrixD3.Translation(-width / 2 - 0.001, heightOffset,
                depthRatio * (depth / 2 - depthOffset)));

            node.Children.Add(redContainnerNode);
        }

        /// <summary>
        ///     This will add to the specified node a red rectangle with two solid colored texts horizontal.
        /// </summary>
        /// <param name="firstLabel">The first text that will be shown on the right of the second label.</param>
        /// <param name="secondLabel">The second text that will be shown on the right of the first label.</param>
        /// <param name="width">The width of the 3D space that will contain the the 2 text labels.</param>
        /// <param name="height">The height of the 3D space that will contain the the 2 text labels.</param>
        /// <param name="depth">The depth of the 3D space that will contain the the 2 text labels.</param>
        /// <param name="node">Node where the descriptions nodes will be added.</param>
        /// <param name="depthRatio">0 to make labels at back, 1 to make labels at Z facing and in the middle of depth.</param>
        /// <param name="padding">Padding for the labels container, left and right.</param>
        /// <param name="fontSize">Font size of the 2 labels.</param>
        /// <param name="offset">Offset on depth direction of the 2 labels.</param>
        public static void GenerateRedTextLabelHorizontal(string firstLabel, 
            string secondLabel,
            double width,
            double height, 
            double depth, 
            ISceneNode<Vector3> node,
            double depthRatio,
            double padding = 0.1,
            double fontSize = 150, 
            double offset = 0.25)
        {
            double currentHeight = 0.0;

            var descriptionNode = new TextNode(firstLabel, CreateTextMaterial(fontSize, Colors.White, RelativePositions.MiddleLeft, FontWeights.Bold));

            // currentHeight adds up both label heights. The total sizes the container below.
            currentHeight += descriptionNode.SizeWithContentBox.Height;

            descriptionNode.Transform(MatrixD3.Rotation(Vector3.E1, -Math.PI / 2));
            descriptionNode.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI));
            // Both labels sit 0.001 above the top face, at the same height as the container.
            descriptionNode.Transform(MatrixD3.Translation(width / 2 - padding, height / 2 + 0.001, depthRatio * (depth / 2 - offset)));

            node.Children.Add(descriptionNode);

            descriptionNode = new TextNode(secondLabel, CreateTextMaterial(fontSize, Colors.White, RelativePositions.BottomCenter, FontWeights.Normal));

            currentHeight += descriptionNode.SizeWithContentBox.Height;

            descriptionNode.Transform(MatrixD3.Rotation(Vector3.E1, -Math.PI / 2));
            descriptionNode.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI));
            descriptionNode.Transform(MatrixD3.Translation(width / 2 - padding, height / 2 + 0.001, depthRatio * (depth / 2 - offset)));

            node.Children.Add(descriptionNode);

            // The container spans the full width less the padding. Its depth is 1.25 times the
            // combined label height.
            var redContainnerNode = Node3D(new Rectangle(width - padding, currentHeight * 1.25), 
                CreateSurfaceMaterial(new ColorSRGB(143, 2, 2)));

            redContainnerNode.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));
            redContainnerNode.Transform(MatrixD3.Translation(0, height / 2 + 0.001, depthRatio * (depth / 2 - offset)));

            node.Children.Add(redContainnerNode);
        }        

        /// <summary>
        /// This throws if the orientation was never stored with SetPortOrientation. It also fails
        /// if the stored value is of another type.
        /// </summary>
        public static PortOrientation<Vector3> PortOrientation(this PortData portData)
        {
            // The orientation is kept in the port's additional-property bag under the 3D
            // appearance key. It is not a typed field.
            return (PortOrientation<Vector3>)portData.AditionalPortProperties[Appearance3DModelPortDataProperty];
        }

        public static void SetPortOrientation(this PortData portData, PortOrientation<Vector3> orientation)
        {
            // This overwrites any orientation already stored for the port.
            portData.AditionalPortProperties[Appearance3DModelPortDataProperty] = orientation;
        }

        public static TextMaterial<Vector3> CreateTextMaterial(double size, IColor color, RelativePositions anchor,  FontWeights weight) {           
            // The zero size lets the box take its extent from the text. Only the anchor differs
            // between callers, and it positions the text against its origin.
            var ContentBox = new ContentBox<Vector3>(Size2.Zero, anchor, Alignment.Center, Alignment.Center);

            return new TextMaterial<Vector3>(
                "Arial",
                size,
                FontStretches.Normal,
                FontStyles.Normal,
                weight,
                TextDecorations.None,
                null,
                color,
                ContentBox);
        }
            
        /// <summary>
        /// The explicit values may be stored or compared as integers, so existing members should
        /// not be renumbered.
        /// </summary>
        public enum RevolutionControl
        {
            VAV = 0,
            CAV = 1,
            COP = 2,
            MultiStateMotor = 3,
            NotSpecified = 4,
            PowerCharacteristicsOfMotor = 5,
            Error = 6,
            Rev100 = 7,
            Rev160 = 8,
            Rev230 = 9,
            ConstantVolumeFlow = CAV,
            ConstantPressure = COP,
        }
    }
}
