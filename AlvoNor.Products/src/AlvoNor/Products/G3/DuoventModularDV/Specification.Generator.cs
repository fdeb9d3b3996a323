/*
 * Builds heater/cooler variants of the modular unit for the variant generator. FillAllOptions
 * lists the option pairs to produce, and CreateVariant turns each pair into a product.
 * CreateVariant clones the original product without its specification and clones the specification
 * with the generator's cloning context. It then edits the clone's heater and cooler while
 * re-application is suppressed, and attaches it to the copied product. Replacement components come
 * from the data source, picked by conditions that the original specification builds.
 */
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Common.Conditions;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventModularDV
{
   public partial class Specification
   {
      #region Variant Generator
      /// <summary>
      /// One instance serves one original product and one data source. Both reach the base class
      /// and are read back there as Original and DataSource.
      /// </summary>
      public class Generator : VariantGeneratorBase
      {
         public Generator(Product original, IDataSource dataSource)
            : base(original, dataSource)
         {
         }

         public override UnitType UnitType
         {
            // Every variant from this generator reports the recuperation unit type, whatever
            // heater or cooler it has.
            get { return UnitType.Recuperation; }
         }

         /// <summary>
         /// The eight heater/cooler combinations offered, all vertical. Electric heater without a
         /// cooler is not offered.
         /// </summary>
         protected override void FillAllOptions(HashSet<Options> possibleVariants)
         {
            possibleVariants.Add(new Options()
            {
               Construction = Construction.Vertical,
               Heater = Options.HeaterType.WaterHeater,
               Cooler = Options.CoolerType.DirectEvaporator,
            });

            possibleVariants.Add(new Options()
            {
               Construction = Construction.Vertical,
               Heater = Options.HeaterType.WaterHeater,
               Cooler = Options.CoolerType.WaterCooler,
            });

            possibleVariants.Add(new Options()
            {
               Construction = Construction.Vertical,
               Heater = Options.HeaterType.WaterHeater,
               Cooler = Options.CoolerType.NoCooler,
            });

            possibleVariants.Add(new Options()
            {
               Construction = Construction.Vertical,
               Heater = Options.HeaterType.NoHeater,
               Cooler = Options.CoolerType.DirectEvaporator,
            });

            possibleVariants.Add(new Options()
            {
               Construction = Construction.Vertical,
               Heater = Options.HeaterType.NoHeater,
               Cooler = Options.CoolerType.WaterCooler,
            });

            possibleVariants.Add(new Options()
            {
               Construction = Construction.Vertical,
               Heater = Options.HeaterType.NoHeater,
               Cooler = Options.CoolerType.NoCooler,
            });
            
            possibleVariants.Add(new Options()
            {
               Construction = Construction.Vertical,
               Heater = Options.HeaterType.ElectricHeater,
               Cooler = Options.CoolerType.DirectEvaporator,
            });

            possibleVariants.Add(new Options()
            {
               Construction = Construction.Vertical,
               Heater = Options.HeaterType.ElectricHeater,
               Cooler = Options.CoolerType.WaterCooler,
            });
            
         }

         /// <summary>
         /// Each option pair goes through one heater branch and one cooler branch. A "no" choice
         /// sets the component to null, and any other choice replaces it with a fresh clone from
         /// the data source.
         /// </summary>
         protected override Product CreateVariant(Options options)
         {
            var original = Original.CloneWithoutSpecification();
            // Conditions are taken from the original specification rather than the clone, so
            // matching uses the original's unit size and owner type.
            var orgSpecification = Original.Specification as Specification;
            // The clone is changed with specification re-application suppressed, then attached to
            // a specification-less copy of the original product.
            var specification = Original.Specification.CloneWithContext(CloningContext) as Specification;

            using (specification.SuppressSpecificationSet(true))
            {
               // Every generated variant has the bypass.
               specification.Data.Recuperator.Specification.As<G3.DuoventModularDV.Recuperator.Specification>().HasBypass = true;

               if (options.Heater == Options.HeaterType.NoHeater)
               {
                  // A null heater removes the heater from the variant.
                  specification.Data.Heater = null;
               }
               else if (options.Heater == Options.HeaterType.WaterHeater)
               {
                  var condition = orgSpecification.WaterHeaterCondition;

                  // Conditions come from the original specification and so use its owner. First
                  // throws if the data source has no matching component.
                  specification.Data.Heater = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
               }
               else if (options.Heater == Options.HeaterType.ElectricHeater)
               {
                  // keine Auswahl
               }

               // Setting both the heater and the cooler gives a two-component variant. SetToOwner
               // later checks its heater/cooler order against the valid vertical configurations.
               if (options.Cooler == Options.CoolerType.DirectEvaporator)
               {
                  var condition = orgSpecification.DirectEvaporatorCondition;

                  // DirectEvaporatorCondition rejects every product while the original owner has
                  // no type, so First then throws because nothing matches. A match only needs a
                  // unit type that starts with the size, so "8500…" is accepted for size 8500.
                  specification.Data.Cooler = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
               }
               else if (options.Cooler == Options.CoolerType.WaterCooler)
               {
                  var condition = orgSpecification.WaterCoolerCondition;

                  // A water cooler matches only when its unit type equals the size exactly, for
                  // example "10100".
                  specification.Data.Cooler = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
               }
               else if (options.Cooler == Options.CoolerType.NoCooler)
               {
                  specification.Data.Cooler = null;
               }
            }

            // The specification is attached after the suppression scope has ended, so suppression
            // is no longer in effect when the product receives it.
            original.Specification = specification;

            return original;
         }
      }
      #endregion
   }

}
