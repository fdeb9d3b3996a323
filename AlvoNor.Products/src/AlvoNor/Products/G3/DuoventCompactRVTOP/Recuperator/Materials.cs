using AlvoNor.Products.RV;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator;

/// <summary>
///     Wheel matrix materials of this range, as the byte <see cref="RecuperationCharacteristic.Material"/> holds them.
/// </summary>
public static class RecuperationMaterial
{
    public const byte Metal = 0;
    public const byte Ceramic = 1;
    public const byte Polymer = 2;
}

/// <summary>
///     Moisture transfer of the wheel, as the byte <see cref="RecuperationCharacteristic.Enthalpic"/> holds it
///     (the <see cref="BaseMaterial"/> values).
/// </summary>
public static class EnthalpicType
{
    public const byte NonEnthalpic = BaseMaterial.None;
    public const byte Ceolite = BaseMaterial.Enthalpic;
    public const byte Zeolite = BaseMaterial.Sorption;
}
