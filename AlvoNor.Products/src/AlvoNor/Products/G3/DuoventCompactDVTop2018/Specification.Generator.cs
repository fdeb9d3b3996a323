/*
 * Builds one product per allowed heater/cooler combination of the vertical unit. FillAllOptions
 * lists the combinations as Options values. CreateVariant turns one of them into a product by
 * cloning the original owner and its specification, forcing the recuperator bypass on, and filling
 * the heater and cooler slots with the first data-source product that matches the original
 * specification's conditions. The original product and data source come in through CreateGenerator
 * and are read back as Original and DataSource.
 */
using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater;
using System.Collections.Generic;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Data;
using LorsaRa.Products.HVAC.Components.Cooler;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018
{
    public partial class Specification
    {
        /// <summary>
        /// Creates the specification for a variant generator.
        /// </summary>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        public IVariantGenerator CreateGenerator(IDataSource dataSource)
        {
            // Variants are cloned from the current owner, so the owner must be set.
            return new Generator(Owner, dataSource);
        }

        /// <summary>
        /// Generator for all variations of the unit.
        /// </summary>
        public class Generator : VariantGeneratorBase
        {

            /// <summary>
            /// Both arguments go to the base class. CreateVariant reads them back as Original and
            /// DataSource.
            /// </summary>
            public Generator(Product original, IDataSource dataSource) : base(original, dataSource)
            {

            }

            /// <summary>
            /// Eight heater/cooler combinations, all vertical. Electric heater with no cooler is
            /// not offered.
            /// </summary>
            protected override void FillAllOptions(HashSet<Options> possibleVariants)
            {
                // The water heater group pairs a water heater with each cooler choice, including
                // no cooler.
                possibleVariants.Add(new Options()
                {
                    Construction = Construction.Vertical,
                    Heater = Options.HeaterType.WaterHeater,
                    Cooler =  Options.CoolerType.DirectEvaporator,
                });
                possibleVariants.Add(new Options()
                {
                    Construction = Construction.Vertical,
                    Heater = Options.HeaterType.WaterHeater,
                    Cooler =  Options.CoolerType.WaterCooler,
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
                    Cooler =  Options.CoolerType.DirectEvaporator,
                });
                possibleVariants.Add(new Options()
                {
					Construction = Construction.Vertical,
                    Heater = Options.HeaterType.NoHeater,
                    Cooler =  Options.CoolerType.WaterCooler,
                });
                possibleVariants.Add(new Options()
                {
					Construction = Construction.Vertical,
                    Heater = Options.HeaterType.NoHeater,
                    Cooler = Options.CoolerType.NoCooler,
                });

                // Electric heater rows exist only with a cooler. CreateVariant leaves the heater
                // slot as cloned for them.
                possibleVariants.Add(new Options()
                {
					Construction = Construction.Vertical,
                    Heater = Options.HeaterType.ElectricHeater,
                    Cooler =  Options.CoolerType.DirectEvaporator,
                });
                possibleVariants.Add(new Options()
                {
					Construction = Construction.Vertical,
                    Heater = Options.HeaterType.ElectricHeater,
                    Cooler =  Options.CoolerType.WaterCooler,
                });
            }

            protected override Product CreateVariant(Options options)
            {
               
                // The product is cloned without a specification, and the cloned specification is
                // attached only after every change is made. Set is suppressed during the changes
                // and not triggered on attach.
                Product p = Original.CloneWithoutSpecification();
                // The original must carry this class's specification, because both casts and the
                // recuperator cast below rely on it.
                Specification originalSpec = Original.Specification as Specification;
                Specification spec = Original.Specification.CloneWithContext(CloningContext) as Specification;

                using (spec.SuppressSpecificationSet())
                {
                    (spec.Data.Recuperator.Specification as AlvoNor.Products.G3.DuoventCompactDVTop2018.Recuperator.Specification).HasBypass = true;
                    // One query object serves every lookup in both switches below.
                    var q = DataSource.Query<Product>();

                    //Heater
                    switch (options.Heater)
                    {
                        case Options.HeaterType.NoHeater:
                            // Clearing the heater drops its code from the type string that
                            // CreateTypeOrPriceListKey builds.
                            spec.Data.Heater = null;
                            break;
                        case Options.HeaterType.WaterHeater:
                            // The conditions come from the original specification, so matching
                            // uses its unit size.
                            spec.Data.Heater = FindFirstAndClone(q, originalSpec.WaterHeaterCondition);
                            break;
                        // Electric heater variants keep whatever heater was cloned from the
                        // original.
                        case Options.HeaterType.ElectricHeater:
                            //No electric heater for this unit
                            break;
                        // Unlisted heater values leave the cloned heater unchanged.
                        default:
                            break;
                    }

                    // Cooler
                    switch (options.Cooler)
                    {
                        case Options.CoolerType.DirectEvaporator:
                            // For example, with size 1500 only a direct evaporator whose current
                            // type contains " 1500 " is taken.
                            spec.Data.Cooler = FindFirstAndClone(q, originalSpec.DirectEvaporatorCondition);
                            break;

                        case Options.CoolerType.WaterCooler:
                            // The water cooler must report a unit type exactly equal to the size
                            // text, such as "1500".
                            spec.Data.Cooler = FindFirstAndClone(q, originalSpec.WaterCoolerCondition);
                            break;

                        case Options.CoolerType.NoCooler:
                            // Removing the cooler also removes its DX, DXr or DCC code from the
                            // type string.
                            spec.Data.Cooler = null;
                            break;

                        // Unlisted cooler values keep the cooler cloned from the original.
                        default:
                            break;
                    }
                }

                // The specification is attached only after the suppression scope has closed, so
                // every change above is already in place when the product receives it.
                p.Specification = spec;
                return p;
            }

            public override UnitType UnitType
            {
                get
                {
                    // Every variant this generator produces is reported as a recuperation unit.
                    return UnitType.Recuperation;
                }
            }

        }
    }
}
