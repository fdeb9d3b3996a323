/*
 * Builds the 3D scene node for a roof that sits on a container product and keeps it in step with
 * that container. The constructor subscribes to the owner's property changes. If a container
 * already exists, it also subscribes to the container specification's SpecificationSetCompleted
 * event. When the owner's Container changes, the handler moves that subscription from the old
 * container to the new one. Each completed container set re-applies the roof specification, and
 * CreateNode then rebuilds a sloped prism whose heights are measured from the top of the
 * container.
 */
using LorsaRa.Common.Events;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Roof;
using System.Collections.Generic;

namespace AlvoNor.Products.G3.DuoventModularDV.Roof
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification)
            : base(specification, true)
        {
            Product owner = specification.Owner;


            owner.PropertyChanged += OnOwnerPropertyChanged;


            // With no container at construction time, no subscription is made here; it is added
            // later when the Container property changes.
            if (owner.Container != null)
            {
                (owner.Container.Specification as global::AlvoNor.Products.G3.DuoventModularDV.Specification).SpecificationSetCompleted += OnOwnerContainerSpecificationSetCompleted;
            }

        }


        #region Methods implementation
        /// <summary>
        /// Generates geometric representation of roof.
        /// </summary>
        protected override ISceneNode<Vector3> CreateNode()
        {
            Specification specification = base.Specification as Specification;
            Data actualData = specification.Data;

            UniversalShapeDescription coordinates = actualData.ShapeDescription;
            // Every node build overwrites the mount port's appearance orientation with the origin
            // and the E2 direction.
            actualData.MountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);


            return CreateVerticalShapeNode(specification, coordinates);
        }
        #endregion

        #region Event handlers

        private void OnOwnerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Container changes are handled, and only when the arguments are the event type
            // that carries old and new values.
            if (LorsaRa.Common.Events.Helper.SinglePropertyName(e) == "Container" && e is PropertyChangedEventArgs)
            {
                PropertyChangedEventArgs productEventArgs = e as PropertyChangedEventArgs;


                Product productToUnsubscribe = productEventArgs.OldValue as Product;


                // Unsubscribing the old container stops its later set completions from rebuilding
                // this roof.
                if (productToUnsubscribe != null)
                {
                    (productToUnsubscribe.Specification as global::AlvoNor.Products.G3.DuoventModularDV.Specification).SpecificationSetCompleted -= OnOwnerContainerSpecificationSetCompleted;
                }

                Product productToSubscribe = productEventArgs.NewValue as Product;


                if (productToSubscribe != null)
                {
                    (productToSubscribe.Specification as global::AlvoNor.Products.G3.DuoventModularDV.Specification).SpecificationSetCompleted += OnOwnerContainerSpecificationSetCompleted;
                }

              
            }
        }

        /// <summary>
        /// Runs when the container finishes setting its specification and re-applies this
        /// specification to its owner so the roof rebuilds against the container's new values.
        /// </summary>
        private void OnOwnerContainerSpecificationSetCompleted(object sender, LorsaRa.Common.Specifications.SpecificationSetEventArgs e)
        {
            base.Specification.Set(base.Specification.Owner, true);
        }


        #endregion
        #region Methods

        /// <summary>
        /// Generates vertical shape node
        /// </summary>
        private static ISceneNode<Vector3> CreateVerticalShapeNode(Specification specification, UniversalShapeDescription shape)
        {          
            Product owner = specification.Owner;

            // With no owner or no container there is no height to measure from, so an empty node
            // is returned.
            if (owner == null || owner.Container == null)
                return new SceneNode<Vector3>();

            double d = 0.03;
            // y is the container's height B; roof heights B1 and B2 are reduced by it, so the
            // profile starts at the container top.
            double y = (owner.Container.Specification as global::AlvoNor.Products.G3.DuoventModularDV.Specification).Data.ShapeDescription["B"];

            double b = shape["B1"] - y;
            double h = shape["B2"] - y;
            double l = shape["L1"];
            double w = shape["A2"];
            List<Vector3> points = new List<Vector3>(8);
            // The four points form the side profile at z = -l/2: the bottom edge lies at d, the
            // right top at h + d and the left top at b + d. For example, B = 1.2, B1 = 1.5, B2 =
            // 1.7, A2 = 1.0 and L1 = 2.0 give b = 0.3 and h = 0.5, so the points are (-0.5, 0.03),
            // (0.5, 0.03), (0.5, 0.53) and (-0.5, 0.33), extruded over 2.0.
            points.Add(new(-w / 2, 0 + d, -l / 2));
            points.Add(new(w / 2, 0 + d, -l / 2));
            points.Add(new(w / 2, h + d, -l / 2));
            points.Add(new(-w / 2, b + d, -l / 2));

            // The profile polygon is extruded by the roof depth l and wrapped in a group node.
            return new GroupNode(new ISceneNode<Vector3>[]
                {
                    LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<ExtrudedGeometryVector>(new ExtrudedGeometryVector(new Polygon(points.ToArray()), l, false), null),
                    
                });
        }
        #endregion
    }
}
