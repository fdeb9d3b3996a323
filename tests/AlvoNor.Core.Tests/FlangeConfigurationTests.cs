/*
 * Checks that FlangeConfigurationSelector for an EHR 280 offers one clone per flange configuration
 * (D and H) and preselects the clone matching the unit's H. OK must write the chosen D back to the
 * unit and raise NavigateBackRequested with true.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using AlvoNor.Products;
using AlvoNor.Products.G3.EHR280;

namespace AlvoNor.Core.Tests
{
    public class FlangeConfigurationTests
    {
        [Fact]
        public void FlangeConfigurationSelector_OffersOneCloneForEachConfigurationAndOKCopiesTheChosenOneBack()
        {
            var unit = new Product { Type = "EHR 280".Invariant(), Specification = new Specification { FlangeConfiguration = TypeOfFlangeConfiguration.H } };
            var selector = new FlangeConfigurationSelector { Model = unit };
            bool? closed = null;
            selector.NavigateBackRequested += (s, e) => closed = e.Value;

            Assert.Equal(CameraView.Top, selector.SceneView);
            var offered = selector.AvailableConfigurations.Cast<Product>().ToArray();
            Assert.Equal(new[] { TypeOfFlangeConfiguration.D, TypeOfFlangeConfiguration.H }, offered.Select(p => ((Specification)p.Specification).FlangeConfiguration));
            // The offered items are copies; the unit itself is only changed on OK.
            Assert.DoesNotContain(unit, offered);
            Assert.Same(offered[1], selector.SelectedConfiguration);

            selector.SelectedConfiguration = offered[0];
            // The OK command is looked up by its name among the selector's commands.
            selector.Commands.FirstOrDefault("OK").Execute(null);

            Assert.Equal(TypeOfFlangeConfiguration.D, ((Specification)unit.Specification).FlangeConfiguration);
            Assert.True(closed);
        }
    }
}
