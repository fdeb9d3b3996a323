using System;
using System.Linq;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Products.Connections;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Properties;
using LorsaRa.Common.XML;

namespace LorsaRa.Products.HVAC.Units;

/// <summary>
/// A base class for all compound specifications which can use a regulator.
/// </summary>
/// <seealso cref="CompoundSpecificationWithPorts" />
/// <seealso cref="ISpecificationWithRegulator" />
/// <seealso cref="IHaveDynamicProperties" />
public abstract class Specification :
  CompoundSpecificationWithPorts,
  ISpecificationWithRegulator
{
  /// <summary>
  /// The <see cref="IProperty">property</see> for the <see cref="Regulator" />.
  /// </summary>
  public static readonly IProperty RegulatorProperty;

  /// <summary>
  /// Initializes static resources for the <see cref="Specification" />
  /// class.
  /// </summary>
  static Specification()
  {
    // RegulatorProperty - Regulator
    RegulatorProperty = Product.SpecificationProperty.SubProperty(
      LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>(
        nameof(Regulator), true, false)).Do(
      property => Metadata.IsReadOnlyValueAccess[property.Metadata] = false).Do(
      property => Metadata.IsReadOnlyValue[property.Metadata] = false).Do(
      property => Metadata.IsReadOnly[property.Metadata] = false).Do(
      property => Metadata.Group         [property.Metadata] = Resources.Group_Settings).Do(
      property => Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>(nameof(Regulator))));
  }

  /// <summary>
  /// Regulator product; while attached to an owner, its specification's RegulatedProduct points
  /// back at that owner.
  /// </summary>
  private Product _regulator;
  /// <summary>
  /// Created lazily on first access and reset to null in clones so each copy builds factories bound
  /// to itself.
  /// </summary>
  private Model3DFactory _model3DFactory;
  private SchemaSymbolFactory _schemaSymbolFactory;

  /// <summary>
  /// Gets the data.
  /// </summary>
  /// <value>
  /// The data.
  /// </value>
  public new Data Data
  {
    get => base.Data as Data;
    set => base.Data = value;
  }

  /// <summary>
  /// Gets or sets the regulator.
  /// </summary>
  /// <value>The regulator.</value>
  public Product Regulator
  {
    get => _regulator;
    set
    {
      // Setting the same instance is a no-op, so no validation or notification happens.
      if (ReferenceEquals(value, _regulator))
      {
        return;
      }

      ISpecificationBase specification = null;
      if (value is not null)
      {
        specification = value.Specification as ISpecificationBase;
      }

      // Null is always accepted and clears the regulator; a non-null value must pass
      // IsValidRegulator or the setter throws and the old value stays.
      if (value is not null && !IsValidRegulator(specification))
      {
        throw new InvalidOperationException(
          "Regulator is not usable with this specification");
      }

      // The change notification goes through DoOnPropertyChanged, which relinks the old and new
      // regulators to the owner.
      SetValue(nameof(Regulator), value, ref _regulator, true);
    }
  }

  /// <summary>
  /// Gets the factory which creates <see cref="IAppearance3DModel"/>.
  /// </summary>
  /// <value>
  /// The <see cref="Model3DFactory"/> created with specification if it
  /// implements it, otherwise <c>null</c>.
  /// </value>
  public Model3DFactory Model3DFactory
  {
    get
    {
      // A null result from CreateModel3DFactory, or one of another type, is not cached, so
      // creation is tried again on every access.
      if (_model3DFactory == null)
      {
        // Try to create it
        _model3DFactory = CreateModel3DFactory() as Model3DFactory;
      }

      return _model3DFactory;
    }
  }

  /// <summary>
  /// Creates the model 3D factory.
  /// </summary>
  /// <returns><see cref="IProductAppearanceFactory"/>.</returns>
  protected abstract IProductAppearanceFactory CreateModel3DFactory();

  /// <summary>
  /// Gets the factory which creates <see cref="IAppearance"/> with <see cref="ISchemaSymbol"/>.
  /// </summary>
  /// <value>
  /// The <see cref="SchemaSymbolFactory"/> created with specification  if it
  /// implements it, otherwise <c>null</c>.
  /// </value>
  public SchemaSymbolFactory SchemaSymbolFactory
  {
    get
    {
      // As with the 3D factory, a null or non-matching result leads to a retry on each access.
      if (_schemaSymbolFactory == null)
      {
        // Try to create it
        _schemaSymbolFactory = CreateSchemaSymbolFactory() as SchemaSymbolFactory;
      }

      return _schemaSymbolFactory;
    }
  }

  /// <summary>
  /// Creates the schema symbol factory.
  /// </summary>
  /// <returns><see cref="IProductAppearanceFactory"/>.</returns>
  protected abstract IProductAppearanceFactory CreateSchemaSymbolFactory();

  /// <summary>
  /// Gets the properties of specification.
  /// </summary>
  /// <value>
  /// Enumeration of <see cref="IProperty" /> objects.
  /// </value>
  public override IEnumerable<IProperty> SettingsProperties =>
    base.SettingsProperties.Concat(
      RegulatorProperty);

  /// <summary>
  /// Gets or sets function which selects new regulator, when current one
  /// is not valid.
  /// </summary>
  /// <remarks>
  /// This is a callback method that is asked to make a request to the
  /// user for a new regulator.
  /// </remarks>
  /// <value>The select new regulator callback.</value>
  public Func<ISpecificationWithRegulator, Product, Product> SelectNewRegulator { get; set; }

  /// <summary>
  /// Determines whether the specified <paramref name="specification" />
  /// can be used as the <see cref="Regulator" />.
  /// </summary>
  /// <param name="specification">The specification.</param>
  /// <returns>
  /// <c>true</c> if the specified specification is valid as a regulator;
  /// otherwise, <c>false</c>.
  /// </returns>
  public virtual bool IsValidRegulator(ISpecificationBase specification) =>
      specification is ICompoundSpecification;

  /// <summary>
  /// Serializes object into the <paramref name="data" />.
  /// </summary>
  /// <param name="data">The <see cref="ISerializationData" />.</param>
  public override void Serialize(ISerializationData data)
  {
    base.Serialize(data);

    data.AddReferenceType(_regulator, nameof(Regulator));
  }

  /// <summary>
  /// Gets the appearance factories for this specification.
  /// </summary>
  /// <value>The appearance factories.</value>
  protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
  {
    // Only factories that exist are yielded, so the sequence may be empty.
    get
    {
      if (Model3DFactory != null)
      {
        yield return Model3DFactory;
      }

      if (SchemaSymbolFactory != null)
      {
        yield return SchemaSymbolFactory;
      }
    }
  }

  /// <summary>
  /// Gets a value indicating whether the <see cref="Data" /> of this
  /// specification is valid in regards of actuall <see cref="Product" />.
  /// </summary>
  /// <value>
  /// <c>true</c> if <see cref="Data" /> is valid; otherwise,
  /// <c>false</c>.
  /// </value>
  protected override bool DataIsValid => base.DataIsValid && (Data.ShapeDescription != null);

  /// <summary>
  /// Returns <c>true</c> when the specified component should be
  /// removed.
  /// </summary>
  /// <param name="p">The component product to test for removal.</param>
  /// <returns>
  /// <c>true</c> when the specified <paramref name="p" /> is a component
  /// that should be removed; otherwise <c>false</c>.
  /// </returns>
  protected override bool ShouldRemoveComponent(Product p) =>
    (p is null) || !ReferenceEquals(p, _regulator) ? base.ShouldRemoveComponent(p) : false;

  /// <summary>
  /// Sets the <see cref="Specification.Data" /> to the
  /// <see cref="CompoundSpecification.Owner" />.
  /// </summary>
  /// <param name="updateAppearances">
  /// <c>true</c> to update container product appearance; <c>false</c> otherwise. The default value is <c>true</c>.
  /// </param>
  /// <returns><c>true</c> if resources have been modified, <c>false</c> otherwise.</returns>
  /// <remarks>
  /// This method is the opposite of <see cref="CompoundSpecification.GetFromOwner" />.
  /// Different sub-classes perform different actions, but connections to
  /// the <see cref="CompoundSpecification.Owner" /> and its data should
  /// always be set.
  /// </remarks>
  protected override bool SetToOwner(bool updateAppearances)
  {
    // Unlike regulator problems, dimension updates do not set result to true.
    bool result = base.SetToOwner(updateAppearances);

    if (Regulator is not null)
    {
      // Check if regulator is valid
      if (!IsValidRegulator(Regulator.Specification as ISpecificationBase))
      {
        // With no callback the invalid regulator is dropped; otherwise the callback may return a
        // replacement or null.
        if (SelectNewRegulator == null)
        {
          Regulator = null;
        }
        else
        {
          // The setter throws if the callback returns a product that still fails IsValidRegulator.
          Regulator = SelectNewRegulator(this, Regulator);
        }

        // Passing the current regulator as both old and new clears and then sets its
        // RegulatedProduct, leaving it pointing at the owner.
        UpdateRegulatorRegulatedProduct(Regulator, Regulator, Owner, false);

        result = true;
      }
      else
      {
        // Set regulator's regulated product
        UpdateRegulatorRegulatedProduct(Regulator, Regulator, Owner, false);

        // Update owner appearances after setting the regulator product
        UpdateOwnerAppearances();

        // Update connector positions after changing the regulator product.
        UpdateComponentConnections();
      }
    }

    // Update owner width, depth, height, ... only if is a valid width,
    // depth, height value (negative when invalid).
    if (Data != null)
    {
      // Each dimension is set only when non-negative, so a negative value leaves the owner's
      // current size unchanged; 0 is applied.
      Product owner = Owner;

      double width  = Data.Width;
      double height = Data.Height;
      double depth  = Data.Depth;

      if (width >= 0)
      {
        owner.SetWidth(width);
      }
      if (height >= 0)
      {
        owner.SetHeight(height);
      }
      if (depth >= 0)
      {
        owner.SetDepth(depth);
      }
    }

    return result;
  }

  /// <summary>
  /// Makes a copy of this specification.
  /// </summary>
  /// <remarks>
  /// The usage of this method is explained in
  /// <see cref="ICloneable.Clone" />.
  /// </remarks>
  /// <param name="context">
  /// A context object to allow cloning multiple instances, where some
  /// data will be shared.
  /// </param>
  /// <returns>
  /// A new instance of <see cref="Specification" /> that is a copy of this
  /// instance.
  /// </returns>
  protected override object DoClone(object context)
  {
    Specification changed = base.DoClone(context) as Specification;

    // The field is cleared first so the setter does not see the base clone's shared reference as
    // equal and skip it.
    changed._regulator    = null;
    // The setter runs validation and notification for the cloned regulator, so a clone whose
    // regulator fails IsValidRegulator throws.
    changed.Regulator     = _regulator.CloneOrDefault(null);
    // Factories hold the source specification and are rebuilt lazily for the clone.
    changed._model3DFactory = null;  
    changed._schemaSymbolFactory = null;

    return changed;
  }

  /// <summary>
  /// Invokes implementation specific code for property changes.
  /// </summary>
  /// <param name="propertyName">Name of the chaged property.</param>
  /// <param name="newValue">
  /// The new value for the changed property if provided.
  /// </param>
  /// <param name="oldValue">
  /// The old value for the changed property if provided.
  /// </param>
  /// <remarks>The implementation should call the base class method.</remarks>
  protected override void DoOnPropertyChanged(string propertyName,
    object newValue = null, object oldValue = null)
  {
    base.DoOnPropertyChanged(propertyName, newValue, oldValue);
    if (propertyName == nameof(Regulator))
    {
      // Owner may be null while the data is being set; UpdateRegulatorRegulatedProduct then does
      // nothing.
      UpdateRegulatorRegulatedProduct(
        oldValue as Product, newValue as Product, Owner, true);
    }
  }

  /// <summary>
  /// Updates the regulator regulated product.
  /// </summary>
  /// <remarks>In case any value is null nothing will happen for that product.</remarks>
  /// <param name="oldValue">The old value of the <see cref="Regulator" />.</param>
  /// <param name="newValue">The new value of the <see cref="Regulator" />.</param>
  /// <param name="owner">The owner.</param>
  /// <param name="callSpecificationSet">
  /// If <c>true</c>, notify (by calling
  /// <see cref="CompoundSpecification.OnOwnerSpecificationSet(Product,Product)"/> in suspended specification mode.
  /// </param>
  protected void UpdateRegulatorRegulatedProduct(Product oldValue, Product newValue, Product owner, bool callSpecificationSet)
  {
    // Can happen when specification is setting the data
    if (owner == null)
    {
      return;
    }
    // With callSpecificationSet false the OnOwnerSpecificationSet notification is suppressed while
    // the back-links change.
    using (SuppressSpecificationSet(callSpecificationSet))
    {
      // Update regulator regulated product
      if (oldValue is not null)
      {
        (oldValue.Specification as ISpecificationBase).RegulatedProduct = null;
      }
      if (newValue is not null)
      {
        (newValue.Specification as ISpecificationBase).RegulatedProduct = owner;
      }
    }
  }

  /// <summary>
  /// Connects the components to unit product.
  /// </summary>
  /// <param name="componentPorts">The component ports.</param>
  /// <param name="productPorts">The product ports.</param>
  /// <param name="connections">The connections.</param>
  protected override void ConnectComponentsToUnit(
      IList<IConnectionPort> componentPorts, IList<IConnectionPort> productPorts,
      IList<IConnection> connections)
  {
    base.ConnectComponentsToUnit(componentPorts, productPorts, connections);
    for (int i = 0; i < productPorts.Count; i++)
    {
      // The unit's own ports are fixed so they cannot be transformed independently of the unit.
      productPorts[i].SetCanBeTransformed(false);
    }
  }

  /// <summary>
  /// Called when <see cref="Product" /> owner of this specification
  /// changes.
  /// </summary>
  /// <param name="oldOwner">The old owner.</param>
  /// <param name="newOwner">The new owner.</param>
  protected override void OnOwnerChanged(
    Product oldOwner, Product newOwner)
  {
    base.OnOwnerChanged(oldOwner, newOwner);

    // Detaching from the old owner comes first so the regulator never points at both owners.
    if (oldOwner is not null)
    {
      //detach from regulator first
      UpdateRegulatorRegulatedProduct(Regulator, null, oldOwner, false);
    }
    if (newOwner is not null)
    {
      //attach to regulator
      UpdateRegulatorRegulatedProduct(null, Regulator, newOwner, false);
    }
  }

  /// <summary>
  /// A base class for creating <see cref="Specification" /> instances.
  /// </summary>
  /// <seealso cref="CompoundSpecificationWithPorts.Activator" />
  public abstract class Activator : CompoundSpecificationWithPorts.Activator
  {
    /// <summary>
    /// Fills the properties of instance using the specified
    /// <paramref name="data" />.
    /// </summary>
    /// <param name="data">The <see cref="IDeserializationData"/>.</param>
    /// <param name="item">The instance to fill.</param>
    public override void FillProperties(IDeserializationData data, object item)
    {
      base.FillProperties(data, item);

      var changed = item as Specification;
      // A direct cast: a stored value of another type throws, while a missing one gives null.
      changed._regulator = (Product)data.GetPropertyValue(nameof(Regulator));
      // Set through the field, so deserialization skips IsValidRegulator and RegulatedProduct
      // linking.
      changed.RegisterSubChange(true, changed._regulator, nameof(Regulator));
    }
  }
}
