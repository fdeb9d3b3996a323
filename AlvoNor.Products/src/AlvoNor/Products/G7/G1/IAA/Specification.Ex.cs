/*
 * Ties the silencer specification to this product's data and 3D model. The activator recreates it
 * during deserialization, and CreateModel3DFactory supplies the IAA Model3DFactory. Attaching it
 * to an owner first refreshes the price list key from the product type.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.Connections;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Silencer;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;
using static LorsaRa.Products.Helper;

namespace AlvoNor.Products.G7.G1.IAA
{
    /// <summary>
    /// Silencer specification class
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Silencer.Specification, ISpecification
    {
        #region nested types

        /// <summary>
        /// Define specification activator
        /// </summary>
        public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
        #endregion nested types

        /// <summary>
        /// Derives the price list key from the product type through Helper. It can be called on its
        /// own as well as from SetToOwner.
        /// </summary>
        public void UpdateTypeAndPriceListKey() => Helper.SetPriceListKeyFromType(this);

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => new Model3DFactory(this);

        protected override bool SetToOwner(bool updateAppearances)
        {
            // Runs before the base call, so whatever the base does with the owner happens after
            // the key is updated.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }
    }
}
