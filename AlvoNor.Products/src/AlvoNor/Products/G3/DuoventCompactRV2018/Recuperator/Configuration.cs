/*
 * Lists the recuperator configurations: thermal, enthalpic, sorption, or an unknown one.
 */
namespace AlvoNor.Products.G3.DuoventCompactRV2018.Recuperator;

public enum Configuration
{
    Thermal,

    Enthalpic,

    Sorption,

    Unknown,
}
