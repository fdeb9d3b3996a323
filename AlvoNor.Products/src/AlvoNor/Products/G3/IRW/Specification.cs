using System;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Specifications;
using AlvoNor.Service.Common;
using LorsaRa.Products.HVAC.Components.Recuperator;

namespace AlvoNor.Products.G3.IRW
{
    /// <summary>
    /// The specification of G3 recuperator product
    /// </summary>    
    public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
    {
        /// <summary>
        /// Gets or sets the specification data.
        /// </summary>
        /// <value>
        /// The specification data.
        /// </value>
        public new Data Data
        {
            get
            {
                // This is an "as" cast, so data of any other type reads as null rather than
                // throwing.
                return base.Data as Data;
            }
            set
            {
                // The value is stored through the base property, and this getter reads it back
                // only when it is of this product's Data type.
                base.Data = value;
            }
        }

        /// <summary>
        /// Creates the appearance factory for 3D model.
        /// </summary>
        /// <returns>Returns an appearance factory.</returns>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // The factory keeps this specification and reads its Data every time it builds the
            // model.
            return new Model3DFactory(this);
        }

        /// <summary>
        /// An activator for deserialization of <see cref="Specification"/> instances.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
        {
            /// <summary>
            /// Creates a new object that is initialized from the <paramref name="data"/>.
            /// </summary>
            /// <param name="data">The data that are used for initialization of the instance.</param>
            /// <returns>
            /// A new <see cref="Specification" /> instance.
            /// </returns>
            public override object CreateObject(IDeserializationData data)
            {
                // The deserialization data is ignored here, and the returned instance is filled in
                // by the deserializer afterwards.
                return new Specification();
            }
        }
    }
}
