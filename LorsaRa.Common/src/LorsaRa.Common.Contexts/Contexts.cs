using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Contexts
{
    /// <summary>
    /// A context (such as a season or a case) that values can be held for, identified by its id.
    /// </summary>
    public interface IContext<T> : IId<T>
    {
        /// <summary>Display name.</summary>
        IMultiCulture<string> Name { get; }
    }

    /// <summary>
    /// An object that belongs to a context.
    /// </summary>
    public interface IHaveContext<T>
    {
        IContext<T> Context { get; }
    }

    /// <summary>
    /// A context with an id only; its name is the id.
    /// </summary>
    public class Context<T> : IContext<T>, ISerializable
    {
        private readonly string _name;

        public Context(T id)
        {
            Id = id;
        }

        /// <summary>A context named <paramref name="name"/> in every culture.</summary>
        public Context(T id, string name)
        {
            Id = id;
            _name = name;
        }

        public T Id { get; }

        public virtual IMultiCulture<string> Name => new InvariantValue<string>(_name ?? Id?.ToString());

        public override bool Equals(object obj) => obj is IContext<T> other && other.GetType() == GetType() && EqualityComparer<T>.Default.Equals(Id, other.Id);

        public override int GetHashCode() => Id?.GetHashCode() ?? 0;

        public override string ToString() => Name?.Current ?? Id?.ToString();

        public virtual void Serialize(ISerializationData data)
        {
            data.Add(Id, "Id");
            data.AddReferenceType(_name, "ContextName");
        }

        /// <summary>Builds a <see cref="Context{T}"/> back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public virtual object CreateObject(IDeserializationData data) => new Context<T>(data.GetPropertyValue<T>("Id"), data.GetPropertyValue<string>("ContextName", null));

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A context with a display name that differs by culture.
    /// </summary>
    public class MultiCultureContext<T> : Context<T>
    {
        private readonly IMultiCulture<string> _name;

        public MultiCultureContext(T id, IMultiCulture<string> name)
            : base(id)
        {
            _name = name;
        }

        public override IMultiCulture<string> Name => _name ?? base.Name;

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddReferenceType(_name, "Name");
        }

        /// <summary>Builds a <see cref="MultiCultureContext{T}"/> back.</summary>
        public new class Activator : Context<T>.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new MultiCultureContext<T>(data.GetPropertyValue<T>("Id"), data.GetPropertyValue<IMultiCulture<string>>("Name", null));
            }
        }
    }

    /// <summary>
    /// Wraps a context with a flag telling whether it is in use.
    /// </summary>
    public class EnableableContext<T> : NotifyPropertyChange, IContext<T>, ISerializable
    {
        private bool _isEnabled;

        public EnableableContext(IContext<T> context, bool isEnabled = true)
        {
            ValidationHelper.ValidateNonNullArgument(context, nameof(context));
            Context = context;
            _isEnabled = isEnabled;
        }

        /// <summary>The wrapped context.</summary>
        public IContext<T> Context { get; }

        /// <summary>True when the context is in use.</summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetValue(nameof(IsEnabled), _isEnabled != value, value, ref _isEnabled, false);
        }

        public T Id => Context.Id;

        public IMultiCulture<string> Name => Context.Name;

        public override bool Equals(object obj) => obj is IContext<T> other && EqualityComparer<T>.Default.Equals(Id, other.Id);

        public override int GetHashCode() => Id?.GetHashCode() ?? 0;

        public override string ToString() => Context.ToString();

        public void Serialize(ISerializationData data)
        {
            data.AddReferenceType(Context, "Context");
            data.AddValueType(_isEnabled, "IsEnabled");
        }

        /// <summary>Builds an <see cref="EnableableContext{T}"/> back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                return new EnableableContext<T>(data.GetPropertyValue<IContext<T>>("Context"), data.GetPropertyValue("IsEnabled", true));
            }

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }
    }
}
