using System;

namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    /// <summary>
    /// Which parts of a closed geometry are drawn or count as its region: the interior (fill),
    /// the border, both or neither. The code names the same four choices in several ways; each
    /// name below is one of them.
    /// </summary>
    [Flags]
    public enum GeometryWithBorderModes
    {
        /// <summary>Neither interior nor border.</summary>
        None = 0,
        /// <summary>The interior only.</summary>
        Fill = 1,
        /// <summary>The border only.</summary>
        Border = 2,
        /// <summary>Interior and border.</summary>
        FillAndBorder = Fill | Border,

        NoneNone = None,
        Void = None,
        FilledNone = Fill,
        Filled = Fill,
        Filling = Fill,
        ForcedFill = Fill,
        Interior = Fill,
        FullInterior = Fill,
        ClosedRegion = Fill,
        NoBorder = Fill,
        ExcludeBounds = Fill,
        Contour = Border,
        Stroke = Border,
        BorderOnly = Border,
        LineOnly = Border,
        Hollow = Border,
        Net = Border,
        OutlyingBorder = Border,
        BorderInside = Border,
        FilledWithBorder = FillAndBorder,
        FilledAndBordered = FillAndBorder,
        FillBorderValue = FillAndBorder,
        BorderAndFace = FillAndBorder,
        BorderAndFill = FillAndBorder,
        StrokeAndFill = FillAndBorder,
        WithBorder = FillAndBorder,
        FullBorder = FillAndBorder,
        IncludeBounds = FillAndBorder,
        IncludeBorders = FillAndBorder,
        HasContentWithBorder = FillAndBorder,
        Both = FillAndBorder,
        Normal = FillAndBorder,
        Visible = FillAndBorder,
        CenterDiameters = FillAndBorder,
        Radius = FillAndBorder,
        D_X = FillAndBorder,
        LeftTopCorner = FillAndBorder,
    }

    /// <summary>
    /// Where the origin of a rectangle-like geometry lies: at its centre, or at its lower-left
    /// corner (the geometry then spans 0..width, 0..height).
    /// </summary>
    public enum OriginLocation
    {
        Center = 0,
        AlignCenter = Center,
        CenterCenter = Center,
        Middle = Center,
        Corner = 1,
        LeftLowerCorner = Corner,
    }
}

namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    /// <summary>
    /// The kinds of points of a geometry a cursor snaps to.
    /// </summary>
    [Flags]
    public enum SnapPointType
    {
        None = 0,
        /// <summary>Corners and end points.</summary>
        Vertex = 1,
        /// <summary>Middles of edges.</summary>
        Middle = 2,
        /// <summary>Centres of shapes.</summary>
        Center = 4,
        All = Vertex | Middle | Center,
    }
}
