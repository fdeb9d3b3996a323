/*
 * Builds catalogue recuperator units in a fresh project and checks their winter temperatures and
 * recuperation effectivity, with the characteristic computed through the running service. The
 * fixture's constructor points the shared static connector at the service process, so every test
 * in this class talks to that process.
 */
using LorsaRa.Common;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using AlvoNor.Service.Tests;
using Product = LorsaRa.Products.Product;
using Recuperator = LorsaRa.Products.HVAC.Components.Recuperator.Specification;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// Catalogue units with a recuperator whose characteristic sits on its inlet side only.
    /// </summary>
    [Collection(StartupCollection.Name)]
    public class RecuperationUnitTests : IClassFixture<ServiceProcess>
    {
        public RecuperationUnitTests(ServiceProcess service)
        {
            AlvoNor.Service.Common.Helper.Connector = service.Connector;
        }

        [Theory]
        [InlineData("Duovent-DI 80 1H", 2500)] // Heatex plates, computed by the service
        [InlineData("EHR 480 Ekonovent H", 250)] // ERI counterflow
        public void CatalogueRecuperatorUnit_WarmsItsSupplyAndCoolsItsExhaustInWinter(string type, double flow)
        {
            var unit = RmeUnit.AddTo(Project.Project.CreateInitialized(), type, flow);

            string winter = Contexts.WinterContextId;
            // Takes the first recuperator specification among the owners of the inlet branch's
            // connections; First throws if the unit has none.
            var recuperator = unit.AirInletBranch.Connections.Select(c => c.Owner).OfType<Recuperator>().First();
            var ports = recuperator.Ports;
            // -12 °C outside, 22 °C extract
            Assert.InRange(ports[1].GetTemperature(winter), ports[0].GetTemperature(winter) + 15, ports[2].GetTemperature(winter));
            Assert.InRange(ports[3].GetTemperature(winter), ports[0].GetTemperature(winter), ports[2].GetTemperature(winter) - 10);
            Assert.InRange(recuperator.Owner.Value<double>(AlvoNor.Products.Helper.ImmediateRecuperationEffectivityProperty.ForContext(winter)), 50, 100);
        }
    }
}
