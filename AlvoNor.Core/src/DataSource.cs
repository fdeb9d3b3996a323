/*
 * Wraps a compressed XML source and serves cached products, groups, hx diagrams and data from it.
 * On the first query it reads those items, creates a variant generator for each product whose
 * specification asks for one, runs the basic generator, and closes the inner source. Each product
 * query first runs the variant generators for the current unit type and options, then any product
 * generators queued by AddProductGeneratorSources, and returns the grown list. Loading, generation
 * and queueing all lock on the product list, and only cancellation is signalled from outside that
 * lock.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Modelling;
using LorsaRa.Physics.Flows.Characteristics.HxDiagram;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Specifications;
using AlvoNor.Core.DmbCoils;
using AlvoNor.Core.Heatex;
using AlvoNor.Core.OemBat.Cooling.Water;
using AlvoNor.Core.OemBat.DirectEvaporation;
using AlvoNor.Core.OemBat.Heating.Water;
using AlvoNor.Products;
using AlvoNor.Products.G9.Universal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Data = LorsaRa.Data.Data;

namespace AlvoNor.Core
{
  /// <summary>
  /// Representuje zdroj dat.
  /// </summary>
  public class DataSource : LorsaRa.Data.DataSource, IDataSourceClosable, INotifyPropertyChanged
  {
    /// <summary>
    /// These flags take effect on the next Query&lt;Product&gt;, where FlattenOptions turns them
    /// into combinations of cooler, heater, construction and design.
    /// </summary>
    public class GeneratorOptions
    {
      public bool ElectricHeater { get; set; }
      public bool WaterHeater { get; set; }
      public bool WaterCooler { get; set; }
      public bool DirectEvaporator { get; set; }
      public bool HorizontalConstruction { get; set; }
      public bool VerticalConstruction { get; set; }
      public bool RemoteControler { get; set; }
      public UnitType UnitType { get; set; }
    }

    #region Variables

    // Indexovany seznam produktu pro ukladani vsech existujici produktu.
    private List<Product> _products;
    /// <summary>
    /// Products queued by AddProductGeneratorSources wait here until GenerateProducts consumes them
    /// during a product query.
    /// </summary>
    private List<Product> _generateProductsList;
    private List<Data> _data;
    /// <summary>
    /// Stays null until the first query loads it, and CloseInnerDataSource(true) uses that to tell
    /// whether loading finished.
    /// </summary>
    private List<Group> _groups;
    private List<GraphHxDiagram> _hxDiagrams;

    // XML datasource
    private CompressedXmlDataSource _xmlDataSource;

    // generatory jednotek
    private List<IVariantGenerator> _variantGenerators;
    /// <summary>
    /// There is only one options object for the lifetime of the source. Callers change its flags
    /// through CurrentOptions instead of replacing it.
    /// </summary>
    private GeneratorOptions _currentOptions;

    /// <summary>
    /// Nastavi se na true, behem generovani variant.
    /// </summary>
    private bool _skipVariantGeneration;
    /// <summary>
    /// This flag is volatile because CancelVariantGeneration writes it from another thread while
    /// the generation loop reads it under the lock.
    /// </summary>
    private volatile bool _variantGenerationCanceled;

    #endregion

    /// <summary>
    /// Vytvori xml file datasource.
    /// </summary>
    /// <param name="xmlDataSource"></param>
    public DataSource(CompressedXmlDataSource xmlDataSource)
    {
      _xmlDataSource = xmlDataSource;
      // The reader keeps only the four item kinds that Query caches.
      _xmlDataSource.ItemPredicate = i => i is Product || i is Group || i is Data ||
        i is GraphHxDiagram;

      // Activators are registered before any query can make the inner source read data.
      PrepareXMLActivators();

      // Generatory variant.
      _variantGenerators = new();

      // Inicializace generatoru.
      // Vytvori se jenom jednou
      _products = new List<Product>(1000);
      _data = new List<Data>(1000);
      _currentOptions = new GeneratorOptions();
      _generateProductsList = new List<Product>();
      // Instance points to the most recently constructed source, and GenerateProducts hands it to
      // the specification generators.
      Instance = this;
    }

    public static DataSource Instance { get; private set; }

    /// <inheritdoc cref="IDataSource.Name"/>
    public override string Name
    {
      get
      {
        return _xmlDataSource.Name;
      }
    }

    /// <inheritdoc cref="IDataSource.Version"/>
    public override Version Version
    {
      get
      {
        return _xmlDataSource.Version;
      }
    }

    public GeneratorOptions CurrentOptions
    {
      get
      {
        return _currentOptions;
      }
    }

    /// <summary>
    /// Always reports that there are no unsaved changes.
    /// </summary>
    public bool HasChanges { get => false; }

    /// <inheritdoc cref="LorsaRa.Data.DataSource.Query{T}"/>
    public override IQueryable<T> Query<T>()
    {
      // The monitor is reentrant, so a generator that queries again on the same thread enters here
      // while generation is still running.
      lock (_products)
      {
        // Loading depends on an empty product list, so it happens on the first query of any type,
        // not only of products.
        if (_products.Count == 0)
        {
          FillProductList(_xmlDataSource.Query<Product>());
          _groups = _xmlDataSource.Query<Group>().ToList();
          _hxDiagrams = _xmlDataSource.Query<GraphHxDiagram>().ToList();

          // Closes the inner source only if products, groups and diagrams were all obtained.
          CloseInnerDataSource(true);
          AlvoNor.Products.Helper.DataSource = this;
        }

        IQueryable<T> result = null;

        // -------------------------------------------------
        if (typeof(T) == typeof(Product))
        {
          // During GenerateVariants this flag is true, so a nested product query from a generator
          // does not start another round.
          if (!_skipVariantGeneration && _variantGenerators.Count > 0)
          {
            GeneratorOptions options = CurrentOptions;

            // Only generators whose unit type matches the current options run, and each receives
            // every flattened combination.
            GenerateVariants(options.UnitType, FlattenOptions(options));
          }

          GenerateProducts();

          // Pokud je volano pro produkty, vrati se vsechny existujici produkty.
          result =
            (LorsaRa.Common.Collections.Helper.CloneOnlyList(_products) as IList<T>).AsQueryable();
        }
        // -------------------------------------------------
        else if (typeof(T) == typeof(Group))
        {
          result = (_groups as IList<T>).AsQueryable();
        }
        else if (typeof(T) == typeof(GraphHxDiagram))
        {
          result = (_hxDiagrams as IList<T>).AsQueryable();
        }
        else if (typeof(T) == typeof(Data))
        {
          result = (_data as IList<T>).AsQueryable();
        }
        else if (_xmlDataSource != null)
        {
          // Any other type is forwarded to the inner XML source.
          result = _xmlDataSource.Query<T>();
        }
        else
        {
          throw new InvalidOperationException("Unsuported type.");
        }
        // -------------------------------------------------

        return result;
      }
    }

    /// <summary>
    /// Pokud probiha generovani variant, dojde k prerušeni.
    /// </summary>
    public void CancelVariantGeneration()
    {
      // Not locked on _products, because Query holds that lock for the whole generation.
      _variantGenerationCanceled = true;
    }

    /// <summary>
    /// Prida dalsi varianty. Do listu se pridaji produkty se specifikaci
    /// IProductVariantGenerator. Produkty se pak postupne generuji
    /// pri volani metody nebo nastaveni dat.
    /// </summary>
    /// <param name="products">Produkty k vygenerovani.</param>
    public void AddProductGeneratorSources(IEnumerable<Product> products)
    {
      lock (_products)
      {
        // A null or empty batch is ignored and nothing is queued.
        if (products.IsNullOrEmpty())
        {
          return;
        }

        // Queueing does no work yet. The products are expanded on the next Query<Product>, and
        // duplicates are removed there.
        _generateProductsList.Add(products);
      }
    }

    /// <inheritdoc cref="IDataSourceClosable.Close"/>
    public void Close()
    {
      CloseInnerDataSource(false);
    }

    /// <summary>
    /// Vygeneruje vsechny zbyvajici varianty jednotek.
    /// </summary>
    public void GenerateAllRemainingVariants()
    {
      lock (_products)
      {
        // Bacha na poradi maze se list!
        for (int i = _variantGenerators.Count - 1; i >= 0; i--)
        {
          IVariantGenerator generator = _variantGenerators[i];

          _variantGenerators.RemoveAt(i);
          generator.GenerateRemainingVariants(_products);
        }
      }
    }

    public Product FindProduct(string type)
    {
      // This call goes through Query<Product>, so it can trigger pending generation first. The
      // product type must match exactly.
      return Query<Product>().FirstOrDefault(p => p.Type != null && p.Type.Current == type);
    }

    protected override bool GetIsAvailable()
    {
      return true;
    }

    /// <summary>
    /// Uzavre vnitrni datasource.
    /// </summary>
    /// <param name="onlyWhenLoadingIsFinished">True, pokud se chce zavrit datasource jen pokud je nacteni uspesne DOKONCENO</param>
    private void CloseInnerDataSource(bool onlyWhenLoadingIsFinished)
    {
      lock (_products)
      {
        if (onlyWhenLoadingIsFinished)
        {
          // All three collections must be loaded, so a failed or partial load leaves the inner
          // source open.
          if (_products.Count > 0 && _groups != null && _hxDiagrams != null && _xmlDataSource != null)
          {
            _xmlDataSource.Close();
          }
        }
        else
        {
          // Closes the inner source regardless of how far loading got.
          if (_xmlDataSource != null)
          {
            _xmlDataSource.Close();
          }
        }
      }
    }

    /// <summary>
    /// Vygeneruje varianty pro vybrany parametry.
    /// </summary>
    /// <param name="options">Seznam moznych variant provedeni.</param>
    private void GenerateVariants(UnitType unitType, HashSet<VariantGeneratorBase.Options> options)
    {
      _skipVariantGeneration = true;
      // The cancel flag is cleared first, so a request made before this run started does not stop
      // it.
      _variantGenerationCanceled = false;

      // Od konce projizdi varianty a odstranuje zarazene generatory.
      for (int i = _variantGenerators.Count - 1; i >= 0; i--)
      {
        // Cancellation is checked once per generator, so a generator that is already running
        // finishes. Generators not yet reached stay in the list for a later query.
        if (_variantGenerationCanceled)
        {
          _variantGenerationCanceled = false;
          _skipVariantGeneration = false;
          break;
        }

        IVariantGenerator vg = _variantGenerators[i];

        if (vg.UnitType == unitType)
        {
          vg.GenerateVariants(options, _products);

          // A matching generator that can still produce variants stays registered for later
          // queries with other options.
          if (!vg.CanGenerateAnotnerVariants)
          {
            _variantGenerators.RemoveAt(i);
          }
        }
      }

      // Both flags are reset so the next product query can generate again.
      _skipVariantGeneration = false;
      _variantGenerationCanceled = false;
    }

    /// <summary>
    /// Vygeneruje prida produkty do seznamu produktus.
    /// </summary>
    private void GenerateProducts()
    {
      if (_generateProductsList.Count == 0)
      {
        return;
      }

      // Distinct drops products queued more than once, judged by their equality.
      Product[] products =
        _generateProductsList.Distinct().ToArray();

      // The queue is emptied before generating, so a failing generator cannot cause the same
      // source to be processed again.
      _generateProductsList.Clear();

      List<IProductGenerator> generators = new List<IProductGenerator>();

      foreach (var product in products)
      {
        if (product.Specification is IProductGeneratorSource pgs)
        {
          // The list is reused for each source product and cleared so earlier generators are not
          // run twice.
          generators.Clear();
          pgs.CreateGenerators(Instance, generators);

          foreach (IProductGenerator generator in generators)
          {
            // A failure is logged and the remaining generators still run. Products a failing
            // generator added before throwing stay in the list.
            try
            {
              generator.GenerateProducts(_products);
            }
            catch (Exception ex)
            {
              ApplicationLog.Instance.AddException(ex);
            }
          }
        }
      }

      _generateProductsList.Clear();
    }

    /// <summary>
    /// Prida seznam produktu do kolekce.
    /// </summary>
    /// <param name="products">Seznam produktu.</param>
    private void FillProductList(IEnumerable<Product> products)
    {
      if (products == null)
      {
        return;
      }

      foreach (Product product in products)
      {
        // Every loaded product is kept, even when it also supplies a variant generator.
        _products.Add(product);

        if (product.Specification is IVariantGeneratorSource vgs)
        {
          _variantGenerators.Add(vgs.CreateGenerator(this));
        }
      }

      // The basic generator runs once, after all loaded products and their variant generators are
      // in place.
      new Generator(this).GenerateProducts(_products);
    }

    /// <summary>
    /// Z nakonfigurovaneho ovladace vyrobi serazeny seznam moznosti.
    /// </summary>
    /// <param name="options">Konfigurace ovladace.</param>
    /// <returns>Seznam moznych variant provedeni.</returns>
    private HashSet<VariantGeneratorBase.Options> FlattenOptions(GeneratorOptions options)
    {
      // None is always added as a cooler and a heater choice, so a unit without them is always
      // offered. For example, water cooler, electric heater and horizontal only give 2 coolers × 2
      // heaters × 1 construction × 2 designs = 8 combinations. With neither construction flag set,
      // the result is empty.
      List<VariantGeneratorBase.Options.CoolerType> coolers =
        new List<VariantGeneratorBase.Options.CoolerType>(3);
      List<VariantGeneratorBase.Options.HeaterType> heaters = new List<VariantGeneratorBase.Options.HeaterType>(3);
      List<Construction> constructions = new List<Construction>(2);
      HashSet<VariantGeneratorBase.Options> otions = new HashSet<VariantGeneratorBase.Options>();

      if (options.WaterCooler)
      {
        coolers.Add(VariantGeneratorBase.Options.CoolerType.Water);
      }
      if (options.DirectEvaporator)
      {
        coolers.Add(VariantGeneratorBase.Options.CoolerType.DirectEvaporator);
      }

      coolers.Add(VariantGeneratorBase.Options.CoolerType.None);

      if (options.WaterHeater)
      {
        heaters.Add(VariantGeneratorBase.Options.HeaterType.Water);
      }
      if (options.ElectricHeater)
      {
        heaters.Add(VariantGeneratorBase.Options.HeaterType.Electric);
      }

      heaters.Add(VariantGeneratorBase.Options.HeaterType.None);

      ConstructionDesign[] constructionDesigns = null;

      // The service design is added only when horizontal is selected, but then it applies to
      // vertical construction as well.
      if (options.HorizontalConstruction)
      {
        constructionDesigns = new ConstructionDesign[] {
          ConstructionDesign.Normal,
          ConstructionDesign.Service
        };
      }
      else
      {
        constructionDesigns = new ConstructionDesign[] {
          ConstructionDesign.Normal };
      }

      if (options.HorizontalConstruction)
      {
        constructions.Add(Construction.Horizontal);
      }

      if (options.VerticalConstruction)
      {
        constructions.Add(Construction.Vertical);
      }

      foreach (VariantGeneratorBase.Options.CoolerType cooler in coolers)
      {
        foreach (VariantGeneratorBase.Options.HeaterType heater in heaters)
        {
          foreach (Construction construction in constructions)
          {
            foreach (ConstructionDesign constructionDesign in constructionDesigns)
            {
              otions.Add(new VariantGeneratorBase.Options(construction, constructionDesign, heater,
                      cooler, options.RemoteControler));
            }
          }
        }
      }

      return otions;
    }

    /// <summary>
    /// Prida vsechny activatory.
    /// </summary>
    private void PrepareXMLActivators()
    {
      // The callback receives the reader and fills its activator and parser tables. The five
      // characteristic keys from the data are mapped to local activators before the library
      // helpers register their own.
      _xmlDataSource.Reader.Initializators.Add(reader =>
      {
        reader.Activators["AlvoNor.DmbCoils.WaterHeatingCharacteristic"] =
          new WaterHeatingCharacteristic.Activator();

        reader.Activators["AlvoNor.Heatex.RecuperationCharacteristic"] =
          new RecuperationCharacteristic.Activator();

        reader.Activators["AlvoNor.OemBat.Cooling.Water.Characteristic"] =
          new AlvoNor.Core.OemBat.Cooling.Water.Characteristic.Activator();

        reader.Activators["AlvoNor.OemBat.DirectEvaporation.Characteristic"] =
          new AlvoNor.Core.OemBat.DirectEvaporation.Characteristic.Activator();

        reader.Activators["AlvoNor.OemBat.Heating.Water.Characteristic"] =
          new AlvoNor.Core.OemBat.Heating.Water.Characteristic.Activator();

        LorsaRa.Common.Helper.AddXMLBasicTypeDeserializators(
          reader.Version, reader.Activators, reader.XmlParsers);

        LorsaRa.Common.Helper.AddXMLActivators(reader.Version,
          reader.Activators, reader.XmlParsers);

        LorsaRa.Data.Helper.AddXMLActivators(reader.Version,
          reader.Activators, reader.XmlParsers);

        LorsaRa.Math.Helper.AddXMLActivators(reader.Version,
          reader.Activators, reader.XmlParsers);

        LorsaRa.Modelling.Helper.AddXMLActivators(reader.Version,
          reader.Activators, reader.XmlParsers);

        LorsaRa.Physics.Helper.AddXMLActivators(reader.Version,
          reader.Activators, reader.XmlParsers);

        LorsaRa.Products.Helper.AddXMLActivators(reader.Version,
          reader.Activators, reader.XmlParsers);

        LorsaRa.Products.Electrical.Helper.AddXMLActivators(reader.Version,
          reader.Activators, reader.XmlParsers);

        AlvoNor.Products.Helper.AddXMLActivators(reader.Version,
          reader.Activators, reader.XmlParsers);
      });
    }
  }
}
