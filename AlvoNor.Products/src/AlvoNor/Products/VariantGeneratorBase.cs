/*
 * Base for generators that turn an original product into variants, one per combination of heater,
 * cooler, construction, design and remote-controller options. The constructor asks the subclass to
 * fill the set of pending options. GenerateVariants then consumes the options that match a request
 * and builds each through the subclass's CreateVariant. Each consumed option is removed from the
 * pending set whether or not building succeeds. FindFirstAndClone lets CreateVariant copy products
 * from a query using the cloning context, which is renewed for every variant.
 */
using LorsaRa.Common;
using LorsaRa.Common.Contexts;
using LorsaRa.Products;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products
{
    public abstract class VariantGeneratorBase : IVariantGenerator
    {
        public VariantGeneratorBase(LorsaRa.Products.Product original, IDataSource dataSource)
        {
            _dataSource = dataSource;
            _original = original;
            _allOptions = new HashSet<VariantGeneratorBase.Options>();
            // FillAllOptions runs inside this base constructor, so a subclass override runs before
            // the subclass constructor body. It can rely only on the original and the data source
            // set above.
            FillAllOptions(_allOptions);
        }
        public abstract UnitType UnitType { get; }
        protected abstract LorsaRa.Products.Product CreateVariant(VariantGeneratorBase.Options options);
        protected abstract void FillAllOptions(HashSet<VariantGeneratorBase.Options> possibleVariants);
        protected CloningContext CloningContext { get; private set; } = new CloningContext(false);
        public LorsaRa.Products.Product Original
        {
            get
            {
                return _original;
            }
        }
        public IDataSource DataSource
        {
            get
            {
                return _dataSource;
            }
        }
        public bool CanGenerateAnotnerVariants
        {
            get
            {
                // Turns false once every pending option has been consumed, whether its variant was
                // built or not.
                return _allOptions.Count > 0;
            }
        }
        public IEnumerable<VariantGeneratorBase.Options> AllOptions
        {
            get
            {
                return _allOptions;
            }
        }
        protected IEqualityComparer<VariantGeneratorBase.Options> OptionsComparer
        {
            get
            {
                // Built lazily around OptionsEquals, so subclasses can change which option fields
                // count for a match.
                if (_optionsComparer == null)
                {
                    _optionsComparer = ComparisonHelper.ToEqualityComparer(new EqualityComparison<VariantGeneratorBase.Options>(OptionsEquals), null);
                }
                return _optionsComparer;
            }
        }
        public void GenerateVariants(HashSet<VariantGeneratorBase.Options> optionsList, List<LorsaRa.Products.Product> products)
        {
            // Loops over a snapshot array because matched options are removed from the set during
            // the loop.
            foreach (VariantGeneratorBase.Options option in _allOptions.ToArray<VariantGeneratorBase.Options>())
            {
                // Matching uses OptionsComparer in a linear scan of the request, not the request
                // set's own hashing.
                if (optionsList.Contains(option, this.OptionsComparer))
                {
                    // The option is removed before building, so one whose variant fails is not
                    // tried again.
                    _allOptions.Remove(option);
                    LorsaRa.Products.Product variant = null;
                    try
                    {
                        // Each variant is cloned in a context of its own, so no two variants share a part.
                        CloningContext = new CloningContext(false);
                        variant = CreateVariant(option);
                    }
                    catch
                    {
                        // Any exception from building drops this variant, and the loop moves on to
                        // the next option.
                        variant = null;
                    }
                    if (variant != null)
                    {
                        products.Add(variant);
                    }
                }
            }
        }
        public void GenerateRemainingVariants(List<LorsaRa.Products.Product> products)
        {
            // Passing the pending set as the request matches every option. Each option is tested
            // before it is removed, so all remaining variants are attempted.
            this.GenerateVariants(_allOptions, products);
        }
        protected virtual bool OptionsEquals(VariantGeneratorBase.Options a, VariantGeneratorBase.Options b)
        {
            // Default struct equality compares all five option fields.
            return a.Equals(b);
        }
        protected LorsaRa.Products.Product FindFirstAndClone(IQueryable<LorsaRa.Products.Product> products, LorsaRa.Common.Conditions.ICondition<LorsaRa.Products.Product> condition)
        {
            // Returns a clone of the first product that satisfies the condition, in the query's
            // order.
            foreach (LorsaRa.Products.Product product in products)
            {
                if (condition.IsSatisfied(product))
                {
                    return product.CloneWithContext(CloningContext);
                }
            }
            // No match throws. When called from CreateVariant, the exception is caught in
            // GenerateVariants and that variant is skipped.
            throw new InvalidOperationException();
        }
        private IEqualityComparer<VariantGeneratorBase.Options> _optionsComparer;
        private LorsaRa.Products.Product _original;
        private HashSet<VariantGeneratorBase.Options> _allOptions;
        private IDataSource _dataSource;

        /// <summary>
        /// One variant's choice of construction, design, heater, cooler and remote controller.
        /// </summary>
        public struct Options
        {
            public Options(Construction construction, ConstructionDesign constructionDesign, VariantGeneratorBase.Options.HeaterType heaterType, VariantGeneratorBase.Options.CoolerType coolerType, bool remoteConroler = false)
            {
                Construction = construction;
                ConstructionDesign = constructionDesign;
                this.Heater = heaterType;
                this.Cooler = coolerType;
                this.RemoteConroler = remoteConroler;
            }
            public static VariantGeneratorBase.Options.CoolerType[] AllCollers
            {
                get
                {
                    // Each of these lists returns a new array per call, holding every distinct
                    // value once without the alias names.
                    return new VariantGeneratorBase.Options.CoolerType[]
                    {
                        VariantGeneratorBase.Options.CoolerType.NoCooler,
                        VariantGeneratorBase.Options.CoolerType.WaterCooler,
                        VariantGeneratorBase.Options.CoolerType.DirectEvaporator
                    };
                }
            }
            public static VariantGeneratorBase.Options.HeaterType[] AllHeaters
            {
                get
                {
                    return new VariantGeneratorBase.Options.HeaterType[]
                    {
                        VariantGeneratorBase.Options.HeaterType.NoHeater,
                        VariantGeneratorBase.Options.HeaterType.WaterHeater,
                        VariantGeneratorBase.Options.HeaterType.ElectricHeater
                    };
                }
            }
            public static Construction[] AllConstructions
            {
                get
                {
                    return new Construction[]
                    {
                        AlvoNor.Products.Construction.Horizontal,
                        AlvoNor.Products.Construction.Vertical
                    };
                }
            }
            public static ConstructionDesign[] AllConstructionDesignes
            {
                get
                {
                    return new ConstructionDesign[]
                    {
                        AlvoNor.Products.ConstructionDesign.FloorDesign,
                        AlvoNor.Products.ConstructionDesign.CeilingDesign
                    };
                }
            }
            public VariantGeneratorBase.Options.HeaterType Heater { get; set; }
            public VariantGeneratorBase.Options.CoolerType Cooler { get; set; }
            public Construction Construction { get; set; }
            public ConstructionDesign ConstructionDesign { get; set; }
            public bool RemoteConroler { get; set; }
            public enum CoolerType
            {
                NoCooler,
                WaterCooler,
                DirectEvaporator,
                /// <summary>
                /// Aliases share the numeric value of their original member, so None and NoCooler
                /// compare equal.
                /// </summary>
                None = NoCooler,
                Water = WaterCooler
            }
            public enum HeaterType
            {
                NoHeater,
                WaterHeater,
                ElectricHeater,
                None = NoHeater,
                Water = WaterHeater,
                Electric = ElectricHeater
            }
        }
    }
}
