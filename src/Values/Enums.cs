using System;

namespace Ixvera.Dorronex.Sheela.Lib.Values
{
    /// <summary>
    /// Recto is the front and Verso the back. Undefined, the face of an attribute that names none,
    /// shows on both faces; Unknown and None mean no face.
    /// </summary>
    [Flags]
    public enum Face
    {
        None = 0,
        Unknown = None,
        Front = 1,
        Recto = Front,
        Back = 2,
        Verso = Back,
        Both = Front | Back,
        RectoVerso = Both,
        Undefined = Both
    }

    internal static class FaceFunctions
    {
        public static Face Other(Face face) => face == Face.Front ? Face.Back : face == Face.Back ? Face.Front : face;
    }

    public enum ContentOrientation
    {
        Portrait,
        PORTRAIT = Portrait,
        ShortEdge = Portrait,
        Landscape,
        LANDSCAPE = Landscape,
        LongEdge = Landscape
    }

    /// <summary>
    /// The edge of the media that enters the printer first.
    /// </summary>
    public enum MediaFeedEdge
    {
        ShortEdgeFed,
        ShortSide = ShortEdgeFed,
        SEF = ShortEdgeFed,
        SheetWidth = ShortEdgeFed,
        LongEdgeFed,
        LongEdge = LongEdgeFed,
        LongSide = LongEdgeFed,
        LEF = LongEdgeFed
    }

    public enum BindingEdge
    {
        Left,
        LEFT = Left,
        Right,
        RIGHT = Right,
        TOP,
        BOTTOM
    }

    public enum LeafEdge
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public enum FinishingPosition
    {
        TopLeftCorner,
        TopLeft = TopLeftCorner,
        TopRightCorner,
        TopRight = TopRightCorner,
        BottomLeftCorner,
        BottomLeft = BottomLeftCorner,
        BottomRightCorner,
        BottomRight = BottomRightCorner,
        MiddleLeft,
        LeftTwo = MiddleLeft,
        Parallel = MiddleLeft,
        MiddleRight,
        RightTwo = MiddleRight,
        MiddleTop,
        TopTwo = MiddleTop,
        MiddleBottom,
        BottomTwo = MiddleBottom,
        Middle,
        MiddleTwo = Middle
    }

    /// <summary>
    /// Directions of lines on a sheet part: a fold East divides the width and a fold South the
    /// height; a clockwise cut divides the width and one turned by 180 the height.
    /// </summary>
    internal enum Direction
    {
        Left,
        Right,
        East = Right,
        ClockWise = Right,
        HORIZONTAL = Right,
        Up,
        Top = Up,
        VERTICAL = Up,
        Down,
        Bottom = Down,
        South = Down,
        ClockWiseCompared180 = Down
    }

    /// <summary>
    /// None is the type of pre-punched media, whose holes are fixed in the paper.
    /// </summary>
    public enum PunchType
    {
        Fixed,
        None = Fixed,
        Two,
        Three,
        Four
    }

    public enum CoverPlexity
    {
        OneSided,
        TwoSided,
        Double = TwoSided,
        TwoSidedFaceDownInMedia,
        TwoSidedRepetition,
        Blank
    }

    public enum Plexity
    {
        SingleSided,
        OneSided = SingleSided,
        DoubleSided
    }

    public enum RequiredLeafSide
    {
        NoSpecificLeafSide,
        Unknown = NoSpecificLeafSide,
        Front,
        Back
    }

    public enum MediaOrigin
    {
        PdlPage,
        Front,
        Back
    }

    public enum MediaTab
    {
        None,
        Tab
    }

    public enum FoldType
    {
        Book
    }

    public enum FoldPrintSide
    {
    }

    public enum BarType
    {
        ColorBar,
        InfoBar
    }

    public enum SheetEdge
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum Same2UpLayout
    {
        single,
        left_slash_right,
        right_slash_left
    }

    public enum LayoutDirection
    {
        XY,
        YX
    }

    public enum BookletLayout
    {
    }
}
