using System.ComponentModel;
using LorsaRa.Common.Factories;
using LorsaRa.Products;
using AlvoNor.Core.Notifications;
using AlvoNor.Core.Project;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class UnitPropertiesTests
    {
        static UnitPropertiesTests()
        {
            // The notifications the ensures post start timers on the registered synchronizer
            // (the program registers the WPF dispatcher, LorsaRa.UI.WPF DispatcherSynchronizer).
            FactoryProvider.Instance.Register(typeof(ISynchronizeInvoke), new DelegateFactory<ISynchronizeInvoke>("None", () => null));
        }

        [Fact]
        public void ClosingUnitProperties_RemovesACondensationUnitTheUnitHasNoDirectEvaporatorFor()
        {
            var project = Project.Project.CreateInitialized();
            var unit = RmeUnit.AddTo(project);
            RmeUnit.WaitForFlow(unit);
            // opened as AlvoNor.Core.WPF's OnUnitProperties does: regeneration after flow distribution is held
            unit.SuppressRegenerationAfterFlowIsDistributed = true;
            var dialog = new UnitPropertiesViewModel { Model = unit };
            var condensationUnit = Startup.Catalogue.Query<Product>().AsEnumerable().First(p => p.Specification is AlvoNor.Products.UU.Specification).Clone();
            // an edit in the dialog leaves a condensation unit in, with no regeneration after it
            Helper.InsertComponent(unit.Specification, null, condensationUnit, false);
            Assert.Contains(condensationUnit, unit.Accessories);

            // the view host clears the view model when the dialog closes
            dialog.Clear();
            RmeUnit.WaitForFlow(unit);

            Assert.Null(dialog.Model);
            Assert.DoesNotContain(unit.Accessories, a => a.Specification is AlvoNor.Products.UU.Specification);
            Assert.Contains(unit.NotificationsManager.Notifications, n => (n as Notification)?.Text == Properties.Resources.CondensationUnitsWereRemoved);
        }
    }

    public class ProjectPropertiesTests
    {
        [Fact]
        public void ProjectProperties_EditTheProjectItselfAndSaveClosesTheDialogAsAccepted()
        {
            var project = Project.Project.CreateInitialized();
            var dialog = new ProjectPropertiesViewModel { Model = project };
            Assert.Contains(Project.Project.LocationProperty, dialog.Model.AvailableProperties);
            bool? closed = null;
            dialog.NavigateBackRequested += (sender, e) => closed = e.Value;

            var save = Assert.Single(dialog.Commands);
            Assert.Equal("CloseAndSave", save.Name);
            save.Execute(null);

            Assert.True(closed);
        }
    }
}
