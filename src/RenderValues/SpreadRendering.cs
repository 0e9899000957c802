using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.RenderValues
{
    /// <summary>
    /// How the two leaf faces of a spread are put side by side.
    /// </summary>
    public enum SpreadPositioning
    {
        LeftToLeft,
        RightToRight,
        RightToLeft,
        TopToTop,
        BottomToBottom
    }

    public class SpreadRendering
    {
        public SpreadPositioning Positioning { get; set; }
        public bool ShowSeparate { get; set; }
        public LeafFace First { get; set; }
        public LeafFace Second { get; set; }
    }

    public class LeafFace
    {
        public Transformation Transformation { get; set; }
        public string LeafShape { get; set; }
        public Size Size { get; set; }
        public SheetFace SheetFace { get; set; }
    }
}
