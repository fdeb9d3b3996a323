/*
 * Ties the roof data to its appearance. It exposes the data as the roof Data type, creates the
 * roof Model3DFactory for the 3D view and supplies no schema symbol factory. The nested activator
 * creates an empty Specification during deserialization.
 */
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G3.DuoventModularDV.Roof
{
    public class Specification : LorsaRa.Products.HVAC.Components.Roof.Specification
    {
        #region Properties


        /// <summary>
        /// Gets and sets data.
        /// </summary>
        public new Data Data
        {
            // The as-cast gives null if the base data is not a roof Data.
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        #endregion

        #region Methods override
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // The factory subscribes to owner and container events in its constructor, so each
            // call adds new subscriptions.
            return new Model3DFactory(this);
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            // Returning null means the roof has no schema symbol.
            return null;
        }
        #endregion

        #region Activator

        public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Specification();
            }
        }
        #endregion
    }
}
