/*
 * Groups IProperty items in a WPF collection view by their RowGroup metadata, resolved against an
 * optional, weakly held owner and a context string.
 */
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using System;
using System.Globalization;
using System.Windows.Data;

namespace LorsaRa.UI.WPF.PropertyDefinitions;

public class RowGroupMetadataDescription : PropertyGroupDescription
{
    private string _context;
    /// <summary>
    /// Weak so grouping never keeps the owner alive; after collection, Target is null and lookup
    /// runs ownerless.
    /// </summary>
    private WeakReference _owner;

    public RowGroupMetadataDescription(object owner, string context)
    {
        if (owner != null)
            _owner = new WeakReference(owner);
        _context = context;
    }

    public override object GroupNameFromItem(object item, int level, CultureInfo culture)
    {
        if (!(item is IProperty property))
            return null;

        return GroupName(property, _owner?.Target, _context);
    }

    public static object GroupName(IProperty property, object owner, string context)
    {
        var value = owner == null ? Metadata.RowGroup.GetValue(property.Metadata, null, context) :
            Metadata.RowGroup.GetValue(property.Metadata, LorsaRa.Common.PropertyDefinitions.Helper.GetSubPropertyParentValue(owner, property), context);
        // IValue<string> results unwrap to their text; a null result falls back to the property's
        // Id.
        if (value is IValue<string>)
            return (value as IValue<string>).Value;
        return value ?? property.Id;
    }
}
