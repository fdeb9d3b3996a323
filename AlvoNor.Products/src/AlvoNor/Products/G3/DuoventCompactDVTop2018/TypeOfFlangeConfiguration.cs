namespace AlvoNor.Products.G3.DuoventCompactDVTop2018;

/// <summary>
///     Provides an enum that holds information about compatible components d/o electrical component for our product
/// </summary>
public enum TypeOfFlangeConfiguration
{
    /// <summary>
    ///     Flange: AZ350x500 (VCP)
    /// </summary>
    P,

    /// <summary>
    ///     Flange: AZ350x500 (VCP), Bypass with AZ350x500(VCP)
    /// </summary>
    PB,

    /// <summary>
    ///     Flange: AZ350x500 (VCP), Bypass with AZ350x500(VCP), Post-heating DNS160 with AZ350x500(VCP)
    /// </summary>
    PBP,

    /// <summary>
    ///     Flange: AZ350x500 (VCP), Bypass with AZ350x500 (VCP), Humidifier with receiving tray AZ350x500 (VCP) top + bottom
    /// </summary>
    PBO,

    /// <summary>
    ///     Flange: Slimline post-heater DESW-AZ1450 (VTP)
    /// </summary>
    L,


    /// <summary>
    ///     Flange: Slimline post-heater DESW-AZ1450 (VTP), Bypass with 240mm AMP2 damper
    /// </summary>
    LB,

    /// <summary>
    ///     Flange: Slimline post-heater DESW-AZ1450 (VTP), Bypass with 240mm AMP2 damper, Post-heating DNS160 with
    ///     AZ350x500(VCP)
    /// </summary>
    LBP,

    /// <summary>
    ///     Flange: Slimline post-heater DESW-AZ1450 (VTP), Bypass with 240mm AMP2 damper, Humidifier with regular
    ///     humidification tray white
    /// </summary>
    LBO
}
