/*
 * Gathers refrigerant identifiers as string constants, each value being the designation that
 * follows the underscore in the member name, so callers pass and compare plain strings rather than
 * enum values.
 */
namespace AlvoNor.Service.Common;

/// <summary>
/// Values are const, so the compiler copies them into each calling assembly, and changing one
/// requires rebuilding those callers.
/// </summary>
public static class LeelcoilRefrigerantTypes
{
    public const string Refrigerant_22 = "22";
    public const string Refrigerant_290 = "290";
    public const string Refrigerant_717 = "717";
    public const string Refrigerant_744 = "744";
    public const string Refrigerant_134A = "134A";
    public const string Refrigerant_404A = "404A";
    public const string Refrigerant_407C = "407C";
    public const string Refrigerant_410A = "410A";
    public const string Refrigerant_507A = "507A";
    public const string Refrigerant_600A = "600A";
    public const string Refrigerant_32 = "32";
    public const string Refrigerant_407A = "407A";
    public const string Refrigerant_407F = "407F";
    public const string Refrigerant_417A = "417A";
    public const string Refrigerant_424A = "424A";
    public const string Refrigerant_434A = "434A";
    public const string Refrigerant_448A = "448A";
    public const string Refrigerant_449A = "449A";
    public const string Refrigerant_450A = "450A";
    public const string Refrigerant_502 = "502";
    /// <summary>
    /// Letter suffixes keep their case: these two are lowercase and the rest are uppercase, so
    /// case-sensitive comparisons must match exactly.
    /// </summary>
    public const string Refrigerant_1234yf = "1234yf";
    public const string Refrigerant_1234ze = "1234ze";
    public const string Refrigerant_718 = "718";
    public const string Refrigerant_452A = "452A";
    public const string Refrigerant_513A = "513A";
    public const string Refrigerant_1270 = "1270";
}
