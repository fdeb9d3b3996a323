/*
 * Adds an RME unit through the running service and opens ProductDetailViewModel for its fan. The
 * context is set after the model, as the project page sets them. The detail must show a noise
 * characteristic whose state equals the fan's turned-down speed over its nominal speed.
 */
using LorsaRa.Products;
using AlvoNor.Service.Tests;
using NoiseCharacteristic = LorsaRa.Physics.Noises.Characteristics.ICharacteristic;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class ProductDetailContextTests : IClassFixture<ServiceProcess>
    {
        public ProductDetailContextTests(ServiceProcess service)
        {
            // The static connector is shared by the whole collection, so every test in it reaches
            // the same service.
            AlvoNor.Service.Common.Helper.Connector = service.Connector;
        }

        [Fact]
        public void ProductDetailOfAUnitsFan_GivenTheContextAfterTheProductAsTheProjectPageDoes_ShowsItsTurnedDownNoiseState()
        {
            var project = Project.Project.CreateInitialized();
            // The fan specification's Owner is the fan product the detail is opened for.
            var fan = Assert.Single(RmeUnit.AddTo(project).Branches).FanSpecification.Owner;
            string context = project.Contexts.Current.Id;

            // as AlvoNor.Core.WPF ProjectViewModel.OnComponentProperties sets it up
            var detail = new ProductDetailViewModel { Model = fan, ContextId = context };

            // the fan's in-duct noise at its speed (FANselect's, through the service) over its nominal one
            double state = fan.ImmediateRevolutions(context) / fan.Revolutions();
            // A state well below 1 tells a turned-down noise apart from the nominal one.
            Assert.InRange(state, 0.1, 0.5);
            // The state must match the speed ratio to within 1e-9.
            Assert.Contains(detail.Characteristics.OfType<CharacteristicStateData<NoiseCharacteristic>>(), n => Math.Abs(n.State - state) < 1e-9);
        }
    }
}
