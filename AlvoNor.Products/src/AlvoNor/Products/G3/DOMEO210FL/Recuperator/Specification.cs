using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G3.DOMEO210FL.Recuperator
{
    /// <summary>
    /// The specification of <c>DOMEO  210 FL</c>.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
    {
        /// <summary>
        /// Gets a value indicating whether this recuperator have built-in masked bypass on the inlet side.
        /// If <c>true</c> an extra bypass filter is used on the bypass side. 
        /// </summary>
        public override bool ByPassOnInlet
        {
            get
            {
                // No bypass on the inlet side, so no extra bypass filter is used.
                return false ;
            }
        }

         protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // Null, so this component gets no separate 3D model; the unit's own factory draws the
            // body.
            return null;
        }       


        /// <summary>
        /// The activator class used to create an object of the <see cref="Specification"/> based on the serializet dats.
        /// </summary>
        public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
        {
            /// <summary>
            /// Deserializes the <paramref name="data"/> element into a new object.
            /// </summary>
            /// <param name="data">The data to deserialize from.</param>
            /// <returns>The new object.</returns>
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
