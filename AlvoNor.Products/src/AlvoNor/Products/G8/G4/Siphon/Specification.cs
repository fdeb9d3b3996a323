/*
 * Specification for the siphon with a localized name. It has no port contexts, creates no 3D or
 * schema-symbol factories and leaves ports unconfigured. Like the other specifications, it
 * refreshes the price-list key before calling the base SetToOwner.
 */
using System;
using System.Collections.Generic;

namespace AlvoNor.Products.G8.G4.Siphon
{
    public class Specification: LorsaRa.Products.HVAC.Components.Specification, ISpecification
    {
        public override string Name => Properties.Resources.G8_G4_Siphon_Name;

        public new Data Data { get => base.Data as Data; set => base.Data = value; }

        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);
        }

        protected override IEnumerable<LorsaRa.Common.Contexts.MultiCultureContext<Guid>> PortContexts
        {
            // yield break makes this an empty sequence, so no port contexts are supplied.
            get { yield break; }
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // Runs before the base call so the key is current when the base logic runs.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
        {
            // Null here means no 3D appearance factory is provided; the schema-symbol factory
            // below returns null the same way.
            return null;
        }

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return null;
        }

        /// <summary>
        /// Empty override, so ports passed in are left as they are.
        /// </summary>
        protected override void SetupPorts(LorsaRa.Common.Connections.IConnectionPort[] ports, bool ownerPorts)
        {
        }

        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
