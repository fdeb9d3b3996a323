/*
 * Checks that the welcome page's New and Open commands forward to the documents view model, that a
 * disabled page offers neither, and that the post-update page's Close command closes it.
 */
using LorsaRa.Common;
using LorsaRa.Common.Documents;
using AlvoNor.Core.PostUpdateViewModels;

namespace AlvoNor.Core.Tests
{
    public class WelcomePageTests
    {
        [Fact]
        public void NewAndOpen_ForwardToTheDocumentsViewModel()
        {
            var documents = new DocumentsViewModel();
            var calls = new List<string>();
            foreach (string name in new[] { "New", "Open" })
            {
                // Replaces the documents view model's own commands with recorders, so the page's
                // commands can be seen forwarding by name and in order.
                documents.Commands.Remove(name);
                documents.Commands.Add<object>(p => calls.Add(name), null, name, name);
            }
            var page = new WelcomePage(documents);

            page.Commands.FirstOrDefault("New").Execute(null);
            page.Commands.FirstOrDefault("Open").Execute(null);

            Assert.Equal(new[] { "New", "Open" }, calls);
        }

        [Fact]
        public void DisabledPage_OffersNeitherCommand()
        {
            var page = new WelcomePage(new DocumentsViewModel()) { IsEnabled = false };

            // With IsEnabled set to false, both commands refuse to run.
            Assert.False(page.Commands.FirstOrDefault("New").CanExecute(null));
            Assert.False(page.Commands.FirstOrDefault("Open").CanExecute(null));
        }

        [Fact]
        public void PostUpdatePage_CloseCommand_ClosesIt()
        {
            // The program selects the culture at start; the page's texts follow it.
            CultureSelector.InitialCultureName = "en";
            CultureSelector.Initialize();
            var page = new ViewModel2_3();
            Assert.NotNull(page.Header);
            bool? closed = null;
            // Close must raise NavigateBackRequested with true; a null value here would mean the
            // event never fired.
            page.NavigateBackRequested += (sender, e) => closed = e.Value;

            page.Commands.FirstOrDefault("Close").Execute(null);

            Assert.True(closed);
        }
    }
}
