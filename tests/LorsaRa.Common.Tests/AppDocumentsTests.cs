/*
 * Tests the document manager on its own: the recent-files list and a full save, close and reopen
 * cycle through an XML OPC document factory. Each file test writes a uniquely named temp file
 * ending in ".note", so the factory's document type matches it, and deletes the file in finally
 * even if an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using LorsaRa.Common.Documents;

namespace LorsaRa.Common.Tests
{
    public class AppDocumentsTests
    {
        /// <summary>
        /// The new-document delegate makes Document&lt;string&gt; objects holding "empty". The
        /// reader initializator registers an activator under that type's ToString name, which the
        /// reader needs before it can rebuild a saved document.
        /// </summary>
        private static XMLOpcDocumentFactory CreateFactory()
        {
            var factory = new XMLOpcDocumentFactory(() => new Document<string>("empty"), new DocumentType("Notes", ".note"));
            factory.Reader.Initializators.Add(reader => reader.Activators[typeof(Document<string>).ToString()] = new Document<string>.Activator());
            return factory;
        }

        [Fact]
        public void Recent_KeepsNewestFirst_MovesAReusedFile_AndDropsBeyondTheMaximum()
        {
            // With a maximum of 3, adding a, b, c, d leaves d, c, b (a is dropped). Adding c again
            // moves it to the front and gives c, d, b; it does not add a duplicate.
            var documents = new Documents.Documents { RecentMaxCount = 3 };
            foreach (var name in new[] { "a", "b", "c", "d" })
            {
                documents.AddRecent(new Uri($"file:///projects/{name}.edv"));
            }
            documents.AddRecent(new Uri("file:///projects/c.edv"));

            Assert.Equal(new[] { "c", "d", "b" }, documents.Recent.Select(r => r.Name));

            // Lowering the maximum trims the existing list at once, keeping only the newest entry.
            documents.RecentMaxCount = 1;
            Assert.Equal(new[] { "c" }, documents.Recent.Select(r => r.Name));
        }

        [Fact]
        public void SavedDocument_OpensAgainWithItsData_AndComesFirstInRecent()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".note");
            try
            {
                var documents = new Documents.Documents();
                documents.Factories.Add(CreateFactory());
                var created = documents.New();
                documents.Save(created, new Uri(file));
                documents.Close(created);

                // Open takes an as-new flag; false means the document is bound to its file, so it
                // comes back unchanged and becomes both Current and the newest recent entry.
                var opened = documents.Open(false, new Uri(file)).Single();

                Assert.Equal("empty", opened.Data);
                Assert.False(opened.IsChanged);
                Assert.Same(opened, documents.Current);
                Assert.Equal(file, documents.Recent.First().Path);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Open_AsNew_RestoresAChangedCopyThatKeepsItsNameButHasNoFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".note");
            try
            {
                var documents = new Documents.Documents();
                documents.Factories.Add(CreateFactory());
                documents.Save(documents.New(), new Uri(file));

                // Opening as new gives an unsaved copy: it has no Uri but keeps the file name, and
                // it counts as changed. The saved original was never closed, so the manager now
                // holds two documents, while the recent list keeps only the entry from the save.
                var copy = documents.Open(true, new Uri(file)).Single();

                Assert.Null(copy.Uri);
                Assert.Equal(Path.GetFileName(file), copy.Name);
                Assert.True(copy.IsChanged);
                Assert.Equal(2, documents.Count);
                Assert.Single(documents.Recent);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
