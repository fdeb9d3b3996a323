/*
 * Antivibration-coupling component of this unit family. Its Specification supplies Model3DFactory,
 * refreshes the price list key from the type before setting to the owner, and forces a set
 * whenever a property ending in "DP.State" changes. The PressureState setter writes the value to
 * every context and to the context-free state. Model3DFactory draws an open box between two
 * flanges from shape values A, B and D, places the air ports at z = -0.07 and +0.07, and attaches
 * port and bounding-box dimensions.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using ProductHelper = LorsaRa.Products.Helper;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DuoventCompact2018.IAE
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true) { }

        /// <summary>
        /// Besides building geometry, this writes port orientation entries into the Air port data,
        /// so creating the node changes the data as well.
        /// </summary>
        protected override ISceneNode<Vector3> CreateNode()
        {
            var data = Specification.Data as Data;
            var sd = data.ShapeDescription;

            const double thickness = 0.005;
            // distance = (0.14 - 0.005) / 2 = 0.0675, so the flange centres sit at z = -0.0675 and
            // +0.0675, within the 0.14 span between the ports.
            const double distance = (0.14 - thickness) / 2.0;

            // The input port sits at z = -0.07 and the output port at +0.07; both use the E3 and
            // E1 vectors.
            data.Air.InputPortData.AditionalPortProperties[ProductHelper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -0.07), Vector3.E3, Vector3.E1);
            data.Air.OutputPortData.AditionalPortProperties[ProductHelper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, +0.07), Vector3.E3, Vector3.E1);

            // For example, A = 0.3 becomes 0.28, so the box receives 0.14 as its first size.
            var A = sd["A"] - 0.02; //IAE
            var B = sd["B"] - 0.02; //IAE
            var openBoxNode = Helper.CreateOpenBoxNode(new Size3(A / 2, B / 2, 0.07), 0.02).Node3D();
            // The flange width argument is D - B; for example, D = 0.4 and B = 0.3 give 0.1.
            var flangeGeometry = Helper.CreateFlangeNode(A, B, sd["D"] - sd["B"], thickness);
            var top = flangeGeometry.Node3D();
            top.Transform(MatrixD3.Translation(new Vector3(0, 0, -distance)));
            var bottom = flangeGeometry.Node3D();
            bottom.Transform(MatrixD3.Translation(new Vector3(0, 0, +distance)));

            // All three parts are tagged with the same bounding-box group.
            Helper.SetBoundingBoxDimesionsGroup(openBoxNode, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(top, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(bottom, Helper.BoundingBoxGroup);

            var result = new GroupNode(openBoxNode, top, bottom);
            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, result);

            return result;
        }

        /// <summary>
        /// Runs the base step first, then replaces the node's dimension data with a new list. The
        /// list holds port dimensions, using the ellipse delegate in the middle slot, and
        /// dimensions from every bounding box.
        /// </summary>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);
            var data = Specification.Data as Data;

            var dimensions = new System.Collections.Generic.List<IDimensionData<Vector3>>();
            var portDimensionsData = Helper.CreatePortDimensionData(data.Air);
            Helper.AddPortsDimensionsData(dimensions, portDimensionsData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensions);
            sceneNode.SetDimensionData(dimensions);
        }
    }

    public class Specification : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Specification, ISpecification
    {
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// The getter reads the context-free state. The setter writes each context id first and
        /// then the null context, so a later get returns the new value; when Contexts is null, only
        /// the null context is written.
        /// </summary>
        public double PressureState
        {
            get { return this.State(); }
            set
            {
                if (Contexts != null)
                {
                    foreach (var context in Contexts)
                    {
                        this.SetState(context.Id, value);
                    }
                }
                this.SetState(null, value);
            }
        }

        /// <summary>
        /// The key is taken from the specification's type rather than being built from text.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);
        }

        public class Activator : ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        /// <summary>
        /// Any non-empty property name ending in "DP.State" forces a set; all other names fall back
        /// to the base rule.
        /// </summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) == false && propertyName.EndsWith("DP.State"))
                return true;
            return base.IsSetRequired(args, propertyName);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The key is refreshed before base.SetToOwner runs.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }
    }
}
