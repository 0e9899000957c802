/*
 * Plain data a renderer consumes: a sheet's two faces, each with the impositions that place pages
 * and marks, and the leaves found on the sheet. The only logic is joining two faces, where each
 * pair of impositions is merged by Imposition.Concat.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvera.Dorronex.Sheela.Lib.Extractor;
using Ixvera.Dorronex.Sheela.Lib.Values;
using ValueType = Ixvera.Dorronex.Sheela.Lib.Extractor.ValueType;

namespace Ixvera.Dorronex.Sheela.RenderValues
{
    /// <summary>
    /// What a renderer needs for one sheet: both faces and the leaves found on it.
    /// </summary>
    public class SheetRendering
    {
        public SheetFace Front { get; set; }
        public SheetFace Back { get; set; }
        public List<LeafInfo> LeafList { get; set; }
    }

    public class SheetFace
    {
        public Size Size { get; set; }
        public string Color { get; set; }
        public Imposition Imposition { get; set; }
        public Imposition SheetMarks { get; set; }
        public string SheetShape { get; set; }

        /// <summary>
        /// Joins the instructions of both faces, this face's first; the other values are taken from
        /// this face where it has them.
        /// </summary>
        public SheetFace Concat(SheetFace other) => new SheetFace
        {
            Size = Size ?? other.Size,
            Color = Color ?? other.Color,
            SheetShape = SheetShape ?? other.SheetShape,
            Imposition = Imposition.Concat(Imposition, other.Imposition),
            SheetMarks = Imposition.Concat(SheetMarks, other.SheetMarks)
        };
    }

    public class Imposition
    {
        /// <summary>
        /// May be null; Concat treats null as an empty sequence.
        /// </summary>
        public IEnumerable<RenderInstruction> RenderInstructions { get; set; }
        public Transformation CtmToSheet { get; set; }
        public Rectangle ClipPath { get; set; }
        public bool HasPdlContent { get; set; }

        /// <summary>
        /// If either side is null the other instance is returned as it is, or null when both are.
        /// Otherwise a new imposition lists a's instructions before b's, copied into a list, keeps
        /// a's CtmToSheet even when it is null, takes b's clip path only when a has none, and has
        /// PDL content when either side does.
        /// </summary>
        internal static Imposition Concat(Imposition a, Imposition b)
        {
            if (a == null || b == null)
            {
                return a ?? b;
            }
            return new Imposition
            {
                RenderInstructions = (a.RenderInstructions ?? Enumerable.Empty<RenderInstruction>())
                    .Concat(b.RenderInstructions ?? Enumerable.Empty<RenderInstruction>()).ToList(),
                CtmToSheet = a.CtmToSheet,
                ClipPath = a.ClipPath ?? b.ClipPath,
                HasPdlContent = a.HasPdlContent || b.HasPdlContent
            };
        }
    }

    public class RenderInstruction
    {
        public Transformation Transformation { get; set; }
        public List<System.Tuple<string, Transformation>> TransformationInSteps { get; set; }
        public Rectangle ClipPath { get; set; }
        /// <summary>
        /// Content and Validity are the same value, so either name marks page content.
        /// </summary>
        public ValueType Type { get; set; }
        /// <summary>
        /// A size measured in mlk is not valid, which is how an instruction without page content
        /// shows.
        /// </summary>
        public Size Size { get; set; }
        public int PdlPageId { get; set; }
        public string ColorBarName { get; set; }
        public string InfoBarName { get; set; }
        public string Comment { get; set; }
        public MarkType? MarkType { get; set; }
        public PageNumberInstruction? PageNumber { get; set; }
    }

    public class LeafInfo
    {
        public int Id { get; set; }
        public LeafEdge LeafEdge { get; set; }
        public BindingEdge BindingEdge { get; set; }
        public Transformation Transformation { get; set; }
        public Size Size { get; set; }
        public bool ShowSeparate { get; set; }
    }
}
