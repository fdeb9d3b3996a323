/*
 * Actuator specification whose Data is the typed data of this namespace. It refreshes the price
 * list key from the type every time it is set to its owner, and it creates its own 3D appearance
 * factory.
 */
using System;

using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;

using LorsaRa.Math.LinearAlgebra;

using LorsaRa.Physics;

using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;

using LorsaRa.Products.Specifications;


using Data = AlvoNor.Products.G7.G1.Belimo.CM.Data;

namespace AlvoNor.Products.G7.G1.Belimo.CM
{
    public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification
    {
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);
        }

        /// <summary>
        /// The key is refreshed before the base call, so the base runs with a key that matches the
        /// current type.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        public class Activator : ContextualSpecification.Activator
        {
            /// <summary>
            /// Returns a specification with no data attached.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Specification();
            }


        }
    }

}
