using LorsaRa.Common.Collections;

namespace LorsaRa.Common.PropertyDefinitions
{
    /// <summary>
    /// Builds properties (of CLR properties, of sub-objects, with own metadata) and reads their
    /// values and names.
    /// </summary>
    public static class Helper
    {
        /// <summary>Orders properties by group, then by name.</summary>
        public static PropertiesComparer GroupNameComparer => PropertiesGroupNameComparer.Instance;

        /// <summary>
        /// The property <paramref name="propertyName"/> of <typeparamref name="T"/>; writable when
        /// <paramref name="canWrite"/> is set, <paramref name="getOnly"/> is not and the CLR
        /// property has a public setter. <paramref name="isReadOnly"/> sets <see cref="Metadata.IsReadOnly"/>;
        /// <paramref name="name"/> (else <paramref name="desc"/>) is the display name
        /// (<see cref="Metadata.Name"/>). Nothing reads <paramref name="hasPersistence"/> and
        /// <paramref name="neverTranslate"/>; they are taken as the callers pass them.
        /// </summary>
        public static PropertyWithDescriptor PropertyOf<T>(string propertyName, bool canWrite = true, bool getOnly = false, MetadataCollection metadata = null,
            bool hasPersistence = false, bool isReadOnly = false, bool neverTranslate = false, object name = null, object desc = null)
        {
            var property = new PropertyWithDescriptor(typeof(T), propertyName, canWrite, getOnly, metadata);
            if (isReadOnly)
            {
                Metadata.IsReadOnly[property.Metadata] = true;
            }
            if ((name ?? desc) != null)
            {
                Metadata.Name.SetValue(property.Metadata, name ?? desc);
            }
            return property;
        }

        /// <summary>The property of <typeparamref name="T"/> that <paramref name="selector"/> reads, e.g. <c>(T t) =&gt; t.Width</c>.</summary>
        public static PropertyWithDescriptor PropertyOf<T, TValue>(System.Linq.Expressions.Expression<Func<T, TValue>> selector, bool canWrite = true, bool getOnly = false, MetadataCollection metadata = null)
        {
            ValidationHelper.ValidateNonNullArgument(selector, nameof(selector));
            var member = (selector.Body as System.Linq.Expressions.MemberExpression
                ?? (selector.Body as System.Linq.Expressions.UnaryExpression)?.Operand as System.Linq.Expressions.MemberExpression)
                ?? throw new ArgumentException("The expression must read a property.", nameof(selector));
            return PropertyOf<T>(member.Member.Name, canWrite, getOnly, metadata);
        }

        /// <summary>As <see cref="PropertyOf{T, TValue}"/>, written with one type argument, e.g. <c>PropertyOf&lt;Data&gt;(p =&gt; p.Heater)</c>.</summary>
        public static PropertyWithDescriptor PropertyOf<T>(System.Linq.Expressions.Expression<Func<T, object>> selector, bool canWrite = true, bool getOnly = false, MetadataCollection metadata = null) =>
            PropertyOf<T, object>(selector, canWrite, getOnly, metadata);

        /// <summary>The property that <paramref name="selector"/> reads, with a display name.</summary>
        public static PropertyWithDescriptor PropertyOf<T, TValue>(System.Linq.Expressions.Expression<Func<T, TValue>> selector, bool canWrite, object displayName) =>
            PropertyOf<T>(PropertyOf(selector).Name, canWrite, false, displayName);

        /// <summary>As <see cref="PropertyOf{T}(string, bool, bool, MetadataCollection, bool, bool, bool, object, object)"/>, with a display name.</summary>
        public static PropertyWithDescriptor PropertyOf<T>(string name, bool canWrite, bool getOnly, object displayName, MetadataCollection metadata = null)
        {
            var property = PropertyOf<T>(name, canWrite, getOnly, metadata);
            if (displayName != null)
            {
                Metadata.Name.SetValue(property.Metadata, displayName);
            }
            return property;
        }

        /// <summary>The read-only property <paramref name="name"/> of <typeparamref name="T"/>, with a display name.</summary>
        public static PropertyWithDescriptor PropertyOfReadOnly<T>(string name, object displayName = null, MetadataCollection metadata = null)
        {
            return PropertyOf<T>(name, false, false, displayName, metadata);
        }

        /// <summary>
        /// The property a sub property reads: its child, and with <paramref name="recursive"/> the
        /// innermost child; any other property itself.
        /// </summary>
        public static IProperty Unwrap(this IProperty property, bool recursive)
        {
            while (property is SubProperty subProperty)
            {
                property = subProperty.Child;
                if (!recursive)
                {
                    break;
                }
            }
            return property;
        }

        /// <summary>The property <paramref name="child"/> of the value of <paramref name="parent"/>.</summary>
        public static SubProperty SubProperty(this IProperty parent, IProperty child)
        {
            return new SubProperty(parent, child);
        }

        /// <summary>The property <paramref name="child"/> of the value of <paramref name="parent"/>, with its own metadata.</summary>
        public static SubProperty SubProperty(this IProperty parent, IProperty child, MetadataCollection metadata)
        {
            return new SubProperty(parent, child, metadata);
        }

        /// <summary>
        /// A copy of <paramref name="property"/> with metadata of its own that starts as the
        /// property's: values set on the copy do not change the original.
        /// </summary>
        public static IProperty CloneWithForcedMetadata(this IProperty property)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            return property.CloneWithForcedMetadata(new MetadataCollection(property.Metadata));
        }

        /// <summary>Reads the value; false when the owner holds none or is not an owner.</summary>
        public static bool TryGetValue(IProperty property, object owner, out object value)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            return property.TryGetValue(owner, out value);
        }

        /// <summary>
        /// The object that owns the last property of <paramref name="property"/>: for a
        /// sub-property, the parent's value on <paramref name="owner"/>; else the owner itself.
        /// </summary>
        public static object GetSubPropertyParentValue(object owner, IProperty property)
        {
            if (property is SubProperty sub)
            {
                object parentValue = sub.ParentValue(owner);
                return parentValue == null ? null : GetSubPropertyParentValue(parentValue, sub.Child);
            }
            return owner;
        }

        /// <summary>Sets a metadata value of the property for all owners and contexts; returns the property.</summary>
        public static IProperty Set<TValue>(this IProperty property, IMetadataKey<string, TValue> key, TValue value)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            key.SetValue(property.Metadata, value);
            return property;
        }

        /// <summary>Marks the property read-only; returns the property.</summary>
        public static T MakeReadOnly<T>(this T property)
            where T : IProperty
        {
            Metadata.IsReadOnly.SetValue(property.Metadata, true);
            return property;
        }

        /// <summary>Lets the value only be read, not replaced through an editor; returns the property.</summary>
        public static T AllowGetOnly<T>(this T property)
            where T : IProperty
        {
            Metadata.IsReadOnlyValueAccess.SetValue(property.Metadata, true);
            return property;
        }

        /// <summary>Sets the group the property is shown in; returns the property.</summary>
        public static T Group<T>(this T property, object group)
            where T : IProperty
        {
            return SetGroup(property, group);
        }

        /// <summary>Sets the group the property is shown in; returns the property.</summary>
        public static T SetGroup<T>(this T property, object group)
            where T : IProperty
        {
            Metadata.Group.SetValue(property.Metadata, group);
            return property;
        }

        /// <summary>Sets the display name of the property; returns the property.</summary>
        public static T Name<T>(this T property, object name)
            where T : IProperty
        {
            return SetName(property, name);
        }

        /// <summary>Sets the display name of the property; returns the property.</summary>
        public static T SetName<T>(this T property, object name)
            where T : IProperty
        {
            Metadata.Name.SetValue(property.Metadata, name);
            return property;
        }

        /// <summary>
        /// True when the change <paramref name="e"/> of an owner may change the value of the
        /// property: a change of all properties (no name), of the property observed, of an
        /// object on its path, or of a part of its value.
        /// </summary>
        public static bool ShouldUpdateItemPropertyValue(this IProperty property, EventArgs e)
        {
            string changed = Events.Helper.PropertyName(e);
            if (string.IsNullOrEmpty(changed) || property == null)
            {
                return true;
            }
            string observed = property.ObservingPath ?? property.Path ?? property.Name;
            return changed == observed
                || observed.StartsWith(changed + ".", StringComparison.Ordinal)
                || changed.StartsWith(observed + ".", StringComparison.Ordinal)
                || changed.StartsWith(observed + "[", StringComparison.Ordinal);
        }

        /// <summary>The display name of the property for <paramref name="owner"/> in <paramref name="context"/>; its name when none is set.</summary>
        public static string NameWithMetadata(this IProperty property, object owner, string context = null)
        {
            return NameWithMetadata(property, owner?.GetType(), context);
        }

        /// <summary>The display name of the property for owners of <paramref name="ownerType"/> in <paramref name="context"/>; its name when none is set.</summary>
        public static string NameWithMetadata(this IProperty property, Type ownerType, string context = null)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            object name = Metadata.Name.GetValueForType(property.Metadata, ownerType, context);
            switch (name)
            {
                case IMultiCulture<string> multiCulture:
                    return multiCulture.Current ?? property.Name;
                case null:
                    return property.Name;
                default:
                    return name.ToString();
            }
        }

        /// <summary>
        /// The display name followed by the shortcut of the quality the value is shown in, e.g.
        /// "Length [mm]"; the display name alone for a property without a quality.
        /// </summary>
        public static string NameWithQualityFromMetadata(this IProperty property, object owner, string context = null)
        {
            string name = NameWithMetadata(property, owner, context);
            string shortcut = ShortcutWithQualityFromMetadata(property, owner, context);
            return shortcut == null ? name : string.Format("{0} [{1}]", name, shortcut);
        }

        /// <summary>The shortcut of the quality the value is shown in, e.g. "mm"; null for a property without a quality.</summary>
        public static string ShortcutWithQualityFromMetadata(this IProperty property, object owner, string context = null)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            Common.Helper.GetQualityAndDisplayQuality(property.Metadata, owner, context, out _, out Qualities.IQuality displayQuality);
            return displayQuality == null ? null : Qualities.Helper.FormatQualityShortcut(displayQuality.Shortcut);
        }

        /// <summary>The value type on <paramref name="owner"/>, or <see cref="object"/> when it cannot be told.</summary>
        public static Type ValueTypeSafe(this IProperty property, object owner, string context = null)
        {
            try
            {
                return property?.ValueType(owner) ?? typeof(object);
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException || ex is NullReferenceException || ex is KeyNotFoundException)
            {
                return typeof(object);
            }
        }

        /// <summary>
        /// True when the value cannot be replaced through an editor: the metadata says so
        /// (<see cref="Metadata.IsReadOnlyValueAccess"/>, and with <paramref name="includeReadOnly"/>
        /// <see cref="Metadata.IsReadOnly"/>), or, with <paramref name="includeProperty"/>, the
        /// property is read-only on the owner. Errors while asking count as read-only.
        /// </summary>
        public static bool IsReadOnlyValueAccessSafe(IProperty property, object owner, string context, bool includeReadOnly = true, bool includeProperty = true)
        {
            try
            {
                if (Metadata.IsReadOnlyValueAccess.GetValue(property.Metadata, owner, context))
                {
                    return true;
                }
                if (includeReadOnly && Metadata.IsReadOnly.GetValue(property.Metadata, owner, context))
                {
                    return true;
                }
                return includeProperty && property.IsReadOnly(owner);
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException || ex is NullReferenceException || ex is KeyNotFoundException)
            {
                return true;
            }
        }
    }
}
