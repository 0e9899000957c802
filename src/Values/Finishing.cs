/*
 * Value types that describe a job's finishing options, together with the alignment, zoom and line
 * geometry used to place content and marks. Most types only hold their constructor values and
 * print them in ToString. The logic lies in Alignment.SwapOver, which mirrors an alignment across
 * an edge, and in FoldCatalog.ApplyTo, which derives a fold line from the size of a part.
 */
namespace Ixvera.Dorronex.Sheela.Lib.Values
{
    public struct Folding
    {
        /// <summary>
        /// FoldType declares only Book.
        /// </summary>
        public FoldType Type { get; }
        public FoldPrintSide FoldPrintSide { get; }

        public Folding(FoldType type, FoldPrintSide foldPrintSide)
        {
            Type = type;
            FoldPrintSide = foldPrintSide;
        }

        /// <summary>
        /// Only the fold type is printed; the print side is left out.
        /// </summary>
        public override string ToString() => $"Folding({Type})";
    }

    public struct Stapling
    {
        public FinishingPosition StaplePosition { get; }
        /// <summary>
        /// The number of staples at the position, such as 1 in the example job.
        /// </summary>
        public int StapleAmount { get; }

        public Stapling(FinishingPosition staplePosition, int stapleAmount)
        {
            StaplePosition = staplePosition;
            StapleAmount = stapleAmount;
        }

        public override string ToString() => $"Stapling({StaplePosition}, {StapleAmount})";
    }

    /// <summary>
    /// Trims to a target size, or by margins when TrimToTarget is false. A null height leaves the
    /// top and bottom untrimmed.
    /// </summary>
    public class TrimSize
    {
        public bool TrimToTarget { get; }
        /// <summary>
        /// Width and Height stay settable after construction, unlike TrimToTarget.
        /// </summary>
        public Length Width { get; set; }
        public Length Height { get; set; }

        public TrimSize(bool trimToTarget, Length width, Length height)
        {
            TrimToTarget = trimToTarget;
            Width = width;
            Height = height;
        }

        public override string ToString() => $"TrimSize({TrimToTarget}, {Width}, {Height})";
    }

    public struct Trimming
    {
        public bool Marks { get; }
        public TrimSize TrimSize { get; }

        public Trimming(bool marks, TrimSize trimSize)
        {
            Marks = marks;
            TrimSize = trimSize;
        }

        public override string ToString() => $"Trimming({Marks}, {TrimSize})";
    }

    public struct SameUp
    {
        public int NumberOfPages { get; }
        public Same2UpLayout Same2UpLayout { get; }

        /// <summary>
        /// Without a layout argument the copies use the single layout.
        /// </summary>
        public SameUp(int numberOfPages, Same2UpLayout same2UpLayout = Same2UpLayout.single)
        {
            NumberOfPages = numberOfPages;
            Same2UpLayout = same2UpLayout;
        }

        public override string ToString() => $"SameUp({NumberOfPages}, {Same2UpLayout})";
    }

    public struct MultipleUp
    {
        public int NumberOfPages { get; }
        public LayoutDirection LayoutDirection { get; }

        /// <summary>
        /// Without a direction the pages are laid out in XY order.
        /// </summary>
        public MultipleUp(int numberOfPages, LayoutDirection layoutDirection = LayoutDirection.XY)
        {
            NumberOfPages = numberOfPages;
            LayoutDirection = layoutDirection;
        }

        public override string ToString() => $"MultipleUp({NumberOfPages}, {LayoutDirection})";
    }

    public class Punching
    {
        public FinishingPosition PunchPosition { get; }
        /// <summary>
        /// PunchType.None and Fixed are one value, the pre-punched case.
        /// </summary>
        public PunchType PunchType { get; }

        public Punching(FinishingPosition punchPosition, PunchType punchType)
        {
            PunchPosition = punchPosition;
            PunchType = punchType;
        }

        public override string ToString() => $"Punching({PunchPosition}, {PunchType})";
    }

    public class Cover
    {
        /// <summary>
        /// AsPlexity maps OneSided, TwoSided and TwoSidedFaceDownInMedia to a plexity and leaf
        /// side, and throws InvalidOperationException for TwoSidedRepetition and Blank, so those
        /// two must be handled before it is called.
        /// </summary>
        public CoverPlexity CoverPlexity { get; }
        public MediaDescription CoverMedia { get; }

        public Cover(CoverPlexity coverPlexity, MediaDescription coverMedia)
        {
            CoverPlexity = coverPlexity;
            CoverMedia = coverMedia;
        }
    }

    /// <summary>
    /// A bar of the given size along one sheet edge, aligned along that edge.
    /// </summary>
    public struct BarParameters
    {
        public string Name { get; }
        public Size Size { get; }
        public SheetEdge Edge { get; }
        public HorizontalAlignment Alignment { get; }
        public BarType Type { get; }

        public BarParameters(string name, Size size, SheetEdge edge, HorizontalAlignment alignment, BarType type)
        {
            Name = name;
            Size = size;
            Edge = edge;
            Alignment = alignment;
            Type = type;
        }

        /// <summary>
        /// The size is not printed.
        /// </summary>
        public override string ToString() => $"{Type}({Name}, {Edge}, {Alignment})";
    }

    public struct BarSpec
    {
        public string Name { get; }
        public Size Size { get; }
        /// <summary>
        /// Unlike BarParameters, which give an edge and an alignment, this bar is placed by a
        /// transformation.
        /// </summary>
        public Transformation Transformation { get; }
        public BarType Type { get; }

        public BarSpec(string name, Size size, Transformation transformation, BarType type)
        {
            Name = name;
            Size = size;
            Transformation = transformation;
            Type = type;
        }
    }

    public struct PageNumberParameters
    {
        /// <summary>
        /// Null when no starting number is given.
        /// </summary>
        public int? StartingPageNumber { get; }
        public Alignment Alignment { get; }

        public PageNumberParameters(int? startingPageNumber, Alignment alignment)
        {
            StartingPageNumber = startingPageNumber;
            Alignment = alignment;
        }

        public override string ToString() => $"PageNumber({StartingPageNumber}, {Alignment})";
    }

    public struct PageNumberInstruction
    {
        public Alignment Alignment { get; set; }
        public int PageNumber { get; set; }
    }

    /// <summary>
    /// Where content sits on its canvas: factors from 0 (left, bottom) to 1 (right, top).
    /// </summary>
    public class Alignment
    {
        private readonly double _horizontal;
        private readonly double _vertical;

        public Alignment(double horizontal, double vertical)
        {
            _horizontal = horizontal;
            _vertical = vertical;
        }

        /// <summary>
        /// Horizontal factor first, then vertical.
        /// </summary>
        public double[] ToFactors() => new[] { _horizontal, _vertical };

        /// <summary>
        /// Mirrors the alignment across the binding edge, as a face seen turned over it.
        /// </summary>
        public Alignment SwapOver(BindingEdge bindingEdge) =>
            bindingEdge == BindingEdge.Left || bindingEdge == BindingEdge.Right ? SwapOver(LeafEdge.Left) : SwapOver(LeafEdge.Top);

        /// <summary>
        /// Left and right edges mirror the horizontal factor, top and bottom the vertical one:
        /// Alignment(0.2, 0.7) becomes (0.8, 0.7) over Left and (0.2, 0.3) over Top. The
        /// binding-edge overload maps Left and Right to Left, and TOP and BOTTOM to Top.
        /// </summary>
        public Alignment SwapOver(LeafEdge leafEdge) =>
            leafEdge == LeafEdge.Left || leafEdge == LeafEdge.Right
                ? new Alignment(1 - _horizontal, _vertical)
                : new Alignment(_horizontal, 1 - _vertical);

        public override string ToString() => $"Alignment({_horizontal}, {_vertical})";
    }

    /// <summary>
    /// A fixed zoom factor, or automatic zoom to fit the canvas.
    /// </summary>
    public class Zooming
    {
        /// <summary>
        /// Null when no fixed factor is set; the example job passes null with automatic zoom off.
        /// </summary>
        public double? ZoomFactor { get; }
        public bool AutomaticZoom { get; }

        public Zooming(double? zoomFactor, bool automaticZoom)
        {
            ZoomFactor = zoomFactor;
            AutomaticZoom = automaticZoom;
        }
    }

    /// <summary>
    /// A staple whose lower left corner lies at Point, turned by Angle degrees.
    /// </summary>
    public class StapleSpec
    {
        public Point Point { get; }
        public bool IsUpwards { get; }
        public Size Size { get; }
        public double Angle { get; }

        public StapleSpec(Point point, bool isUpwards, Size size, double angle)
        {
            Point = point;
            IsUpwards = isUpwards;
            Size = size;
            Angle = angle;
        }
    }

    internal class ParLine
    {
        public Point Point { get; }
        public Direction Direction { get; }

        public ParLine(Point point, Direction direction)
        {
            Point = point;
            Direction = direction;
        }

        public override string ToString() => $"ParLine({Point}, {Direction})";
    }

    internal class ParLineSegment
    {
        public ParLine Line { get; }
        public Length Length { get; }

        /// <summary>
        /// Private, so segments are made only through Create.
        /// </summary>
        private ParLineSegment(ParLine line, Length length)
        {
            Line = line;
            Length = length;
        }

        /// <summary>
        /// Pairs a line through the point (x, y) in the given direction with a length.
        /// </summary>
        public static ParLineSegment Create(Length x, Length y, Direction direction, Length length) =>
            new ParLineSegment(new ParLine(new Point(x, y), direction), length);
    }

    internal class FoldLine
    {
        public Point Point { get; }
        public Direction LineDirection { get; }

        public FoldLine(Point point, Direction lineDirection)
        {
            Point = point;
            LineDirection = lineDirection;
        }
    }

    internal static class FoldCatalog
    {
        /// <summary>
        /// FoldPrintSide declares no members, so default gives its zero value.
        /// </summary>
        public static Folding BookletFold => new Folding(FoldType.Book, default(FoldPrintSide));

        /// <summary>
        /// The fold line runs across the middle of the long side: a part wider than high is folded
        /// East at half its width, any other part South at half its height. Each line starts on an
        /// edge so that its mark spans the part.
        /// </summary>
        public static FoldLine[] ApplyTo(Folding folding, Size size, MediaFeedEdge feedEdge)
        {
            // The comparison uses Length's tolerance, so a square part, or one within 1e-4 pt of
            // square, is folded South. A landscape part of 420 x 297 mm gets an East line starting
            // at (210 mm, 0); A4 portrait, 210 x 297 mm, gets a South line starting on the right
            // edge at (210 mm, 148.5 mm).
            if (size.Height < size.Width)
            {
                return new[] { new FoldLine(new Point(size.Width / 2, Length.ZeroPT), Direction.East) };
            }
            return new[] { new FoldLine(new Point(size.Width, size.Height / 2), Direction.South) };
        }
    }
}
