/*
 * Adds one catalogue unit to a fresh project, rebuilds the report content, and checks the order of
 * its pages and which unit they belong to.
 */
namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class ReportContentTests
    {
        [Fact]
        public void ProjectWithAUnit_ReportsTitleAndContentsOnceThenTheUnitPagesAndTheirTableOfContents()
        {
            var project = Project.Project.CreateInitialized();
            var unit = RmeUnit.AddTo(project);

            project.UpdateReportContent();

            var content = project.ReportContent;
            Assert.Equal(new[] { "TitlePage", "TableOfContent" }, content.Take(2).Select(i => i.DataTemplateId));
            Assert.Contains(content, i => i.DataTemplateId == "UnitTechnicalData" && i.UnitData == unit);
            // After the title page and the table of contents, every item except the whole-project
            // summary must belong to the single unit.
            Assert.All(content.Skip(2).Where(i => i.DataTemplateId != "SummaryInformationOfWholeProject"), i => Assert.Same(unit, i.UnitData));
            Assert.Equal(new[] { "TitlePage", "TableOfContentAtTheEndId" }, project.TableOfContentItems.Select(i => i.DataTemplateId));
            // With one unit there must be exactly one unit entry in the settings, and it must be
            // enabled.
            Assert.Equal(new[] { true }, project.ReportSettings.UnitItems.Select(i => i.IsEnabled));
        }
    }
}
