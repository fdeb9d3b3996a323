using System;
using System.Linq;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Data;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Properties;
using LorsaRa.Common.XML;

namespace LorsaRa.Products.HVAC.Units;

/// <summary>
/// A base class for compound specification data for specifications using a shape description.
/// </summary>
/// <seealso cref="CompoundSpecificationData" />
public abstract class Data :
  CompoundSpecificationData
{
  /// <summary>
  /// The <see cref="IProperty">property</see> for the <see cref="ShapeDescription" />.
  /// </summary>
  public static readonly IProperty ShapeDescriptionProperty;


  /// <summary>
  /// Initializes resource for the <see cref="Data" /> class.
  /// </summary>
  static Data()
  {
    // ShapeDescriptionProperty - ShapeDescription
    ShapeDescriptionProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(
      nameof(ShapeDescription),
      false,
      true,
      new ResourceValue<string>("ShapeDescrtiption"));
  }

  /// <summary>
  /// Holds the shape description whose port regions are rebuilt when the reference changes or when
  /// one of its own properties changes.
  /// </summary>
  private ShapeDescription _shapeDescription;

  /// <summary>
  /// Gets or sets the description of the shape.
  /// </summary>
  /// <value>
  /// The description of the shape.
  /// </value>
  public ShapeDescription ShapeDescription
  {
    get => _shapeDescription;
    set
    {
      // The inequality test is by reference unless ShapeDescription overloads the operator; when
      // it is false, SetValue receives that flag as its change indicator.
      SetValue(nameof(ShapeDescription), (value != _shapeDescription),
        value, ref _shapeDescription, true);
    }
  }

  /// <summary>
  /// Gets the width of the data.
  /// </summary>
  /// <remarks>
  /// If returned value is greater or equal to 0, it will be updated on the
  /// <see cref="CompoundSpecification.Owner" />.<br />If value is lower 0,
  /// nothing will happen.
  /// </remarks>
  /// <value>
  /// The width.
  /// </value>
  public abstract double Width { get; }

  /// <summary>
  /// Gets the height of the data.
  /// </summary>
  /// <remarks>
  /// If returned value is greater or equal to 0, it will be updated on the
  /// <see cref="CompoundSpecification.Owner" />.<br />If value is lower 0,
  /// nothing will happen.
  /// </remarks>
  /// <value>
  /// The height.
  /// </value>
  public abstract double Height { get; }

  /// <summary>
  /// Gets the depth of the data.
  /// </summary>
  /// <remarks>
  /// If returned value is greater or equal to 0, it will be updated on the
  /// <see cref="CompoundSpecification.Owner" />.<br />If value is lower 0,
  /// nothing will happen.
  /// </remarks>
  /// <value>
  /// The depth.
  /// </value>
  public abstract double Depth { get; }

  /// <summary>
  /// Updates the port regions.
  /// </summary>
  /// <remarks>
  /// Port regions exist only when using a <see cref="HVACShapeDescription" />.
  /// This class is responsible for calling this method when necessary.
  /// </remarks>
  public abstract void UpdatePortRegions();

  /// <summary>
  /// Determines whether to update port regions after the change of a property
  /// defined by its name.
  /// </summary>
  /// <remarks>
  /// The implementing class should determine which property changes will
  /// require to update the port regions.
  /// </remarks>
  /// <param name="propertyName">Name of the property.</param>
  /// <returns>
  /// <c>true</c> if should update port regions, otherwise <c>false</c>.
  /// </returns>
  protected abstract bool NeedToUpdatePortRegions(string propertyName);

  /// <summary>
  /// Gets the available properties implemented by this object.
  /// </summary>
  /// <value>
  /// Enumeration of <see cref="IProperty" /> instances.
  /// </value>
  public override IEnumerable<IProperty> AvailableProperties =>
    base.AvailableProperties.Concat(
      ShapeDescriptionProperty);

  /// <summary>
  /// Serializes object into the <paramref name="data" />.
  /// </summary>
  /// <param name="data">The <see cref="ISerializationData" />.</param>
  public override void Serialize(ISerializationData data)
  {
    // Base data is written first, and the shape description follows it as a reference-type entry
    // under the property name.
    base.Serialize(data);

    // A null shape description is handed to AddReferenceType as it stands.
    data.AddReferenceType(_shapeDescription, nameof(ShapeDescription));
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
    // The base is called first so its change handling runs before the port regions are rebuilt.
    base.DoOnPropertyChanged(propertyName, newValue, oldValue);

    if (propertyName == nameof(ShapeDescription))
    {
      // Replacing the whole shape description always rebuilds port regions, whatever
      // NeedToUpdatePortRegions would say.
      UpdatePortRegions();
    }
  }

  /// <summary>
  /// Called on sub-sender changes.
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="e">
  /// A <see cref="EventArgs" />  containing the event data.
  /// </param>
  /// <param name="data">An object containing additional data for the event.</param>
  protected override void OnSubChanged(object sender, EventArgs e,
    object data)
  {
    base.OnSubChanged(sender, e, data);

    // Only changes coming from the current shape description count, and the subclass decides which
    // of its property names affect port regions.
    if ((sender                         == ShapeDescription) &&
        NeedToUpdatePortRegions(e.PropertyName()))
    {
      UpdatePortRegions();
    }
  }

  /// <summary>
  /// Makes a copy of this instance.
  /// </summary>
  /// <remarks>
  /// The usage of this method is explained in
  /// <see cref="ICloneable.Clone" />.
  /// </remarks>
  /// <param name="context">
  /// A context object or <c>null</c> if context is not needed.
  /// </param>
  /// <returns>
  /// A new instance of <see cref="Data" /> that is a copy of this
  /// instance.
  /// </returns>
  /// <seealso cref="Data" />
  protected override object DoClone(object context)
  {
    // The cast assumes the base clone returns a Data; any other type leaves changed null and the
    // next line throws.
    Data changed = base.DoClone(context) as Data;

    // The field is set directly to avoid the setter's change notification and its port-region
    // update on a half-built clone; a null shape description stays null (CloneWithContext keeps null).
    changed._shapeDescription = _shapeDescription.CloneWithContext(context);
    // The cloned shape description is registered as a sub-change source so the clone gets
    // OnSubChanged from its own copy, not the original's.
    changed.RegisterSubChange(true, changed.ShapeDescription,
      nameof(ShapeDescription));

    return changed;
  }


  /// <summary>
  /// A base class for creating <see cref="Data" /> object instances.
  /// </summary>
  /// <seealso cref="CompoundSpecificationData.Activator" />
  /// <seealso cref="IActivator{T}" />
  public abstract class Activator : CompoundSpecificationData.Activator
  {
    /// <summary>
    /// Fills the properties of instance using the specified
    /// <paramref name="data" />.
    /// </summary>
    /// <param name="data">The <see cref="IDeserializationData" />.</param>
    /// <param name="item">The instance to fill.</param>
    public override void FillProperties(
      IDeserializationData data, object item)
    {
      base.FillProperties(data, item);

      var changed = item as Data;

      // The field is set without the setter so loading raises no change notification; a missing or
      // mistyped value becomes null.
      changed._shapeDescription = data.GetPropertyValue(
        nameof(ShapeDescription)) as ShapeDescription;
      // Registering it lets edits to the loaded shape description reach OnSubChanged.
      changed.RegisterSubChange(true, changed._shapeDescription,
        nameof(ShapeDescription));
    }
  }
}
