namespace LorsaRa.Modelling.Materials
{
    /// <summary>
    /// Font weights, with the usual OpenType values.
    /// </summary>
    public enum FontWeights
    {
        Thin = 100,
        ExtraLight = 200,
        Light = 300,
        Normal = 400,
        Regular = 400,
        Medium = 500,
        SemiBold = 600,
        Bold = 700,
        ExtraBold = 800,
        Black = 900,
        ExtraBlack = 950,
    }

    /// <summary>
    /// Font styles.
    /// </summary>
    public enum FontStyles
    {
        Normal,
        Italic,
        Oblique,
    }

    /// <summary>
    /// Alignment of a text line along its direction.
    /// </summary>
    public enum Alignment
    {
        BEGIN,
        CENTER,
        END,
        Begin = BEGIN,
        Center = CENTER,
        End = END,
    }
}
