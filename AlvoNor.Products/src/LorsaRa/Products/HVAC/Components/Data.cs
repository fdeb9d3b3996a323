/*
 * Adds a shape description and abstract width, height and depth to HVAC component data, and keeps
 * the shape description in step through setting, serialization, cloning and deserialization. The
 * static constructor registers the property descriptor that AvailableProperties appends after the
 * base list. The setter, Serialize, DoClone and the nested Activator's FillProperties all read or
 * write the same _shapeDescription field. Specification.SetToOwner reads the three dimensions and
 * calls UpdatePortRegions, which does nothing here unless a subclass overrides it.
 */
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;
using Resources = AlvoNor.Products.Properties.Resources;

namespace LorsaRa.Products.HVAC.Components;

public abstract class Data : LorsaRa.Products.Specifications.Data
{
    #region Properties

    public static readonly IProperty ShapeDescriptionProperty;
    #endregion

    private ShapeDescription _shapeDescription;

    #region Constructor
    static Data()
    {
        // Runs once before any member of Data is used, so ShapeDescriptionProperty is set before
        // AvailableProperties concatenates it; the display name comes from a resource key, not a
        // literal.
        ShapeDescriptionProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(ShapeDescription), false, true, new ResourceValue<string>(nameof(Resources.ShapeDescrtiption)));
    }
    #endregion
    #region Properties

    public abstract double Width { get; }

    public abstract double Height { get; }

    public abstract double Depth { get; }

    public ShapeDescription ShapeDescription
    {
        get { return _shapeDescription; }

        set
        {
            // The second argument is the change test: assigning the value already held passes
            // false to SetValue.
            SetValue(nameof(ShapeDescription), value != _shapeDescription, value, ref _shapeDescription, true);
        }
    }

    public override IEnumerable<IProperty> AvailableProperties
        => base.AvailableProperties.Concat(ShapeDescriptionProperty);

    #endregion

    #region Methods

    public override void Serialize(ISerializationData data)
    {
        base.Serialize(data);
        // Written after the base fields under the same name that FillProperties reads back, so a
        // rename must change both.
        data.AddReferenceType(_shapeDescription, nameof(ShapeDescription));
    }

    public virtual void UpdatePortRegions(Specification specification)
    {

    }

    protected override object DoClone(object context)
    {
        var result = base.DoClone(context) as Data;
        // The clone gets its own copy made with the shared context and then registers it as a
        // sub-change, just as FillProperties does after loading.
        result._shapeDescription = LorsaRa.Common.Helper.CloneWithContext(_shapeDescription, context);
        result.RegisterSubChange(true, result.ShapeDescription, nameof(ShapeDescription));
        return result;
    }
    #endregion

    #region Subclass: Activator

    public abstract class Activator : Specifications.Data.Activator
    {
        #region Properties
        #endregion

        #region Methods

        public override void FillProperties(IDeserializationData data, object item)
        {
            base.FillProperties(data, item);
            var result = item as Data;
            // A missing value, or one that is not a ShapeDescription, becomes null through the as
            // cast rather than throwing.
            result._shapeDescription = data.GetPropertyValue(nameof(ShapeDescription)) as ShapeDescription;
            result.RegisterSubChange(true, result._shapeDescription, nameof(ShapeDescription));
        }
        #endregion
    }
    #endregion
}
