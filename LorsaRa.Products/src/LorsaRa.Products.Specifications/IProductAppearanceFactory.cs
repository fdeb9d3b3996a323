using LorsaRa.Data;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// Makes one appearance (3D model, schema symbol ...) of the owner of a specification; a
    /// specification lists its factories and sets what they make on its owner.
    /// </summary>
    public interface IProductAppearanceFactory
    {
        /// <summary>The tag of the appearances made, e.g. <see cref="LorsaRa.Products.Helper.AppearanceTag3DModel"/>.</summary>
        object Tag { get; }

        /// <summary>The appearance of the specification's owner as it is now; null when none can be made.</summary>
        IAppearance CreateAppearance();
    }
}
