/*
 * Rebuilds the unit specification while a file is read: CreateObject builds it from the stored
 * unit size, and FillProperties then fills it in. FillProperties must run on the object that
 * CreateObject returned, since it reads that size back. For older files it also replaces the
 * recuperator characteristic with a fixed code chosen by size.
 */
using LorsaRa.Common.XML;
using System;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018
{
    public partial class Specification
    {
        /// <inheritdoc/>
        public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
        {
            /// <inheritdoc/>
            public override object CreateObject(IDeserializationData data)
            {
                // A missing size reads as 0. Such a specification matches none of the size tables.
                int unitSize = data.GetPropertyValue<int>("UnitSize", 0);
                return new Specification(unitSize);
            }

            /// <inheritdoc/>
            public override void FillProperties(IDeserializationData data, object item)
            {
                // Inherited properties are filled first, before this class's own fields are set.
                base.FillProperties(data, item);
                Specification specification = item as Specification;

                // The flange and damper fields are written directly, so no change notifications or
                // damper add/remove run during loading.
                specification._flangeConfiguration = (TypeOfFlangeConfiguration)data.GetPropertyValue("FlangeConfiguration");

                // A file without HasDamper loads with no inlet damper.
                specification._hasInletDamper = data.GetPropertyValue<bool>("HasDamper", false);


                // Files of reader version 68 or older have their recuperator characteristic
                // replaced with the per-size model. Any other size then throws.
                if(data.Reader.Version <= 68)
                {
                    // This is the size passed to the constructor in CreateObject, so a file that
                    // stored no UnitSize gives 0 and ends at the throw below.
                    int unitSize = specification.UnitSize;
                    // Follows the unit's recuperator down to its inlet characteristic, which each
                    // branch below updates in place.
                    AlvoNor.Products.ERI.RecuperationCharacteristic rc = (specification.Data.Recuperator.Specification as LorsaRa.Products.HVAC.Components.Recuperator.Specification).Data.AirInlet.RecuperationCharacteristic as AlvoNor.Products.ERI.RecuperationCharacteristic;

                    // These eight sizes are the same ones GetDamperK in the unit data accepts; for
                    // example, 1500 selects the third code.
                    if (unitSize == 500)
                    {
                        rc.Update("PCF-3-45-208-BR-110-A");
                    }
                    else if(unitSize == 1000)
                    {
                        rc.Update("PCF-3-45-465-BR-110-A");
                    }
                    else if (unitSize == 1500)
                    {
                        rc.Update("PCF-3-55-465-BR-110-A");
                    }
                    else if (unitSize == 2200)
                    {
                        rc.Update("PCF-I-3-80-622-BR-110-A");
                    }
                    else if (unitSize == 3600)
                    {
                        rc.Update("PCF-I-3-95-761-BR-128-A");
                    }
                    else if (unitSize == 5100)
                    {
                        rc.Update("PCF-I-3-124-757-BR-132-A");
                    }
                    else if (unitSize == 6000)
                    {
                        rc.Update("PCF-I-3-124-892-BR-154-A");
                    }
                    else if (unitSize == 7800)
                    {
                        rc.Update("PCF-I-3-124-1162-BR-198-A");
                    }
                    else
                    {
                        // The exception is not caught here, so it propagates out of FillProperties
                        // to the caller.
                        throw new NotSupportedException($"Unknown unit size:{unitSize}.");
                    }
                }
            }
        }
    }
}
