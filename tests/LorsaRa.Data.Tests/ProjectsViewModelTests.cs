/*
 * Runs a full project cycle through the projects view model. A new project from a document factory
 * is edited, saved to a temporary folder and recorded in a recent-files data source. A second view
 * model then loads the recent list and opens the file again. Projects wires up an XML OPC document
 * factory whose reader learns the common, data and document activators, and it gives each document
 * a minimal view model. The assertions follow the current document, the window title, the stored
 * values and the recent list.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Documents;
using LorsaRa.Common.MVVM;
using ProjectBase = LorsaRa.Data.Project.Project;
using ProjectsBase = LorsaRa.Data.Project.ProjectsViewModel;

namespace LorsaRa.Data.Tests
{
    public class ProjectsViewModelTests : IDisposable
    {
        /// <summary>
        /// Set on the project before saving and read back after reopening, to show that dynamic
        /// properties are stored in the project file.
        /// </summary>
        private static readonly DynamicProperty OfferNumberProperty = DynamicProperty.Register<string>("OfferNumber", typeof(ProjectsViewModelTests), null, true);

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "LorsaRa.Data.Tests", Guid.NewGuid().ToString());

        public ProjectsViewModelTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>The program's projects view model: one view model a project document.</summary>
        private sealed class Projects : ProjectsBase
        {
            public Projects()
            {
                // The factory's template gives every new project a name and a supplier company
                // with an email, which the reopened file must still hold.
                XMLOpcDocumentFactory factory = new XMLOpcDocumentFactory(
                    () => new Document<ProjectBase>(new ProjectBase
                    {
                        Name = new MultiCulture<string>("New project"),
                        Supplier = new Company { Name = new MultiCulture<string>("Supplier"), Email = new Email { Value = "a@b.example" } }
                    }),
                    new DocumentType("Project", ".prj"));
                factory.Reader.Initializators.Add(r =>
                {
                    LorsaRa.Common.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                    Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                    // Registers the activator for the document wrapper under its type name, so the
                    // reader can rebuild the document itself and not only its data.
                    r.Activators[typeof(Document<ProjectBase>).ToString()] = new Document<ProjectBase>.Activator();
                });
                Model.Factories.Add(factory);
            }

            public override IViewModel CreateProjectViewModel(IDocument document)
            {
                return new ProjectViewModel { Model = document };
            }
        }

        private sealed class ProjectViewModel : SimpleViewModelBase<IDocument>
        {
            protected override void InitCommands()
            {
            }
        }

        [Fact]
        public async Task NewProjectIsSavedAndOpenedAgainWithTheRecentFilesKept()
        {
            string recentFile = Path.Combine(_folder, "Recent.db");
            // Built from the path's AbsoluteUri so that it has the same form as the URI it is
            // compared with in the recent entries.
            Uri projectUri = new Uri(new Uri(Path.Combine(_folder, "Hall.prj")).AbsoluteUri);

            Projects projects = new Projects();
            // The recent-file store does not exist yet, so the loaded list is empty.
            await projects.LoadRecentFilesAsync(ProjectsBase.CreateXMLRecentFileDataSource(recentFile));
            Assert.Empty(projects.Model.Recent);

            // The New command makes the created document current and pairs it with a project view
            // model that wraps it.
            projects.ExecuteCommand("New");
            IDocument created = projects.Model.Current;
            Assert.Same(created, ((IViewModel)projects.CurrentProjectViewModel).Model);
            ((ProjectBase)created.Data).Memo = new MultiCulture<string>("Ground floor");
            ((ProjectBase)created.Data)[OfferNumberProperty] = "N-17";
            // Saving under the URI puts the file name into the window title and records the file
            // as recent.
            projects.Model.Save(created, projectUri);
            Assert.Contains("Hall.prj", ((IViewModel)projects).WindowTitle);
            projects.Clear();

            // A second view model starts from what is on disk: the recent store and the project
            // file.
            Projects reopened = new Projects();
            await reopened.LoadRecentFilesAsync(ProjectsBase.CreateXMLRecentFileDataSource(recentFile));
            RecentFile recent = Assert.Single(reopened.Model.Recent);
            Assert.Equal(projectUri, recent.Uri);

            // Opening by the recent entry's URI restores the memo, the dynamic property and the
            // supplier's email, and makes the opened document current.
            reopened.ExecuteCommand("Open", recent.Uri);
            ProjectBase project = Assert.IsType<ProjectBase>(reopened.Model.Current.Data);
            Assert.Equal("Ground floor", project.Memo.Current);
            Assert.Equal("N-17", project.Value<string>(OfferNumberProperty));
            Assert.Equal("a@b.example", ((Company)project.Supplier).Email.Value);
            Assert.Same(reopened.Model.Current, ((IViewModel)reopened.CurrentProjectViewModel).Model);
            // A fresh source over the store still holds a single entry, so reopening added no
            // duplicate.
            Assert.Equal(projectUri, Assert.Single(ProjectsBase.CreateXMLRecentFileDataSource(recentFile).Query<RecentFile>()).Uri);
        }
    }
}
