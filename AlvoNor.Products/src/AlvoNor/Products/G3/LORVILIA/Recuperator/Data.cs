/*
 * Provides recuperator data whose Depth, Height and Width each return the constant -1 and whose
 * Type is fixed to Rotational, so none of them depend on stored values. CreateShapeDescription
 * returns null rather than building a shape. The nested Activator creates this subclass when a
 * stored object is read back.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;

namespace AlvoNor.Products.G3.LORVILIA.Recuperator
{
    /// <summary>
    /// Data describing the recovery unit.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {

        /// <summary>
        /// All three dimensions are constants, so a caller comparing sizes sees -1 for every
        /// instance.
        /// </summary>
        public override double Depth
        {
            get
            {
                return -1;
            }
        }

        public override double Height
        {
             get
            {
                return -1;
            }
        }

        public override double Width
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// See base class.
        /// </summary>
        public override LorsaRa.Products.HVAC.Components.Recuperator.Type Type
        {
            // The same value for every instance and never read from serialized data, so a stored
            // type cannot change it.
            get { return LorsaRa.Products.HVAC.Components.Recuperator.Type.Rotational; }
        }

        /// <summary>
        /// Creates the shape description.
        /// </summary>
        public LorsaRa.Products.ShapeDescription CreateShapeDescription()
        {
            // Callers get null and have to cope with a missing shape.
            return null;
        }

        /// <summary>
        /// Custom activator of the data.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
        {
            /// <summary>
            /// See base class.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                // The data argument is ignored; the new instance starts empty.
                return new Data();
            }
        }
    }
}
