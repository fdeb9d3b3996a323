using System.Collections.Concurrent;

namespace LorsaRa.Common.Factories
{
    /// <summary>
    /// Creates objects of one type.
    /// </summary>
    public interface IFactory
    {
        /// <summary>Name of the factory.</summary>
        string Name { get; }

        /// <summary>What the factory creates.</summary>
        string Description { get; }

        /// <summary>Type of the created objects.</summary>
        Type ObjectType { get; }

        /// <summary>Factories of higher priority are offered first.</summary>
        int Priority { get; }

        /// <summary>True when <see cref="CreateObject"/> can be called now.</summary>
        bool CanCreateObject { get; }

        /// <summary>Creates an object.</summary>
        object CreateObject();
    }

    /// <summary>
    /// Base of the factories of <typeparamref name="T"/>.
    /// </summary>
    public abstract class Factory<T> : IFactory
    {
        protected Factory(string name, string description = null, int priority = 0)
        {
            Name = name;
            Description = description;
            Priority = priority;
        }

        public string Name { get; }

        public string Description { get; }

        public Type ObjectType => typeof(T);

        public int Priority { get; }

        public virtual bool CanCreateObject => true;

        /// <summary>Creates an object.</summary>
        public abstract T Create();

        object IFactory.CreateObject() => Create();

        public override string ToString() => Name;
    }

    /// <summary>
    /// A factory that calls a delegate.
    /// </summary>
    public class DelegateFactory<T> : Factory<T>
    {
        private readonly Func<T> _create;

        public DelegateFactory(string name, Func<T> create, string description = null, int priority = 0)
            : base(name, description, priority)
        {
            ValidationHelper.ValidateNonNullArgument(create, nameof(create));
            _create = create;
        }

        public override T Create() => _create();
    }

    /// <summary>
    /// The registered factories, by the type they are registered for.
    /// </summary>
    public class FactoryProvider
    {
        public static readonly FactoryProvider Instance = new FactoryProvider();

        private readonly ConcurrentDictionary<Type, List<IFactory>> _factories = new();

        /// <summary>Registers a factory of objects of <paramref name="type"/>.</summary>
        public void Register(Type type, IFactory factory)
        {
            ValidationHelper.ValidateNonNullArgument(type, nameof(type));
            ValidationHelper.ValidateNonNullArgument(factory, nameof(factory));
            var list = _factories.GetOrAdd(type, t => new List<IFactory>());
            lock (list)
            {
                list.Remove(factory);
                list.Add(factory);
            }
        }

        /// <summary>
        /// The factories registered for <paramref name="type"/> and, with
        /// <paramref name="includeDerived"/>, for the types assignable to it; highest priority first.
        /// </summary>
        public IEnumerable<IFactory> FactoriesFor(Type type, bool includeDerived = true)
        {
            ValidationHelper.ValidateNonNullArgument(type, nameof(type));
            var result = new List<IFactory>();
            foreach (var pair in _factories)
            {
                if (pair.Key == type || includeDerived && type.IsAssignableFrom(pair.Key))
                {
                    lock (pair.Value)
                    {
                        result.AddRange(pair.Value);
                    }
                }
            }
            return result.OrderByDescending(f => f.Priority).ToArray();
        }
    }

    /// <summary>
    /// The factories registered for <typeparamref name="T"/>.
    /// </summary>
    public class FactoryProvider<T>
    {
        public static readonly FactoryProvider<T> Instance = new FactoryProvider<T>();

        /// <summary>The factories of <typeparamref name="T"/> and its subtypes.</summary>
        public IEnumerable<IFactory> Factories => FactoryProvider.Instance.FactoriesFor(typeof(T));
    }

    /// <summary>
    /// Registers factories.
    /// </summary>
    public static class Helper
    {
        /// <summary>Registers a factory of objects of <typeparamref name="T"/>.</summary>
        public static void Register<T>(IFactory factory) => FactoryProvider.Instance.Register(typeof(T), factory);
    }
}
