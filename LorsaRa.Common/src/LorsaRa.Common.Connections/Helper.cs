namespace LorsaRa.Common.Connections
{
    /// <summary>
    /// Makes and removes connections and follows them.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Connects <paramref name="input"/> to <paramref name="output"/> for
        /// <paramref name="owner"/>; the reactors mark what the connection carries.
        /// </summary>
        public static Connection Connect(this object owner, IConnectionPort input, IConnectionPort output, params IConnectionReactor[] reactors)
        {
            var connection = new Connection(owner, input, output, reactors);
            Attach(input, connection);
            try
            {
                Attach(output, connection);
            }
            catch
            {
                Detach(input, connection);
                throw;
            }
            foreach (var reactor in connection.Reactors)
            {
                reactor.OnConnected(connection);
            }
            return connection;
        }

        /// <summary>Removes the connection from its ports.</summary>
        public static void Disconnect(this IConnection connection)
        {
            ValidationHelper.ValidateNonNullArgument(connection, nameof(connection));
            Detach(connection.Input, connection);
            Detach(connection.Output, connection);
            foreach (var reactor in connection.Reactors)
            {
                reactor.OnDisconnected(connection);
            }
        }

        private static void Attach(IConnectionPort port, IConnection connection)
        {
            if (port is ConnectionPort connectionPort)
            {
                connectionPort.AddConnection(connection);
            }
            else if (port.Connections is ICollection<IConnection> list)
            {
                list.Add(connection);
            }
            else
            {
                throw new NotSupportedException($"Connections cannot be added to the port {port.Id}.");
            }
        }

        private static void Detach(IConnectionPort port, IConnection connection)
        {
            if (port is ConnectionPort connectionPort)
            {
                connectionPort.RemoveConnection(connection);
            }
            else if (port?.Connections is ICollection<IConnection> list)
            {
                list.Remove(connection);
            }
        }

        /// <summary>The port at the other end of the connection from <paramref name="port"/>.</summary>
        public static IConnectionPort OtherPort(this IConnection connection, IConnectionPort port)
        {
            if (ReferenceEquals(connection.Input, port))
            {
                return connection.Output;
            }
            if (ReferenceEquals(connection.Output, port))
            {
                return connection.Input;
            }
            throw new ArgumentException("The port is not an end of the connection.", nameof(port));
        }

        /// <summary>True when the connection carries a reactor of type <typeparamref name="T"/> (also within a group).</summary>
        public static bool HasReactorOfType<T>(this IConnection connection)
            where T : IConnectionReactor
        {
            return connection?.Reactors != null && Flatten(connection.Reactors).Any(r => r is T);
        }

        private static IEnumerable<IConnectionReactor> Flatten(IEnumerable<IConnectionReactor> reactors)
        {
            foreach (var reactor in reactors)
            {
                yield return reactor;
                if (reactor is ConnectionReactorGroup group)
                {
                    foreach (var inner in Flatten(group.Reactors))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>True when a connection starts at the port (<see cref="IConnectionPort.InputConnections"/>).</summary>
        public static bool IsInputConnected(this IConnectionPort port)
        {
            return port.InputConnections?.Any() == true;
        }

        /// <summary>True when a connection ends at the port (<see cref="IConnectionPort.OutputConnections"/>).</summary>
        public static bool IsOutputConnected(this IConnectionPort port)
        {
            return port.OutputConnections?.Any() == true;
        }

        /// <summary>True when a single connection joins the two ports.</summary>
        public static bool IsDirectlyConnectedTo(this IConnectionPort port, IConnectionPort other)
        {
            return port?.Connections != null && port.Connections.Any(c => ReferenceEquals(c.OtherPort(port), other));
        }

        /// <summary>
        /// The connections that lead, in the flow direction, from <paramref name="from"/> to
        /// <paramref name="to"/> (the shortest chain); null when none does.
        /// </summary>
        public static IConnection[] ConnectionsBetweenPorts(this IConnectionPort from, IConnectionPort to)
        {
            if (from == null || to == null)
            {
                return null;
            }
            if (ReferenceEquals(from, to))
            {
                return Array.Empty<IConnection>();
            }
            var previous = new Dictionary<IConnectionPort, IConnection>(ReferenceEqualityComparer.Instance);
            var queue = new Queue<IConnectionPort>();
            queue.Enqueue(from);
            previous[from] = null;
            while (queue.Count > 0)
            {
                var port = queue.Dequeue();
                foreach (var connection in port.InputConnections)
                {
                    var next = connection.Output;
                    if (next == null || previous.ContainsKey(next))
                    {
                        continue;
                    }
                    previous[next] = connection;
                    if (ReferenceEquals(next, to))
                    {
                        var chain = new List<IConnection>();
                        for (var p = to; previous[p] != null; p = previous[p].Input)
                        {
                            chain.Add(previous[p]);
                        }
                        chain.Reverse();
                        return chain.ToArray();
                    }
                    queue.Enqueue(next);
                }
            }
            return null;
        }

        /// <summary>
        /// The paths that start at each of <paramref name="ports"/> no other of them leads to, and
        /// follow the connections to the ports no connection starts at (one path per branch), or
        /// to the first of <paramref name="ports"/> that leads to none of them: a product inside
        /// another is joined to its owner's ports, so its paths end at its own ports.
        /// </summary>
        public static List<ConnectionPath> FindConnectionPaths(this IEnumerable<IConnectionPort> ports)
        {
            var paths = new List<ConnectionPath>();
            if (ports == null)
            {
                return paths;
            }
            var all = ports.Where(p => p != null).ToArray();
            bool Leads(IConnectionPort from, IConnectionPort to) => !ReferenceEquals(from, to) && from.ConnectionsBetweenPorts(to) != null;
            var ends = new HashSet<IConnectionPort>(all.Where(p => !all.Any(o => Leads(p, o))), ReferenceEqualityComparer.Instance);
            foreach (var port in all.Where(p => p.InputConnections.Any() && !all.Any(o => Leads(o, p))))
            {
                Follow(port, port, new List<IConnection>(), new HashSet<IConnectionPort>(ReferenceEqualityComparer.Instance), paths, ends);
            }
            return paths;
        }

        private static void Follow(IConnectionPort start, IConnectionPort port, List<IConnection> chain, HashSet<IConnectionPort> visited, List<ConnectionPath> paths, HashSet<IConnectionPort> ends)
        {
            visited.Add(port);
            var outputs = chain.Count > 0 && ends.Contains(port) ? Array.Empty<IConnection>() : port.InputConnections.Where(c => c.Output != null && !visited.Contains(c.Output)).ToArray();
            if (outputs.Length == 0)
            {
                if (chain.Count > 0)
                {
                    paths.Add(new ConnectionPath(start, port, chain));
                }
            }
            foreach (var connection in outputs)
            {
                chain.Add(connection);
                Follow(start, connection.Output, chain, visited, paths, ends);
                chain.RemoveAt(chain.Count - 1);
            }
            visited.Remove(port);
        }

        /// <summary>
        /// Adds to <paramref name="paths"/> the paths that start at <paramref name="ports"/>
        /// (see <see cref="FindConnectionPaths"/>), and to <paramref name="otherPorts"/> (when
        /// given) those of the ports no path starts at.
        /// </summary>
        public static void FindInputsAndOutputs(IEnumerable<IConnectionPort> ports, IList<ConnectionPath> paths, IList<IConnectionPort> otherPorts)
        {
            ValidationHelper.ValidateNonNullArgument(paths, nameof(paths));
            var all = ports?.Where(p => p != null).ToArray() ?? Array.Empty<IConnectionPort>();
            var found = FindConnectionPaths(all);
            foreach (var path in found)
            {
                paths.Add(path);
            }
            if (otherPorts != null)
            {
                foreach (var port in all.Where(p => !found.Any(f => ReferenceEquals(f.Input, p))))
                {
                    otherPorts.Add(port);
                }
            }
        }
    }
}
