/*
 * Exposes one component of a report item's product as a read-only string property. The owner is
 * read as a BaseItem, and its product's Content list is indexed by the position fixed at
 * construction. The value is that component's current type, passed through the optional format
 * string when one is given.
 */
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Products;

namespace AlvoNor.Core.Report.ProductData;

public class RegulationComponentProperty : Property
{
    private readonly int _componentIndex;
    private readonly string _stringFormat;

    public RegulationComponentProperty(string name, int componentIndex, string stringFormat) : base(name, typeof(BaseItem))
    {
        _componentIndex = componentIndex;
        _stringFormat = stringFormat;
    }

    /// <summary>
    /// Returns the product at the configured position, or null when the owner is not a BaseItem,
    /// has no product, or has too few entries. For example, index 2 with a Content count of 2 gives
    /// null.
    /// </summary>
    public Product GetComponent(object owner)
    {
        var baseItem = owner as BaseItem;
        var item = baseItem?.Value;

        if (item == null || item.Content.Count <= _componentIndex)
        {
            return null;
        }
        return item.Content[_componentIndex].Item;
    }

    protected override object GetDefaultValue(object owner)
    {
        return null;
    }

    protected override bool GetIsReadOnly(object owner)
    {
        return true;
    }

    protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
    {
        var baseItem = owner as BaseItem;
        var item = baseItem?.Value;
        // Same bounds rule as GetComponent. Returning false here reports that the property has no
        // value for this owner.
        if (item == null || item.Content.Count <= _componentIndex)
        {
            value = null;
            return false;
        }

        var componentType = item.Content[_componentIndex].Item.Type?.Current;
        // The format is applied only when both a type and a format exist. A null type therefore
        // passes through as null instead of being formatted.
        if (componentType != null && _stringFormat != null)
        {
            value = string.Format(_stringFormat, componentType);
        }
        else
        {
            value = componentType;
        }
        return true;
    }

    protected override Type GetValueType(object owner)
    {
        return typeof(string);
    }

    protected override void SetValue(object owner, object value)
    {
        throw new NotImplementedException();
    }
}
