/*
 * Rebuilds a unit specification from stored data. CreateObject constructs it from the stored
 * UnitSize, and FillProperties lets the base activator restore inherited state before reading back
 * the flange configuration and the shared damper flag, which are the same keys Serialize writes.
 * Data read at reader version 68 or lower also gets its recuperator's air inlet recuperation
 * characteristic replaced with a fixed string chosen by unit size.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.Recuperator;
using AlvoNor.Products.ERI;

namespace AlvoNor.Products.G3.DuoventModularDV
{
   public partial class Specification
   {
      /// <summary>
      /// The activator.
      /// </summary>
      public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
      {
         public override object CreateObject(IDeserializationData data)
         {
            // The unit size is read first because the constructor takes it and nothing else can
            // set it later; Serialize stores it under the same key.
            return new Specification(data.GetPropertyValue<int>("UnitSize"));
         }

         public override void FillProperties(IDeserializationData data, object item)
         {
            // Runs first so inherited state is restored before this class's own fields; the
            // version step afterwards reads Data through the restored object.
            base.FillProperties(data, item);

            Specification specification = item as Specification;

            // The stored value is cast to the enum. SetToOwner later replaces any value outside
            // ValidFlangeConfigurations with the first valid one.
            specification._flangeConfiguration = (TypeOfFlangeConfiguration)data.GetPropertyValue("FlangeConfiguration");
            // One flag feeds both HasInletDamper and HasOutletDamper, because both read the same
            // field.
            specification._hasDamper = data.GetPropertyValue<bool>("HasDamper");

                  // Only data read at version 68 or lower gets this step. Example: a stored unit
                  // of size 12000 receives the third fixed string, while a size other than the
                  // four listed throws NotSupportedException and stops loading.
                  if (data.Reader.Version <= 68)
                  {
                     var unitSize = specification.UnitSize;
                     var rc = specification.Data.Recuperator.Specification.As<LorsaRa.Products.HVAC.Components.Recuperator.Specification>().Data.AirInlet.RecuperationCharacteristic
                       as ERI.RecuperationCharacteristic;
                     if (unitSize == 8500)
                     {
                        rc.Update("PCF-I-3-124-1297-B-220-C");
                     }
                     else if (unitSize == 10100)
                     {
                        rc.Update("PCF-I-3-140-1464-B-210-C");
                     }
                     else if (unitSize == 12000)
                     {
                        rc.Update("PCF-I-3-140-1595-B-236-C");
                     }
                     else if (unitSize == 14500)
                     {
                        rc.Update("PCF-I-3-180-1721-B-266-C");
                     }
                     else
                        throw new NotSupportedException($"Unknown unit size:{unitSize}.");
                  }
         }
      }
   }
}
