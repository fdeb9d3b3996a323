namespace AlvoNor.Products.G3.DuoventCompactRV2018;

/// <summary>
///     Provides an enum that holds information about compatible components d/o electrical component for our product
/// </summary>
public enum TypeOfFlangeConfiguration
{
    /// <summary>
    ///     Flange A AZ350x500 (VCP) | Bypass(left) with AZ350x500 (VCP) | DNS160 with AZ350x500 (VCP)
    /// </summary>
    AV,

    /// <summary>
    ///     Flange A AZ350x500 (VCP | Bypass (left) with AZ350x500 (VCP) | Post-heater 2xDNS160 with 2xFix-It
    /// </summary>
    AV2
}
