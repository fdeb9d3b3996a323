using System.Xml.Linq;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class ReportTemplateTests
    {
        /// <summary>
        /// What AlvoNor.Core.WPF's Report/ProjectTemplate.xaml lays out (Data.ReportContent, one page template per
        /// DataTemplateId): for two units 29 pages; with the second unit turned off and the acoustic
        /// page moved up, the first unit's enabled pages in the settings' order between the project's
        /// title page and contents and its summary; and the template has a page for every item id.
        /// </summary>
        [Fact]
        public void TwoUnitsOneTurnedOff_TheTemplateGetsTheOtherUnitsPagesInTheSettingsOrder_EachWithAPageTemplate()
        {
            var project = Project.Project.CreateInitialized();
            var first = RmeUnit.AddTo(project);
            var second = RmeUnit.AddTo(project);
            project.UpdateReportContent();
            Assert.Equal(29, project.ReportContent.Length);

            var items = project.ReportSettings.Items;
            items.Move(items.IndexOf(items.Single(i => i.Id == "AcousticData")), 2);
            project.ReportSettings.UnitItems.Single(i => i.Unit == second).IsEnabled = false;
            project.UpdateReportContent();

            var content = project.ReportContent;
            var expected = items.Where(i => i.IsEnabled && i.Id != "SummaryInformationOfWholeProject").Select(i => i.Id)
                .Append("SummaryInformationOfWholeProject");
            Assert.Equal(expected, content.Select(i => i.DataTemplateId));
            Assert.Equal("AcousticData", content[2].DataTemplateId);
            Assert.All(content.Skip(2).SkipLast(1), i => Assert.Same(first, i.UnitData));

            var directory = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(directory.FullName, "AlvoNor.sln")))
                directory = directory.Parent;
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var keys = XDocument.Load(Path.Combine(directory.FullName, "AlvoNor.Core.WPF", "src", "Report", "ProjectTemplate.xaml"))
                .Descendants().Select(e => (string)e.Attribute(x + "Key")).ToHashSet();
            Assert.All(items.Select(i => i.Id).Append("CompactUnitTemplate"), id => Assert.Contains(id, keys));
        }
    }
}
