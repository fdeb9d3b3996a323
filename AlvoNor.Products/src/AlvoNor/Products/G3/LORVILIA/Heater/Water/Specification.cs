using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.Heater.Water;

namespace AlvoNor.Products.G3.LORVILIA.Heater.Water
{
    /// <summary>
    /// Specification of water heater.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification
    {
        /// <summary>
        /// See base class.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // No separate 3D model is created for the water heater.
            return null;
        }
        
        #region Activator

        /// <summary>
        /// Custom activator of the specification.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
        {
            /// <summary>
            /// See base class.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                // Used on load so the RHE water heater type is restored.
                return new Specification();
            }
        }

        #endregion
    }
}
