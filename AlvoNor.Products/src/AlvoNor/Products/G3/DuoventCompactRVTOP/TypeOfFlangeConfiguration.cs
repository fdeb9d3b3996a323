namespace AlvoNor.Products.G3.DuoventCompactRVTOP;

/// <summary>
///     Provides an enum that holds information about compabible components d/o electrcal component for our product
/// </summary>
public enum TypeOfFlangeConfiguration
{
    /// <summary>
    ///     Flange A AZ350x500 (VCP) | Bypass(left) with AZ350x500(VCP)
    /// </summary>
    P,

    /// <summary>
    ///     Flange L Slimline postheater DESW-AZ1450 (VTP) | Bypass(left) with 240mm AMP 2 Damper
    /// </summary>
    L
}
