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
    PerspectiveView
  }
}
