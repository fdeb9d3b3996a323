/*
 * Round-trips a small catalogue through a compressed XML data source. A group with a child group,
 * a company with an email and a contact person, and a plain data item are written under a name and
 * a version. A new source, whose reader is primed with activators, then reads them back. The tests
 * query items by type, drop items during reading with a predicate, and cover a missing file. Each
 * test instance uses its own temporary file and deletes it on dispose.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;

namespace LorsaRa.Data.Tests
{
    public class CompressedXmlDataSourceTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID for every test instance keeps tests from sharing a file.
        /// </summary>
        private readonly string _fileName = Path.Combine(Path.GetTempPath(), "LorsaRa.Data.Tests", Guid.NewGuid() + ".db");

        public void Dispose()
        {
            File.Delete(_fileName);
        }

        /// <summary>
        /// Runs as a reader initializator, registering for the reader's version how basic, common
        /// and data types are built from XML.
        /// </summary>
        private static void AddActivators(IReader reader)
        {
            LorsaRa.Common.Helper.AddXMLBasicTypeDeserializators(reader.Version, reader.Activators, reader.XmlParsers);
            LorsaRa.Common.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
            Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
        }

        private CompressedXmlDataSource WriteCatalogue()
        {
            Group root = new Group { Id = Guid.NewGuid(), Name = new MultiCulture<string>("Units") };
            Group child = new Group { Id = Guid.NewGuid(), Name = new MultiCulture<string>("Recuperation units") };
            root.Children.Add(child);
            Company maker = new Company
            {
                Name = new MultiCulture<string>("Maker"),
                Email = new Email { Value = "office@maker.example" },
                ContactPerson = new Person { GivenName = "Jana" }
            };
            Data note = new Data { Name = new MultiCulture<string>("Note") };

            // The written file is read by a separate source, so the assertions see what was stored
            // rather than the objects held in memory.
            new CompressedXmlDataSource(CompressedXmlDataSource.WriteFormat.XML, _fileName)
                .Write(new object[] { root, child, maker, note }, "Catalogue", new Version(2, 4));

            CompressedXmlDataSource source = new CompressedXmlDataSource { FileName = _fileName };
            source.Reader.Initializators.Add(AddActivators);
            return source;
        }

        [Fact]
        public void WrittenCatalogueIsReadBackAndQueriedByType()
        {
            using CompressedXmlDataSource source = WriteCatalogue();

            Assert.Equal("Catalogue", source.Name);
            Assert.Equal(new Version(2, 4), source.Version);

            Group[] groups = source.Query<Group>().ToArray();
            Assert.Equal(2, groups.Length);
            // Parent links are restored on reading. The root is the group without a parent, and
            // its single child is the very instance that the query returns.
            Group root = groups.Single(g => g.Parent == null);
            Assert.Same(groups.Single(g => g.Parent != null), Assert.Single(root.Children));
            Assert.Equal("Recuperation units", root.Children[0].Name.Current);

            Company maker = Assert.Single(source.Query<Company>());
            Assert.Equal("office@maker.example", maker.Email.Value);
            Assert.Equal("Jana", maker.ContactPerson.GivenName);
            // All four written items derive from the named-and-described base type, so a query for
            // that base type sees every one of them.
            Assert.Equal(4, source.Query<ItemWithNameDescription>().Count());
        }

        [Fact]
        public void ItemPredicateDropsItemsWhileReadingAndCloseRereadsTheFile()
        {
            using CompressedXmlDataSource source = WriteCatalogue();
            // The predicate applies while the file is read, so the first query loads only the two
            // groups and the data item is dropped.
            source.ItemPredicate = i => i is Group;

            Assert.Equal(2, source.Query<Group>().Count());
            Assert.Empty(source.Query<Data>());

            // Clearing the predicate does not bring the dropped item back, because the items
            // already read stay loaded. Only Close makes the next query read the file again, this
            // time including the data item.
            source.ItemPredicate = null;
            Assert.Empty(source.Query<Data>());
            source.Close();
            Assert.Single(source.Query<Data>());
        }

        [Fact]
        public void MissingFileGivesNoItems()
        {
            using CompressedXmlDataSource source = new CompressedXmlDataSource { FileName = _fileName };

            // A file that does not exist gives an empty query and no name instead of throwing.
            Assert.Empty(source.Query<Group>());
            Assert.Null(source.Name);
        }
    }
}
