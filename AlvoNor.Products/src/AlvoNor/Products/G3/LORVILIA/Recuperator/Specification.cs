using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.LORVILIA.Recuperator
{
    /// <summary>
    /// Specification for the recovery unit.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
    {
        /// <summary>
        /// See base class.
        /// </summary>
        public override bool ByPassOnInlet
        {
            // The bypass is never on the inlet side.
            get { return false; }
        }
                
        /// <summary>
        /// See base class.
        /// </summary>
        /// <returns></returns>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // This recuperator has no 3D model of its own.
            return null;
        }
                
        /// <summary>
        /// Custom activator of the specification.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
        {
            /// <summary>
            /// See base class.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
