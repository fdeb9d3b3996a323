using System.ComponentModel;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;

namespace LorsaRa.Common.Connections
{
    /// <summary>
    /// A port of an owner (a product, a specification) that connections join to other ports.
    /// The values of a port (its flow, region ...) are held in its dynamic properties.
    /// </summary>
    public interface IConnectionPort : IHaveDynamicProperties, INotifyPropertyChanged
    {
        /// <summary>Identifier of the port within its owner.</summary>
        Guid Id { get; set; }

        /// <summary>Display name in the current culture.</summary>
        string Name { get; }

        /// <summary>The object the port belongs to.</summary>
        object Owner { get; }

        /// <summary>All connections of the port.</summary>
        IEnumerable<IConnection> Connections { get; }

        /// <summary>The connections whose <see cref="IConnection.Input"/> this port is (they start here,
        /// e.g. the flow through a product from its inlet port).</summary>
        IEnumerable<IConnection> InputConnections { get; }

        /// <summary>The connections whose <see cref="IConnection.Output"/> this port is (they end here).</summary>
        IEnumerable<IConnection> OutputConnections { get; }
    }

    /// <summary>
    /// Joins the <see cref="Input"/> port to the <see cref="Output"/> port; its values (flow tag,
    /// processors ...) are held in its dynamic properties.
    /// </summary>
    public interface IConnection : IHaveDynamicProperties, INotifyPropertyChanged
    {
        /// <summary>The port the connection starts at.</summary>
        IConnectionPort Input { get; }

        /// <summary>The port the connection ends at.</summary>
        IConnectionPort Output { get; }

        /// <summary>The object that made the connection.</summary>
        object Owner { get; }

        /// <summary>The reactors that mark what the connection carries.</summary>
        IEnumerable<IConnectionReactor> Reactors { get; }
    }

    /// <summary>
    /// Marks what a connection carries (a flow, a region fit, a schema line ...) and may react
    /// when the connection is made or removed.
    /// </summary>
    public interface IConnectionReactor
    {
        /// <summary>Called when <paramref name="connection"/> is made.</summary>
        void OnConnected(IConnection connection)
        {
        }

        /// <summary>Called when <paramref name="connection"/> is removed.</summary>
        void OnDisconnected(IConnection connection)
        {
        }
    }

    /// <summary>
    /// Several reactors acting as one.
    /// </summary>
    public class ConnectionReactorGroup : IConnectionReactor
    {
        public ConnectionReactorGroup(params IConnectionReactor[] reactors)
        {
            Reactors = reactors?.Where(r => r != null).ToArray() ?? Array.Empty<IConnectionReactor>();
        }

        /// <summary>The reactors of the group.</summary>
        public IReadOnlyList<IConnectionReactor> Reactors { get; }

        public void OnConnected(IConnection connection)
        {
            foreach (var reactor in Reactors)
            {
                reactor.OnConnected(connection);
            }
        }

        public void OnDisconnected(IConnection connection)
        {
            foreach (var reactor in Reactors)
            {
                reactor.OnDisconnected(connection);
            }
        }
    }

    /// <summary>
    /// A port with a limited number of incoming and outgoing connections.
    /// </summary>
    public class ConnectionPort : NotifyPropertyChange, IConnectionPort, IIdWritable<Guid>
    {
        private DynamicProperties _dp = new();
        private List<IConnection> _connections = new();
        private IMultiCulture<string> _name;

        public ConnectionPort(object owner, Guid id, IMultiCulture<string> name, int maxInputConnections = int.MaxValue, int maxOutputConnections = int.MaxValue)
        {
            Owner = owner;
            Id = id;
            _name = name;
            MaxInputConnections = maxInputConnections;
            MaxOutputConnections = maxOutputConnections;
            RegisterSubChange(true, _dp, nameof(DP));
        }

        /// <summary>The property of the name.</summary>
        public static readonly PropertyDefinitions.IProperty NameProperty = PropertyDefinitions.Helper.PropertyOf<ConnectionPort>(nameof(Name));

        public Guid Id { get; set; }

        string IConnectionPort.Name => _name?.Current;

        /// <summary>Display name.</summary>
        public IMultiCulture<string> Name
        {
            get => _name;
            set => SetValue(nameof(Name), !Equals(_name, value), value, ref _name, false);
        }

        public object Owner { get; private set; }

        /// <summary>Largest number of <see cref="InputConnections"/> (starting at the port).</summary>
        public int MaxInputConnections { get; }

        /// <summary>Largest number of <see cref="OutputConnections"/> (ending at the port).</summary>
        public int MaxOutputConnections { get; }

        public DynamicProperties DP => _dp;

        public IEnumerable<IConnection> Connections => _connections;

        public IEnumerable<IConnection> InputConnections => _connections.Where(c => ReferenceEquals(c.Input, this));

        public IEnumerable<IConnection> OutputConnections => _connections.Where(c => ReferenceEquals(c.Output, this));

        internal void AddConnection(IConnection connection)
        {
            if (ReferenceEquals(connection.Input, this) && InputConnections.Count() >= MaxInputConnections)
            {
                throw new InvalidOperationException($"The port {Id} takes at most {MaxInputConnections} input connection(s).");
            }
            if (ReferenceEquals(connection.Output, this) && OutputConnections.Count() >= MaxOutputConnections)
            {
                throw new InvalidOperationException($"The port {Id} takes at most {MaxOutputConnections} output connection(s).");
            }
            _connections.Add(connection);
            OnPropertyChanged(nameof(Connections));
        }

        internal bool RemoveConnection(IConnection connection)
        {
            bool removed = _connections.Remove(connection);
            if (removed)
            {
                OnPropertyChanged(nameof(Connections));
            }
            return removed;
        }

        protected override object DoClone(object context)
        {
            var clone = (ConnectionPort)base.DoClone(context);
            clone._dp = _dp.CloneWithContext(context);
            clone._connections = new List<IConnection>();
            clone.RegisterSubChange(true, clone._dp, nameof(DP));
            return clone;
        }

        public override string ToString() => Name?.Current ?? Id.ToString();
    }

    /// <summary>
    /// A connection from one port to another, made by <see cref="Helper.Connect"/>.
    /// </summary>
    public class Connection : NotifyPropertyChange, IConnection
    {
        private readonly DynamicProperties _dp = new();
        private readonly List<IConnectionReactor> _reactors;
        private readonly List<object> _dependents = new();

        public Connection(object owner, IConnectionPort input, IConnectionPort output, params IConnectionReactor[] reactors)
        {
            ValidationHelper.ValidateNonNullArgument(input, nameof(input));
            ValidationHelper.ValidateNonNullArgument(output, nameof(output));
            Owner = owner;
            Input = input;
            Output = output;
            _reactors = reactors?.Where(r => r != null).ToList() ?? new List<IConnectionReactor>();
            RegisterSubChange(true, _dp, nameof(DP));
        }

        public object Owner { get; }

        public IConnectionPort Input { get; }

        public IConnectionPort Output { get; }

        public DynamicProperties DP => _dp;

        public IEnumerable<IConnectionReactor> Reactors => _reactors;

        /// <summary>Objects that exist because of this connection (they go with it).</summary>
        public IEnumerable<object> Dependents => _dependents;

        /// <summary>Records an object that exists because of this connection.</summary>
        public void AddDependent(object dependent)
        {
            if (dependent != null && !_dependents.Contains(dependent))
            {
                _dependents.Add(dependent);
            }
        }

        public override string ToString() => $"{Input} → {Output}";
    }

    /// <summary>
    /// A chain of connections from <see cref="Input"/> to <see cref="Output"/>.
    /// </summary>
    public class ConnectionPath
    {
        public ConnectionPath(IConnectionPort input, IConnectionPort output, IEnumerable<IConnection> connections)
        {
            Input = input;
            Output = output;
            Connections = connections?.ToArray() ?? Array.Empty<IConnection>();
        }

        /// <summary>The port the path starts at.</summary>
        public IConnectionPort Input { get; }

        /// <summary>The port the path ends at.</summary>
        public IConnectionPort Output { get; }

        /// <summary>The connections, in order from the input.</summary>
        public IConnection[] Connections { get; }

        public override string ToString() => $"{Input} → {Output} ({Connections.Length})";
    }
}
