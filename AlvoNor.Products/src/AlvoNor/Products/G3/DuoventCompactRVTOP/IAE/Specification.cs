/*
 * Antivibration coupling specification that links its data, its 3D factory, a pressure state and
 * the owner's type key. PressureState reads State() and writes the same value to every context and
 * to the default context. IsSetRequired forces a set whenever a property path ending in "DP.State"
 * changes. SetToOwner refreshes the type and price list key before the base runs.
 */
using System;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common;
using AlvoNor.Products.RV;
using AlvoNor.Products.G3.DuoventCompactRVTOP;
using LorsaRa.Common.Collections;
using LorsaRa.Products.HVAC.Components.AntivibrationCoupling;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics;
using LorsaRa.Common.Specifications;
using AlvoNor.Products.G3.DuoventCompactRVTOP.IAE;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Dimensions;
using AlvoNor.Products.G3.Duovent.Filter;
using LorsaRa.Common.Text;
using LorsaRa.Products.HVAC.Components.Fan;
using AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Water;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.Recuperator;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.IAE
{
    public class Specification : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Specification, ISpecification
    {
        public new Data Data
        {
            // The as cast yields null if the base holds data of another type.
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        public double PressureState
        {
            get { return this.State(); }
            set
            {
                // When Contexts is null only the default state is written; otherwise each context
                // id gets the same value.
                if (this.Contexts != null)
                    foreach (var context in this.Contexts)
                        this.SetState(context.Id, value);
                // The default state, with a null id, is written in every case, after the contexts.
                this.SetState(null, value);
            }
        }

        public void UpdateTypeAndPriceListKey()
        {
            this.SetPriceListKeyFromType();
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // Any path with this suffix, for example "X.DP.State", forces a set whatever the base
            // would decide.
            if (propertyName != null && propertyName.EndsWith("DP.State"))
                return true;
            return base.IsSetRequired(args, propertyName);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The key is refreshed before the base call runs.
            this.UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
