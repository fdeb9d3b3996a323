namespace LorsaRa.Common.Reports
{
    // The values equal those of the print system's enums of the same names, so the view casts
    // between them.

    public enum PageOrientation
    {
        Unknown = 0,
        Landscape = 1,
        Portrait = 2,
        ReverseLandscape = 3,
        ReversePortrait = 4
    }

    public enum OutputColor
    {
        Unknown = 0,
        Color = 1,
        Grayscale = 2,
        Monochrome = 3
    }

    public enum Duplexing
    {
        Unknown = 0,
        OneSided = 1,
        TwoSidedShortEdge = 2,
        TwoSidedLongEdge = 3
    }

    public enum Stapling
    {
        Unknown = 0,
        SaddleStitch = 1,
        StapleBottomLeft = 2,
        StapleBottomRight = 3,
        StapleDualLeft = 4,
        StapleDualRight = 5,
        StapleDualTop = 6,
        StapleDualBottom = 7,
        StapleTopLeft = 8,
        StapleTopRight = 9,
        None = 10
    }

    /// <summary>
    /// Named paper sizes.
    /// </summary>
    public enum PageMediaSizeName
    {
        ISOA3,
        ISOA4,
        ISOA5,
        NorthAmericaLetter,
        NorthAmericaLegal
    }
}
