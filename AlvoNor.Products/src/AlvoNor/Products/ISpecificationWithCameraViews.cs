/*
 * A specification that exposes four camera views, with dimension tag lists for three of them. The
 * manipulation space view has no tag list.
 */
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products
{
  public interface ISpecificationWithCameraViews : ISpecification
  {
    CameraView DelineationView { get; }

    CameraView ElevationView { get; }

    CameraView FloorPlanView { get; }

    CameraView ManipulationSpaceView { get; }

    string[] DelineationViewDimensionTags { get; }

    string[] ElevationViewDimensionTags { get; }

    string[] FloorPlanViewDimensionTags { get; }
  }
}
