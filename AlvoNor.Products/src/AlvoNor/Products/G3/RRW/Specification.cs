/*
 * Hooks the rotary unit's own 3D model into the recuperator specification: the only override
 * returns an RRW Model3DFactory, which reads this specification's Data and Shape to build the
 * housing, the port adapters and the port orientations.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;

using LorsaRa.Data;

using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;

using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;

using LorsaRa.Physics;

using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Recuperator;

namespace AlvoNor.Products.G3.RRW
{
    /// <summary>
    /// Rotary recuperator specification whose only change is its own 3D model factory.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
    {      

        /// <summary>
        /// The factory casts Specification.Data to the RRW Data, so the data must be of that type
        /// or model building hits a null reference.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
        {
            // Each call creates a new factory bound to this specification.
            return new Model3DFactory(this);
        }

    }

}
