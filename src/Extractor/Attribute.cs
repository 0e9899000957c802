/*
 * Holds plain settable data about a geometric object (Attribute) and about a content page
 * (Content); apart from two defaults on Attribute, no member has any logic.
 */
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Extractor
{
    /// <summary>
    /// This class contains attributes of a particule geometric objects.
    /// </summary>
    public class Attribute
    {
        public Size Size { get; set; }
        public ValueType Type { get; set; }
        public int PdlPageId { get; set; }
        public string ColorBarName { get; set; }
        public string InfoBarName { get; set; }
        public MarkType? MarkType { get; set; }
        public int LeafId { get; set; }
        public LeafEdge LeafEdge { get; set; }
        public BindingEdge BindingEdge { get; set; }
        public PageNumberInstruction? PageNumber { get; set; }
        /// <summary>
        /// The default delegate ignores its argument and returns Face.Undefined, so an attribute
        /// whose face was never set still yields a callable delegate instead of null.
        /// </summary>
        public FaceFromObjectHistory Face { get; set; } = _ => Values.Face.Undefined;
        /// <summary>
        /// Defaults to Identity, so an attribute with no transformation set can be applied without
        /// a null check.
        /// </summary>
        public Transformation Transformation { get; set; } = Transformation.Identity;
    }

    public class Content
    {
        public int PdlPageId { get; set; }
        public Size Size { get; set; }
    }
}
