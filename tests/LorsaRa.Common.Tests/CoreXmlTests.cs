/*
 * Checks XML round trips through Writer and Reader. Each object implements ISerializable to write
 * named values, and a matching IObjectActivator rebuilds it: either in CreateObject alone, or in
 * CreateObject followed by FillProperties when CanFillProperties is true. Reader takes its
 * activators and parsers from Initializators callbacks, which run with the version of each
 * document read, so registrations can depend on the writer's version. The tests cover shared
 * references and the merging of equal objects, custom writers and parsers, missing values and
 * dynamic properties. They also check types read with or without a registered activator.
 */
using System.Xml;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Tests
{
    public class CoreXmlTests
    {
        private enum Kind
        {
            Plain,
            Special,
        }

        /// <summary>
        /// Point cannot be changed after construction, so its activator builds it in CreateObject
        /// from the stored X and Y.
        /// </summary>
        private struct Point : ISerializable
        {
            public Point(double x, double y)
            {
                X = x;
                Y = y;
            }

            public double X { get; }

            public double Y { get; }

            public void Serialize(ISerializationData data)
            {
                data.AddValueType(X, nameof(X));
                data.AddValueType(Y, nameof(Y));
            }

            public class Activator : IObjectActivator
            {
                /// <summary>
                /// With CanFillProperties false, construction happens entirely in CreateObject, and
                /// FillProperties throws.
                /// </summary>
                public bool CanFillProperties => false;

                public object CreateObject(IDeserializationData data) => new Point(data.GetPropertyValue<double>(nameof(X)), data.GetPropertyValue<double>(nameof(Y)));

                public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
            }
        }

        private class Node : ISerializable
        {
            public string Name { get; set; }
            public double Weight { get; set; }
            public Kind Kind { get; set; }
            public Point Position { get; set; }
            public Node Partner { get; set; }
            public List<Node> Children { get; set; } = new();
            public Dictionary<string, double> Values { get; set; } = new();
            public int[] Counts { get; set; }
            public NotifyChangeList<string> Tags { get; set; } = new();
            public IMultiCulture<string> Title { get; set; }

            /// <summary>
            /// Each member is written under its own name, with value types, reference types, lists
            /// and dictionaries going through separate Add methods.
            /// </summary>
            public void Serialize(ISerializationData data)
            {
                data.AddReferenceType(Name, nameof(Name));
                data.AddValueType(Weight, nameof(Weight));
                data.AddValueType(Kind, nameof(Kind));
                data.AddValueType(Position, nameof(Position));
                data.AddReferenceType(Partner, nameof(Partner));
                data.AddArray(Children, nameof(Children));
                data.AddDictionary(Values, nameof(Values));
                data.AddArray(Counts, nameof(Counts), true);
                data.AddReferenceType(Tags, nameof(Tags));
                data.AddReferenceType(Title, nameof(Title));
            }

            public class Activator : IObjectActivator
            {
                /// <summary>
                /// Node is made empty in CreateObject, and every member is set afterwards in
                /// FillProperties.
                /// </summary>
                public bool CanFillProperties => true;

                public object CreateObject(IDeserializationData data) => new Node();

                public void FillProperties(IDeserializationData data, object item)
                {
                    var node = (Node)item;
                    node.Name = data.GetPropertyValue<string>(nameof(Name));
                    // Weight is read untyped and cast and Partner with as, so the untyped overload
                    // returns the stored object itself.
                    node.Weight = (double)data.GetPropertyValue(nameof(Weight));
                    node.Kind = data.GetPropertyValue<Kind>(nameof(Kind));
                    node.Position = data.GetPropertyValue<Point>(nameof(Position));
                    node.Partner = data.GetPropertyValue(nameof(Partner)) as Node;
                    node.Children = data.GetPropertyValue<List<Node>>(nameof(Children));
                    node.Values = data.GetPropertyValue<Dictionary<string, double>>(nameof(Values));
                    // The overloads that take a default return it when a value is missing, where
                    // the plain ones throw, as the probe test shows.
                    node.Counts = data.GetPropertyValue<int[]>(nameof(Counts), null);
                    node.Tags = data.GetPropertyValue<NotifyChangeList<string>>(nameof(Tags));
                    node.Title = data.GetPropertyValue<IMultiCulture<string>>(nameof(Title), null);
                }
            }
        }

        /// <summary>
        /// Registration happens inside an initializator that receives the reader and its Version.
        /// The basic types and the library's activators come first, then Node and Point under their
        /// type names and the List, Dictionary and NotifyChangeList activators that Node's members
        /// need.
        /// </summary>
        private static Reader CreateReader()
        {
            var reader = new Reader();
            reader.Initializators.Add(r =>
            {
                Common.Helper.AddXMLBasicTypeDeserializators(r.Version, r.Activators, r.XmlParsers);
                Common.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                r.Activators[typeof(Node).ToString()] = new Node.Activator();
                r.Activators[typeof(Point).ToString()] = new Point.Activator();
                XML.Helper.AddListActivator<Node>(r.Activators);
                XML.Helper.AddDictionaryActivator<string, double>(r.Activators);
                XML.Helper.AddNotifyChangeListActivator<string>(r.Activators);
            });
            return reader;
        }

        private static T RoundTrip<T>(T value, Writer writer = null)
        {
            // Writes with version 7 unless a writer is given, then reads back with a fresh reader
            // and casts the result to T.
            writer ??= new Writer { Version = 7 };
            string xml = XML.Helper.SerializeToString(value, writer);
            return (T)XML.Helper.DeserializeFromString(xml, CreateReader());
        }

        [Fact]
        public void NestedObjectWithListsDictionariesValuesAndReferencesReadsBackAsWritten()
        {
            // shared is both Partner and the first child, and after reading both places hold one
            // instance.
            var shared = new Node { Name = "shared", Kind = Kind.Special };
            var title = new MultiCulture<string>("Unit");
            title.Set(System.Globalization.CultureInfo.GetCultureInfo("de"), "Gerät");
            var root = new Node
            {
                Name = "root",
                Weight = 12.5,
                Position = new Point(1.5, -2),
                Partner = shared,
                Children = { shared, new Node { Name = "leaf", Weight = 0.1 } },
                Values = { ["a"] = 1.25, ["b"] = -3 },
                Counts = new[] { 3, 1, 2 },
                Title = title,
            };
            root.Tags.Add("x");
            root.Tags.Add("y");

            var read = RoundTrip(root);

            Assert.Equal("root", read.Name);
            Assert.Equal(12.5, read.Weight);
            Assert.Equal(new Point(1.5, -2), read.Position);
            Assert.Equal(new[] { "shared", "leaf" }, read.Children.Select(c => c.Name));
            Assert.Equal(Kind.Special, read.Children[0].Kind);
            Assert.Same(read.Partner, read.Children[0]);
            Assert.Equal(new Dictionary<string, double> { ["a"] = 1.25, ["b"] = -3 }, read.Values);
            Assert.Equal(new[] { 3, 1, 2 }, read.Counts);
            Assert.Equal(new[] { "x", "y" }, read.Tags);
            Assert.Equal("Gerät", read.Title.GetValue(System.Globalization.CultureInfo.GetCultureInfo("de-AT")));
            // leaf never set Counts, and it reads back as null.
            Assert.Null(read.Children[1].Counts);
        }

        [Fact]
        public void ReaderRegistersForTheVersionOfEachDocumentItReads()
        {
            int seen = -1;
            var reader = CreateReader();
            // This callback records the version it is called with. It runs again for the second
            // document, seeing 3 after 42.
            reader.Initializators.Add(r =>
            {
                seen = r.Version;
                r.Activators.Add("OnlyOnce", new Node.Activator());
            });
            XML.Helper.DeserializeFromString(XML.Helper.SerializeToString(new Node { Name = "n" }, new Writer { Version = 42 }), reader);
            Assert.Equal(42, seen);

            var read = (Node)XML.Helper.DeserializeFromString(XML.Helper.SerializeToString(new Node { Name = "m" }, new Writer { Version = 3 }), reader);
            Assert.Equal(3, seen);
            Assert.Equal("m", read.Name);
        }

        [Fact]
        public void EqualObjectsShareOneStoredCopyOnlyWhenAComparerIsRegistered()
        {
            // Two distinct nodes with the same name are written apart by default. With a comparer
            // registered for Node, the writer treats them as one, and both children read back as
            // the same instance.
            var root = new Node { Children = { new Node { Name = "same" }, new Node { Name = "same" } } };
            var plain = RoundTrip(root);
            Assert.NotSame(plain.Children[0], plain.Children[1]);

            var writer = new Writer();
            writer.EqualityComparers[typeof(Node)] = (a, b) => ((Node)a).Name == ((Node)b).Name;
            var merged = RoundTrip(root, writer);
            Assert.Same(merged.Children[0], merged.Children[1]);
        }

        [Fact]
        public void RegisteredWriterAndParserReplaceTheBuiltInTextForm()
        {
            var writer = new Writer();
            // The custom writer stores Kind as S or P text. The parser registered under Kind's
            // type name moves to the text with Read and maps it back, and the assertion checks
            // that the short form appears as element text.
            writer.XmlWriters[typeof(Kind)] = (w, x, v) => x.WriteString(((Kind)v == Kind.Special ? "S" : "P"));
            var reader = CreateReader();
            reader.Initializators.Add(r => r.XmlParsers[typeof(Kind).ToString()] = new DelegateXmlParser((rd, x) =>
            {
                x.Read();
                return x.Value == "S" ? Kind.Special : Kind.Plain;
            }));
            string xml = XML.Helper.SerializeToString(new Node { Kind = Kind.Special }, writer);
            Assert.Contains(">S<", xml);
            var read = (Node)XML.Helper.DeserializeFromString(xml, reader);
            Assert.Equal(Kind.Special, read.Kind);
        }

        [Fact]
        public void EnumWriterLeavesATypeThatWritesItselfReadable()
        {
            // The user settings writer registers it for contact classes too.
            var writer = new Writer();
            writer.AddEnumXmlWriter<Kind>();
            // Node is a class that writes itself, and the round trip below still reads Name and
            // Kind, so Node's own serialization stays in use.
            writer.AddEnumXmlWriter<Node>();

            var read = RoundTrip(new Node { Name = "n", Kind = Kind.Special }, writer);

            Assert.Equal("n", read.Name);
            Assert.Equal(Kind.Special, read.Kind);
        }

        [Fact]
        public void MissingValueThrowsAndTheDefaultOverloadFallsBack()
        {
            var reader = CreateReader();
            // ProbeActivator replaces Node's activator and keeps its lookups in static fields,
            // which the test reads after deserialization.
            reader.Initializators.Add(r => r.Activators[typeof(Node).ToString()] = new ProbeActivator());
            XML.Helper.DeserializeFromString(XML.Helper.SerializeToString(new Node(), new Writer()), reader);
            Assert.Equal(5, ProbeActivator.Fallback);
            Assert.IsType<KeyNotFoundException>(ProbeActivator.Missing);
        }

        private class ProbeActivator : IObjectActivator
        {
            public static int Fallback;
            public static Exception Missing;

            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                // The overload with a default returns 5 for an unknown name. The plain overload
                // throws, and Record.Exception captures it so CreateObject still returns a node.
                Fallback = data.GetPropertyValue("NoSuchValue", 5);
                Missing = Record.Exception(() => data.GetPropertyValue("NoSuchValue"));
                return new Node();
            }

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }

        /// <summary>
        /// Stored is registered with the true flag and Computed without; only Stored survives the
        /// round trip, both its default value and its Summer context value.
        /// </summary>
        private static readonly DynamicProperty StoredProperty = DynamicProperty.Register("CoreXmlTests.Stored", 0.0, true);
        private static readonly DynamicProperty ComputedProperty = DynamicProperty.Register("CoreXmlTests.Computed", 0.0);

        [Fact]
        public void DynamicPropertiesKeepOnlySerializableValuesPerContext()
        {
            var properties = new DynamicProperties();
            properties.SetValue(StoredProperty, 4.5);
            properties.SetValue(StoredProperty.ForContext("Summer"), 7.0);
            properties.SetValue(ComputedProperty, 9.0);

            var read = RoundTrip(properties);

            Assert.Equal(4.5, read.Value<double>(StoredProperty));
            Assert.Equal(7.0, read.Value<double>(StoredProperty.ForContext("Summer")));
            Assert.False(read.Contains(ComputedProperty));
        }

        private class Loose : ISerializable
        {
            /// <summary>
            /// Loose writes one value but declares no activator, which the last test relies on.
            /// </summary>
            public void Serialize(ISerializationData data) => data.Add("loose", "Name");
        }

        [Fact]
        public void TypeIsReadByTheActivatorItDeclaresWhenNoneIsRegistered()
        {
            // As the update job reads its file index: only the basic types are registered.
            var reader = new Reader();
            reader.Initializators.Add(r => Common.Helper.AddXMLBasicTypeDeserializators(r.Version, r.Activators, r.XmlParsers));
            // Only the basic types are registered, yet an array of Node holding a Point is read,
            // so the nested Activator each type declares is used when none is registered.
            string xml = XML.Helper.SerializeToString(new[] { new Node { Name = "a", Position = new Point(1, 2) } }, new Writer());

            var read = (Node[])XML.Helper.DeserializeFromString(xml, reader);

            Assert.Equal("a", read[0].Name);
            Assert.Equal(new Point(1, 2), read[0].Position);
        }

        [Fact]
        public void TypeWithoutActivatorCannotBeRead()
        {
            // Loose declares no activator and the reader has no initializators, so reading throws
            // InvalidOperationException naming the type.
            string xml = XML.Helper.SerializeToString(new Loose(), new Writer());
            var ex = Assert.Throws<InvalidOperationException>(() => XML.Helper.DeserializeFromString(xml, new Reader()));
            Assert.Contains(typeof(Loose).ToString(), ex.Message);
        }
    }
}
