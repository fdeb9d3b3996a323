using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using AlvoNor.Core.Project.Wizards;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class NewComponentTests
    {
        [Fact]
        public void AddFlangeConnector_OffersTheCatalogueConnectorsThatFitThePortAndGivesACloneOfTheChosenOne()
        {
            var catalogue = Startup.Open();
            var damper = catalogue.Query<Product>().AsEnumerable().First(p => p.Specification is LorsaRa.Products.HVAC.Components.Damper.Specification && ProductContainerCondition.Instance.IsSatisfied(p));
            var port = damper.Ports().First(p => p.IsAirFlowPort());

            var dialog = new NewComponentViewModel("Add flange connector", Helper.CreateFlangeConenctorCondition(port, null), DataSource.Instance);
            Assert.True(SpinWait.SpinUntil(() => !dialog.DataSourceFilter.IsLoadingItems && dialog.Items != null, 30000));

            Assert.NotEmpty(dialog.Items);
            Assert.All(dialog.Items, p => Assert.IsAssignableFrom<LorsaRa.Products.HVAC.Components.FlangeConnector.Specification>(p.Specification));
            Assert.Same(dialog.Items.First(), dialog.SelectedProduct);
            var result = dialog.Result.Product;
            Assert.NotSame(dialog.SelectedProduct, result);
            Assert.Equal(dialog.SelectedProduct.Type.Current, result.Type.Current);
        }
    }
}
