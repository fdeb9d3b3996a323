namespace AlvoNor.Products.RV
{
  /// <summary>
  /// Matrix materials of a rotary wheel, as the byte <see cref="RecuperationCharacteristic.Material"/>
  /// holds them and the calculation service reads them.
  /// </summary>
  public static class BasicMaterial
  {
    public const byte Plastic = 0;
    public const byte Xcel = 1;
  }

  /// <summary>
  /// Moisture transfer of a rotary wheel, as the byte <see cref="RecuperationCharacteristic.Enthalpic"/>
  /// holds it: 0 transfers no moisture, any other value makes the wheel hygroscopic.
  /// </summary>
  public static class BaseMaterial
  {
    public const byte None = 0;
    public const byte Enthalpic = 1;
    public const byte Sorption = 2;
  }

  /// <summary>
  /// Sealings of a rotary wheel, as the byte <see cref="RecuperationCharacteristic.Sealing"/> holds
  /// them (1 is the labyrinth sealing, as the unit descriptions read it).
  /// </summary>
  public static class SealingTypes
  {
    public const byte Contact = 0;
    public const byte Labyrinth = 1;
  }
}
