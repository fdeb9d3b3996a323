using System.Collections;
using System.Globalization;
using LorsaRa.Common.Collections;

namespace LorsaRa.Common.PropertyDefinitions
{
    /// <summary>
    /// Orders properties for display; a copy bound to an owner and a context
    /// (<see cref="ShallowClone"/>) orders by the names and groups shown for that owner.
    /// </summary>
    public abstract class PropertiesComparer : IComparer<IProperty>, IComparer
    {
        /// <summary>The owner the names are read for.</summary>
        public object Owner { get; private set; }

        /// <summary>The context the names are read in.</summary>
        public string Context { get; private set; }

        /// <summary>A copy of this comparer bound to <paramref name="owner"/> and <paramref name="context"/>.</summary>
        public PropertiesComparer ShallowClone(object owner, string context)
        {
            var clone = (PropertiesComparer)MemberwiseClone();
            clone.Owner = owner;
            clone.Context = context;
            return clone;
        }

        public abstract int Compare(IProperty x, IProperty y);

        int IComparer.Compare(object x, object y) => Compare(x as IProperty, y as IProperty);

        /// <summary>The text shown for a metadata value (a text or a multi-culture text).</summary>
        protected static string Text(object value)
        {
            return value is IMultiCulture<string> multiCulture ? multiCulture.Current : value?.ToString();
        }
    }

    /// <summary>
    /// Orders properties by the index set in <see cref="PropertyMap"/> (0 for a property with
    /// none; lower first), then by display name.
    /// </summary>
    public class PropertiesNameComparer : PropertiesComparer
    {
        public static readonly PropertiesNameComparer Instance = new PropertiesNameComparer();

        /// <summary>Sort indexes by property name.</summary>
        public Dictionary<string, int> PropertyMap { get; } = new Dictionary<string, int>();

        /// <summary>Sets the sort index of <paramref name="property"/>.</summary>
        public void SetIndex(IProperty property, int index)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            PropertyMap[property.Name] = index;
        }

        public override int Compare(IProperty x, IProperty y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            if (x == null || y == null)
            {
                return x == null ? -1 : 1;
            }
            PropertyMap.TryGetValue(x.Name, out int indexX);
            PropertyMap.TryGetValue(y.Name, out int indexY);
            if (indexX != indexY)
            {
                return indexX.CompareTo(indexY);
            }
            return string.Compare(x.NameWithMetadata(Owner, Context), y.NameWithMetadata(Owner, Context), CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// Orders properties by group (the order set in <see cref="GroupOrderMap"/>, 0 for a group
    /// with none, lower first; then the group name), then as <see cref="PropertiesNameComparer"/> does.
    /// </summary>
    public class PropertiesGroupNameComparer : PropertiesNameComparer
    {
        public static new readonly PropertiesGroupNameComparer Instance = new PropertiesGroupNameComparer();

        /// <summary>Sort order by group name.</summary>
        public IDictionary<string, int> GroupOrderMap { get; } = new Dictionary<string, int>();

        public override int Compare(IProperty x, IProperty y)
        {
            if (x != null && y != null)
            {
                string groupX = Text(Metadata.Group.GetValue(x.Metadata, Owner, Context));
                string groupY = Text(Metadata.Group.GetValue(y.Metadata, Owner, Context));
                GroupOrderMap.TryGetValue(groupX ?? string.Empty, out int orderX);
                GroupOrderMap.TryGetValue(groupY ?? string.Empty, out int orderY);
                if (orderX != orderY)
                {
                    return orderX.CompareTo(orderY);
                }
                int byGroup = string.Compare(groupX, groupY, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
                if (byGroup != 0)
                {
                    return byGroup;
                }
            }
            return base.Compare(x, y);
        }
    }

    /// <summary>
    /// An object that uses a property (e.g. a condition on a property's value).
    /// </summary>
    public interface IUseProperty
    {
        IProperty Property { get; }
    }

    /// <summary>
    /// An object whose property can be changed.
    /// </summary>
    public interface IUsePropertyWritable : IUseProperty
    {
        new IProperty Property { get; set; }
    }

    /// <summary>
    /// A read-only text made of the values of several properties, each formatted with this
    /// property's number format, joined by a separator (e.g. "1.5 / 2.0 / 3.2").
    /// </summary>
    public class CombinedProperty : PropertyBase
    {
        public CombinedProperty(string name, string separator, params IProperty[] properties)
            : base(new MetadataCollection(), name)
        {
            Separator = separator ?? string.Empty;
            Properties = properties?.Where(p => p != null).ToArray() ?? Array.Empty<IProperty>();
            Common.Metadata.Name.SetValue(Metadata, name);
        }

        /// <summary>The text between two values.</summary>
        public string Separator { get; }

        /// <summary>The properties whose values are combined.</summary>
        public IReadOnlyList<IProperty> Properties { get; }

        public override bool IsValidOwner(object owner) => owner != null && Properties.Any(p => p.IsValidOwner(owner));

        protected override Type GetOwnerType() => Properties.FirstOrDefault()?.OwnerType;

        protected override Type GetValueType(object owner) => typeof(string);

        protected override object GetDefaultValue(object owner) => string.Empty;

        protected override bool GetIsReadOnly(object owner) => true;

        protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
        {
            string format = Common.Metadata.NumberFormat.GetValue(Metadata, owner);
            var parts = Properties.Select(p =>
            {
                if (!p.TryGetValue(owner, out object v) || v == null)
                {
                    return string.Empty;
                }
                return v is IFormattable formattable && format != null ? formattable.ToString(format, CultureInfo.CurrentCulture) : v.ToString();
            });
            value = string.Join(Separator, parts);
            return true;
        }

        protected override void SetValue(object owner, object value) => throw new NotSupportedException($"The property {Name} is read-only.");
    }
}
