using LorsaRa.Common.XML;

namespace LorsaRa.Common
{
    /// <summary>
    /// Holds an address.
    /// </summary>
    public interface IUri
    {
        /// <summary>The address.</summary>
        Uri Value { get; }
    }

    /// <summary>
    /// An address relative to a base shared by all containers of one type parameter: the base is
    /// set once (e.g. to the data folder) and every relative address of <typeparamref name="T"/>
    /// resolves against it. Without a base the relative address is the value.
    /// </summary>
    public class StaticBaseAndDefaultUriContainer<T> : IUri, ISerializable
    {
        public StaticBaseAndDefaultUriContainer(Uri relativeUri)
        {
            ValidationHelper.ValidateNonNullArgument(relativeUri, nameof(relativeUri));
            RelativeUri = relativeUri;
        }

        /// <summary>The base the relative addresses of <typeparamref name="T"/> resolve against.</summary>
        public static Uri BaseUri { get; set; }

        /// <summary>The stored (relative) address.</summary>
        public Uri RelativeUri { get; }

        public Uri Value
        {
            get
            {
                Uri baseUri = BaseUri;
                if (baseUri == null || RelativeUri.IsAbsoluteUri)
                {
                    return RelativeUri;
                }
                return new Uri(baseUri, RelativeUri);
            }
        }

        public override bool Equals(object obj) => obj is StaticBaseAndDefaultUriContainer<T> other && other.RelativeUri == RelativeUri;

        public override int GetHashCode() => RelativeUri.GetHashCode();

        public override string ToString() => Value.ToString();

        public void Serialize(ISerializationData data)
        {
            data.Add(RelativeUri, nameof(RelativeUri));
        }

        /// <summary>Builds a <see cref="StaticBaseAndDefaultUriContainer{T}"/> back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data) => new StaticBaseAndDefaultUriContainer<T>(data.GetPropertyValue<Uri>(nameof(RelativeUri)));

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shared state of one cloning operation: objects cloned during it are recorded so that an
    /// object reached twice is cloned once and the clones refer to each other as the originals do.
    /// </summary>
    public class CloningContext
    {
        private readonly Dictionary<object, object> _clones = new(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// A context; with <paramref name="keepIdentity"/> the clones keep the identifiers of
        /// their originals, otherwise they are new objects with identities of their own.
        /// </summary>
        public CloningContext(bool keepIdentity = true)
        {
            KeepIdentity = keepIdentity;
        }

        /// <summary>True when clones keep the identifiers of their originals.</summary>
        public bool KeepIdentity { get; }

        /// <summary>The clone made of <paramref name="original"/> in this context, or null.</summary>
        public object CloneOf(object original)
        {
            return original != null && _clones.TryGetValue(original, out object clone) ? clone : null;
        }

        /// <summary>Records <paramref name="clone"/> as the clone of <paramref name="original"/>.</summary>
        public void Register(object original, object clone)
        {
            ValidationHelper.ValidateNonNullArgument(original, nameof(original));
            _clones[original] = clone;
        }
    }

    /// <summary>
    /// Base of objects with a set of valid states (e.g. the positions of a regulator).
    /// </summary>
    public abstract class ValidStatesBase<T> : Events.NotifyPropertyChange, ISerializable
    {
        /// <summary>The states the object may be in.</summary>
        public abstract Containments.IContainment<T> ValidStates { get; }

        /// <summary>True when <paramref name="state"/> is one of <see cref="ValidStates"/>.</summary>
        public bool IsValidState(T state) => ValidStates == null || ValidStates.Contains(state);

        /// <summary>The display name of <paramref name="state"/>: the state's value as text.</summary>
        public virtual IName GetStateName(T state)
        {
            return new NameDescription(Convert.ToString(state, System.Globalization.CultureInfo.CurrentCulture));
        }

        /// <summary>Writes nothing: the valid states are derived, not stored.</summary>
        public virtual void Serialize(ISerializationData data)
        {
        }
    }
}
