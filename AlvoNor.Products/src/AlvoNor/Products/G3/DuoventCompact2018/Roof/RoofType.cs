namespace AlvoNor.Products.G3.DuoventCompact2018.Roof;

/// <summary>
///     Provides type options
/// </summary>
public enum RoofType : byte
{
    /// <summary>
    /// Backed by byte; A is 0, so default(RoofType) and an unset field read as A.
    /// </summary>
    A,

    B
}
