/*
 * Lists seven view directions, numbered 0 to 6, then alias names that reuse those values.
 */
namespace AlvoNor.Products
{
  /// <summary>
  /// View directions used by camera-view specifications.
  /// </summary>
  public enum CameraView
  {
    TopView,
    BottomView,
    LeftView,
    RightView,
    FrontView,
    RearView,
    PerspectiveView,
    /// <summary>
    /// Aliases add no values, so comparisons treat Top and TopView alike, and Back, Side and
    /// Isometric likewise.
    /// </summary>
    Top = TopView,
    Bottom = BottomView,
    Left = LeftView,
    Right = RightView,
    Front = FrontView,
    Rear = RearView,
    Back = RearView,
    Nominal = FrontView,
    Side = RightView,
    Perspective = PerspectiveView,
    IsometricView = PerspectiveView,
    Isometric = PerspectiveView,
    Axonometric = PerspectiveView
  }
}
