/*
 * Builds the heater and cooler variants offered for this unit and turns each chosen combination
 * into a separate product. FillAllOptions supplies the combinations, and the base
 * VariantGeneratorBase calls CreateVariant for each of them. CreateVariant clones the original
 * product without its specification and clones the specification in the generator's
 * CloningContext. It then edits that copy inside a SuppressSpecificationSet scope: it enables
 * bypass and picks heater and cooler components from the data source, using the conditions of the
 * original specification. The edited specification is attached to the product copy only after all
 * edits are done.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Specifications;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;

namespace AlvoNor.Products.G3.DuoventModularRV
{
  partial class Specification
  {
    /// <summary>
    /// Options for variant generation of DuoventModularRV
    /// </summary>
    public class Generator : VariantGeneratorBase
    {
      /// <summary>
      /// Initializes a new instance of the <see cref="Generator"/> class.
      /// </summary>
      /// <param name="original">The original.</param>
      /// <param name="dataSource">The data source.</param>
      public Generator(Product original, IDataSource dataSource)

        : base(original, dataSource)
      {
      }

      /// <summary>
      /// Gets the type of the unit.
      /// </summary>
      /// <value>The type of the unit.</value>
      public override UnitType UnitType
      {
        get
        {
          // Every variant produced here is reported as a recuperation unit.
          return UnitType.Recuperation;
        }
      }

      /// <summary>
      /// Fills all options.
      /// </summary>
      /// <param name="possibleVariants">The possible variants.</param>
      protected override void FillAllOptions(HashSet<Options> possibleVariants)
      {
        // Eight combinations, all vertical. Water heater and no heater are each paired with all
        // three cooler choices. Electric heater is paired only with a direct evaporator or a water
        // cooler, so there is no electric-heater-only variant.
        possibleVariants.Add(new VariantGeneratorBase.Options() { Construction = Construction.Vertical, Heater = Options.HeaterType.WaterHeater, Cooler = Options.CoolerType.DirectEvaporator });
        possibleVariants.Add(new VariantGeneratorBase.Options() { Construction = Construction.Vertical, Heater = Options.HeaterType.WaterHeater, Cooler = Options.CoolerType.WaterCooler });
        possibleVariants.Add(new VariantGeneratorBase.Options() { Construction = Construction.Vertical, Heater = Options.HeaterType.WaterHeater, Cooler = Options.CoolerType.NoCooler });
        possibleVariants.Add(new VariantGeneratorBase.Options() { Construction = Construction.Vertical, Heater = Options.HeaterType.NoHeater, Cooler = Options.CoolerType.DirectEvaporator });
        possibleVariants.Add(new VariantGeneratorBase.Options() { Construction = Construction.Vertical, Heater = Options.HeaterType.NoHeater, Cooler = Options.CoolerType.WaterCooler });
        possibleVariants.Add(new VariantGeneratorBase.Options() { Construction = Construction.Vertical, Heater = Options.HeaterType.NoHeater, Cooler = Options.CoolerType.NoCooler });
        possibleVariants.Add(new VariantGeneratorBase.Options() { Construction = Construction.Vertical, Heater = Options.HeaterType.ElectricHeater, Cooler = Options.CoolerType.DirectEvaporator });
        possibleVariants.Add(new VariantGeneratorBase.Options() { Construction = Construction.Vertical, Heater = Options.HeaterType.ElectricHeater, Cooler = Options.CoolerType.WaterCooler });

      }

      /// <summary>
      /// Creates the variant.
      /// </summary>
      /// <param name="options">The options.</param>
      /// <returns>The created variant.</returns>
      protected override Product CreateVariant(Options options)
      {
        // The product copy has no specification at first. The cloned specification is assigned at
        // the end, so the product never sees a half-edited specification.
        Product product = Original.CloneWithoutSpecification();
        // The original specification is kept only to read its selection conditions. Those
        // conditions use the original's UnitSize and Owner, not the clone's.
        Specification origSpecification = Original.Specification as Specification;
        Specification spec = Original.Specification.CloneWithContext(CloningContext) as Specification;

        // All component edits happen inside this suppression scope. The scope is closed before the
        // specification is assigned to the product.
        using (spec.SuppressSpecificationSet(true))
        {

          // The cast assumes the cloned recuperator uses this unit's own recuperator specification
          // type. If it does not, dataRec is null and the next line throws.
          var dataRec = (spec.Data.Recuperator.Specification as AlvoNor.Products.G3.DuoventModularRV.Recuperator.Specification);
          dataRec.HasBypass = true;

          // No branch for ElectricHeater exists, so an electric-heater variant keeps whatever
          // heater the cloned specification already had.
          if (options.Heater == Options.HeaterType.NoHeater)
          {
            spec.Data.Heater = null;
          }
          else if (options.Heater == Options.HeaterType.WaterHeater)
          {
            ICondition<Product> condition = origSpecification.WaterHeaterCondition;
            // First() throws InvalidOperationException when no product in the data source
            // satisfies the condition. The match is cloned in the same CloningContext so the
            // variant does not share the catalogue product.
            spec.Data.Heater = DataSource.Query<Product>().Where(p => condition.IsSatisfied(p)).First().CloneWithContext(CloningContext);
          }


          // Each cooler choice either queries the matching condition or sets the cooler to null
          // for NoCooler.
          if (options.Cooler == Options.CoolerType.DirectEvaporator)
          {
            ICondition<Product> condition = origSpecification.DirectEvaporatorCondition;
            spec.Data.Cooler = DataSource.Query<Product>().Where(p => condition.IsSatisfied(p)).First().CloneWithContext(CloningContext);
          }
          else if (options.Cooler == Options.CoolerType.WaterCooler)
          {
            ICondition<Product> condition = origSpecification.WaterCoolerCondition;
            spec.Data.Cooler = DataSource.Query<Product>().Where(p => condition.IsSatisfied(p)).First().CloneWithContext(CloningContext);
          }
          else if (options.Cooler == Options.CoolerType.NoCooler)
          {
            spec.Data.Cooler = null;
          }
        }
        product.Specification = spec;

        return product;
      }
    }
  }
}
