/*
 * Size, Point and Rectangle are immutable geometry built on Length, so they inherit its point
 * storage and its 1e-4 pt tolerance in every comparison and equality. Sizes give the feed edge and
 * orientation of media, points add and subtract per axis, and rectangles are held by their lower
 * left and upper right corners, with intersection for clipping.
 */
namespace Ixvera.Dorronex.Sheela.Lib.Values
{
    public class Size
    {
        public Length Width { get; }
        public Length Height { get; }

        public Size(Length width, Length height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// False for the size of missing content, which is measured in mlk.
        /// </summary>
        public bool IsValid => Width.Unit != LengthUnit.mlk && Height.Unit != LengthUnit.mlk;

        /// <summary>
        /// Swaps width and height, as a portrait size turned to landscape.
        /// </summary>
        public Size Swapped() => new Size(Height, Width);

        /// <summary>
        /// The lower left corner is the origin, in points, and the upper right corner is the size
        /// itself.
        /// </summary>
        public Rectangle AsRectangle() => new Rectangle(Point.Origin(), AsPoint());

        public Point AsPoint() => new Point(Width, Height);

        /// <summary>
        /// The feed edge is the width: a size wider than high is fed on its long edge.
        /// </summary>
        public MediaFeedEdge AsFeedEdge() => Height < Width ? MediaFeedEdge.LongEdgeFed : MediaFeedEdge.ShortEdgeFed;

        /// <summary>
        /// Like AsFeedEdge: 210 x 297 mm gives Portrait, 297 x 210 mm gives Landscape, and a
        /// square, not being strictly wider, gives Portrait.
        /// </summary>
        public ContentOrientation AsContentOrientation() => Height < Width ? ContentOrientation.Landscape : ContentOrientation.Portrait;

        /// <summary>
        /// Scales both sides, each keeping its unit.
        /// </summary>
        public static Size operator *(Size s, double factor) => new Size(s.Width * factor, s.Height * factor);
        public static bool operator ==(Size a, Size b) => Equals(a, b);
        public static bool operator !=(Size a, Size b) => !Equals(a, b);

        /// <summary>
        /// Equal when both sides match within Length's tolerance, whatever their units.
        /// </summary>
        public override bool Equals(object obj) => obj is Size other && Width == other.Width && Height == other.Height;

        public override int GetHashCode() => Width.GetHashCode() * 397 ^ Height.GetHashCode();

        public override string ToString() => $"{Width} x {Height}";
    }

    public class Point
    {
        public Length X { get; }
        public Length Y { get; }

        public Point(Length x, Length y)
        {
            X = x;
            Y = y;
        }

        public static Point Origin() => new Point(Length.ZeroPT, Length.ZeroPT);

        /// <summary>
        /// Works per axis; each coordinate keeps the unit of a's.
        /// </summary>
        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y);
        public static Point operator -(Point a, Point b) => new Point(a.X - b.X, a.Y - b.Y);
        /// <summary>
        /// Divides both coordinates, so (a + b) / 2 is the midpoint.
        /// </summary>
        public static Point operator /(Point a, double d) => new Point(a.X / d, a.Y / d);

        public override bool Equals(object obj) => obj is Point other && X == other.X && Y == other.Y;

        public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();

        public override string ToString() => $"({X}, {Y})";
    }

    public class Rectangle
    {
        public Point LowerLeft { get; }
        internal Point UpperRight { get; }

        public Rectangle(Point lowerLeft, Point upperRight)
        {
            LowerLeft = lowerLeft;
            UpperRight = upperRight;
        }

        /// <summary>
        /// Shares the corner points of the other rectangle.
        /// </summary>
        public Rectangle(Rectangle other) : this(other.LowerLeft, other.UpperRight)
        {
        }

        /// <summary>
        /// Width and height are the differences between the corners.
        /// </summary>
        public Size Size => new Size(UpperRight.X - LowerLeft.X, UpperRight.Y - LowerLeft.Y);

        public Rectangle Convert(LengthUnit unit) => new Rectangle(
            new Point(LowerLeft.X.Convert(unit), LowerLeft.Y.Convert(unit)),
            new Point(UpperRight.X.Convert(unit), UpperRight.Y.Convert(unit)));

        /// <summary>
        /// A null rectangle does not clip, so the other one is returned. Disjoint rectangles give an
        /// empty rectangle at the corner where they would meet.
        /// </summary>
        public static Rectangle Intersect(Rectangle a, Rectangle b)
        {
            if (a == null) return b;
            if (b == null) return a;
            // Overlapping [(0,0)-(100,100)] and [(50,50)-(150,150)] gives lower left (50,50) from
            // the maxima and upper right (100,100) from the minima.
            var lowerLeft = new Point(Max(a.LowerLeft.X, b.LowerLeft.X), Max(a.LowerLeft.Y, b.LowerLeft.Y));
            var upperRight = new Point(Min(a.UpperRight.X, b.UpperRight.X), Min(a.UpperRight.Y, b.UpperRight.Y));
            // Clamping the upper right to at least the lower left keeps disjoint results empty
            // rather than inverted: [(0,0)-(10,10)] and [(20,0)-(30,10)] give lower left (20,0)
            // and upper right (10,10), clamped to (20,10), a zero-width rectangle.
            return new Rectangle(lowerLeft, new Point(Max(lowerLeft.X, upperRight.X), Max(lowerLeft.Y, upperRight.Y)));
        }

        /// <summary>
        /// On a tie within tolerance, Max and Min both return a.
        /// </summary>
        private static Length Max(Length a, Length b) => a < b ? b : a;
        private static Length Min(Length a, Length b) => a < b ? a : b;

        public static bool operator ==(Rectangle a, Rectangle b) => Equals(a, b);
        public static bool operator !=(Rectangle a, Rectangle b) => !Equals(a, b);

        public override bool Equals(object obj) => obj is Rectangle other && LowerLeft.Equals(other.LowerLeft) && UpperRight.Equals(other.UpperRight);

        public override int GetHashCode() => LowerLeft.GetHashCode() * 397 ^ UpperRight.GetHashCode();

        public override string ToString() => $"[{LowerLeft} - {UpperRight}]";
    }
}
