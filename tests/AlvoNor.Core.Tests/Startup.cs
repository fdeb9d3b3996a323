using LorsaRa.Common;
using LorsaRa.Data;
using AlvoNor.Core.Bugs;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The start-up state AlvoNor.Core.WPF's AlvoNorInitialization.OnInit leaves for AlvoNor.Core: an initialization
    /// with its task schedulers and the shipped catalogue as <see cref="DataSource.Instance"/>.
    /// </summary>
    internal sealed class Startup : AppInitialization
    {
        private Startup()
            : base(new BugSnagIssueReporter())
        {
        }

        public static DataSource Catalogue { get; private set; }

        /// <summary>
        /// Opens the catalogue as OpenDataSource does; each caller gets a freshly opened one, so
        /// the generator options one test sets do not reach another.
        /// </summary>
        public static DataSource Open()
        {
            AppInitialization.Instance ??= new Startup();
            var compressed = new CompressedXmlDataSource(CompressedXmlDataSource.WriteFormat.XML, null);
            compressed.FileName = Path.Combine(AppContext.BaseDirectory, "Data", "Products.db");
            return Catalogue = new DataSource(compressed);
        }
    }

    /// <summary>
    /// Tests that read <see cref="DataSource.Instance"/> run alone, so no other test opens
    /// another catalogue meanwhile.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class StartupCollection
    {
        public const string Name = "Startup";
    }
}
