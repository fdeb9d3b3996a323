/*
 * Supplies property definitions that read and write values in different ways. One goes through a
 * CLR property found by reflection, one through a parent property followed by a child property
 * read on the parent's value, and one through a getter delegate. A further abstract base serves
 * definitions that stand for a dynamic property. Each overrides PropertyBase's protected hooks for
 * owner type, value type, default value, read-only state, get and set, so callers use one
 * interface whatever the source. Reads report through a bool whether a value was found, and throw
 * only when the caller asks for that.
 */
using System.Reflection;
using LorsaRa.Common.Collections;

namespace LorsaRa.Common.PropertyDefinitions
{
    /// <summary>
    /// A property read and written through a CLR property of the owner type.
    /// </summary>
    public class PropertyWithDescriptor : PropertyBase
    {
        private readonly Type _ownerType;
        private readonly PropertyInfo _propertyInfo;
        /// <summary>
        /// Combines the caller's request with what the CLR property allows; it is fixed at
        /// construction.
        /// </summary>
        private readonly bool _canWrite;

        public PropertyWithDescriptor(Type ownerType, string name, bool canWrite = true, bool getOnly = false, MetadataCollection metadata = null)
            : base(metadata, name)
        {
            ValidationHelper.ValidateNonNullArgument(ownerType, nameof(ownerType));
            _ownerType = ownerType;
            // A missing property is rejected here, so every later member can use _propertyInfo
            // without a null check.
            _propertyInfo = FindProperty(ownerType, name)
                ?? throw new ArgumentException($"{ownerType} has no property {name}.", nameof(name));
            // Writable only when canWrite is true, getOnly is false and the CLR property has a
            // public setter. For example, a property with a private setter has CanWrite true but
            // GetSetMethod() null, so it stays read-only.
            _canWrite = canWrite && !getOnly && _propertyInfo.CanWrite && _propertyInfo.GetSetMethod() != null;
        }

        /// <summary>The CLR property.</summary>
        public PropertyInfo PropertyInfo => _propertyInfo;

        private static PropertyInfo FindProperty(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            // Walks from the type up through its base types using DeclaredOnly, so the most
            // derived declaration wins and a property hidden with new causes no ambiguity.
            for (Type t = type; t != null; t = t.BaseType)
            {
                var info = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info;
                }
            }
            // Interfaces are searched last, which covers an interface owner type whose property is
            // declared on a base interface, since an interface's BaseType is null. The first
            // interface that declares the name wins.
            return type.GetInterfaces().Select(i => i.GetProperty(name, flags)).FirstOrDefault(i => i != null);
        }

        protected override Type GetOwnerType() => _ownerType;

        protected override Type GetValueType(object owner) => _propertyInfo.PropertyType;

        protected override object GetDefaultValue(object owner)
        {
            Type type = _propertyInfo.PropertyType;
            // Equals default of the property type: zero, false or a zeroed struct for value types,
            // and null for reference types.
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        protected override bool GetIsReadOnly(object owner) => !_canWrite;

        protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
        {
            // Always reports success; an owner of the wrong type, or a null owner for this
            // instance property, makes PropertyInfo.GetValue throw TargetException instead of
            // returning false.
            value = _propertyInfo.GetValue(owner);
            return true;
        }

        protected override void SetValue(object owner, object value)
        {
            // The value is passed through TypeHelper.ConvertTo with the property type before it is
            // assigned.
            _propertyInfo.SetValue(owner, TypeHelper.ConvertTo(value, _propertyInfo.PropertyType));
        }
    }

    /// <summary>
    /// A <see cref="PropertyWithDescriptor"/> made directly from the owner type and the name.
    /// </summary>
    public class ReflectionProperty : PropertyWithDescriptor
    {
        public ReflectionProperty(Type ownerType, string name, bool canWrite = true, bool getOnly = false, MetadataCollection metadata = null)
            : base(ownerType, name, canWrite, getOnly, metadata)
        {
        }
    }

    /// <summary>
    /// The property <see cref="Child"/> of the value of the property <see cref="Parent"/>: its
    /// owner is the parent's owner.
    /// </summary>
    public class SubProperty : PropertyBase
    {
        public SubProperty(IProperty parent, IProperty child, MetadataCollection metadata = null)
            : base(metadata ?? new MetadataCollection(child?.Metadata), child?.Name ?? string.Empty)
        {
            ValidationHelper.ValidateNonNullArgument(parent, nameof(parent));
            ValidationHelper.ValidateNonNullArgument(child, nameof(child));
            Parent = parent;
            Child = child;
        }

        /// <summary>The property of the owner whose value owns <see cref="Child"/>.</summary>
        public IProperty Parent { get; }

        /// <summary>The property read on the parent's value.</summary>
        public IProperty Child { get; }

        /// <summary>
        /// For example, a parent path Address and a child path City give Address.City; nesting
        /// SubProperty objects extends the chain.
        /// </summary>
        public override string Path => Parent.Path + "." + Child.Path;

        public override string ObservingPath => Parent.ObservingPath + "." + Child.ObservingPath;

        /// <summary>The value of <see cref="Parent"/> on <paramref name="owner"/>, or null.</summary>
        public object ParentValue(object owner)
        {
            // A parent that holds no value and a parent whose value is null are treated alike.
            return Parent.TryGetValue(owner, out object parentValue) ? parentValue : null;
        }

        public override bool IsValidOwner(object owner)
        {
            // The child is checked against the parent's current value, so an owner is valid only
            // while its parent value suits the child.
            return Parent.IsValidOwner(owner) && Child.IsValidOwner(ParentValue(owner));
        }

        protected override Type GetOwnerType() => Parent.OwnerType;

        protected override Type GetValueType(object owner)
        {
            // A null owner, as when only the type is asked for, hands the child a null parent
            // value.
            object parentValue = owner == null ? null : ParentValue(owner);
            return Child.ValueType(parentValue);
        }

        protected override object GetDefaultValue(object owner) => Child.DefaultValue(owner == null ? null : ParentValue(owner));

        protected override bool GetIsReadOnly(object owner)
        {
            object parentValue = owner == null ? null : ParentValue(owner);
            // Without a parent value there is nothing to write into, so the property counts as
            // read-only.
            return parentValue == null || Child.IsReadOnly(parentValue);
        }

        protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
        {
            object parentValue = ParentValue(owner);
            if (parentValue == null)
            {
                if (throwExceptionIfNotFound)
                {
                    throw new InvalidOperationException($"The value of {Parent.Name} is null, so {Child.Name} cannot be read.");
                }
                value = null;
                return false;
            }
            // If the parent value exists but the child holds no value, this returns false, or
            // throws when throwExceptionIfNotFound is true; the throw expression inside || covers
            // both cases on one line.
            return Child.TryGetValue(parentValue, out value) || (throwExceptionIfNotFound ? throw new InvalidOperationException($"{Child.Name} holds no value.") : false);
        }

        protected override void SetValue(object owner, object value)
        {
            // Unlike reading, setting always throws on a null parent value.
            object parentValue = ParentValue(owner) ?? throw new InvalidOperationException($"The value of {Parent.Name} is null, so {Child.Name} cannot be set.");
            Child.SetValue(parentValue, value);
        }
    }

    /// <summary>
    /// A read-only property whose value a delegate computes.
    /// </summary>
    public class DelegateProperty : PropertyBase
    {
        private readonly Type _ownerType;
        private readonly Type _valueType;
        /// <summary>
        /// The getter returns a found flag and the value; a null tuple counts the same as a false
        /// flag.
        /// </summary>
        private readonly Func<object, Tuple<bool, object>> _getter;

        public DelegateProperty(string name, Type ownerType, Type valueType, Func<object, Tuple<bool, object>> getter, MetadataCollection metadata = null)
            : base(metadata, name)
        {
            ValidationHelper.ValidateNonNullArgument(getter, nameof(getter));
            _ownerType = ownerType;
            _valueType = valueType;
            _getter = getter;
        }

        /// <summary>
        /// A property named <paramref name="name"/> whose value <paramref name="getter"/> gives:
        /// the flag tells whether the owner holds a value.
        /// </summary>
        public static DelegateProperty Create<TOwner, TValue>(string name, Func<TOwner, Tuple<bool, object>> getter, MetadataCollection metadata = null)
        {
            ValidationHelper.ValidateNonNullArgument(getter, nameof(getter));
            // The wrapper casts the object owner to TOwner, so reading with an owner of another
            // type throws InvalidCastException.
            return new DelegateProperty(name, typeof(TOwner), typeof(TValue), owner => getter((TOwner)owner), metadata);
        }

        protected override Type GetOwnerType() => _ownerType;

        protected override Type GetValueType(object owner) => _valueType;

        protected override object GetDefaultValue(object owner) => _valueType.IsValueType ? Activator.CreateInstance(_valueType) : null;

        /// <summary>
        /// Always read-only, matching SetValue below, which always throws.
        /// </summary>
        protected override bool GetIsReadOnly(object owner) => true;

        protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
        {
            var result = _getter(owner);
            if (result == null || !result.Item1)
            {
                if (throwExceptionIfNotFound)
                {
                    throw new InvalidOperationException($"The owner holds no value of {Name}.");
                }
                // When there is no value, the default of the value type is handed out, e.g. 0 for
                // int, while false tells the caller it was not found.
                value = GetDefaultValue(owner);
                return false;
            }
            value = result.Item2;
            return true;
        }

        protected override void SetValue(object owner, object value) => throw new NotSupportedException($"The property {Name} is read-only.");
    }

    /// <summary>
    /// Base of the properties that stand for a <see cref="DynamicProperty"/> on owners that hold
    /// dynamic properties.
    /// </summary>
    public abstract class RegisteredProperty : PropertyBase
    {
        protected RegisteredProperty(DynamicProperty property)
            : base(property?.Metadata, property?.Name ?? string.Empty)
        {
            // The base call already used property?.Metadata and property?.Name, so a null argument
            // is caught only here.
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            Property = property;
        }

        /// <summary>The dynamic property.</summary>
        public DynamicProperty Property { get; }
    }
}
