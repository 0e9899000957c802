/*
 * Models placement geometry in points. Translation holds an offset, Orientation holds a turn with
 * an optional mirror, and Transformation holds a 2x2 matrix plus an offset built from them.
 * Transformations compose with *, and the right operand acts on a point first, so chained calls
 * such as Translate or Orientation add steps on the inner side. Orient and Trans read a composed
 * value back as an orientation and an offset. Inverse undoes a transformation, and Transform maps
 * a rectangle to the bounding box of its mapped corners.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Ixvera.Dorronex.Sheela.Lib.Values
{
    /// <summary>
    /// Immutable: Dx and Dy return a new translation with the step added and leave this one
    /// unchanged.
    /// </summary>
    public class Translation
    {
        internal Length X { get; }
        internal Length Y { get; }

        public Translation(Length dx, Length dy)
        {
            X = dx;
            Y = dy;
        }

        public static Translation Origin() => new Translation(Length.ZeroPT, Length.ZeroPT);

        public Translation Dx(Length dx) => new Translation(X + dx, Y);

        public Translation Dy(Length dy) => new Translation(X, Y + dy);

        public override string ToString() => $"T({X}, {Y})";
    }

    /// <summary>
    /// A counter-clockwise turn by Angle degrees in y-up coordinates; a flipped orientation mirrors
    /// y after the turn, so Flip0 maps (x, y) to (x, -y) and Flip180 maps (x, y) to (-x, y).
    /// </summary>
    public class Orientation
    {
        internal double Angle { get; }
        public bool IsFlipped { get; }

        public Orientation(double angle, bool flipped)
        {
            // Brings any angle into [0, 360). For -90 this gives (-90 + 360) % 360 = 270, and 360
            // or 720 give 0. The outer % 360 keeps angles that were already positive below 360.
            Angle = ((angle % 360) + 360) % 360;
            IsFlipped = flipped;
        }

        public static Orientation Rotate0 => new Orientation(0, false);
        public static Orientation Rotate90 => new Orientation(90, false);
        public static Orientation Rotate180 => new Orientation(180, false);
        public static Orientation Rotate270 => new Orientation(270, false);
        public static Orientation Flip0 => new Orientation(0, true);
        public static Orientation Flip90 => new Orientation(90, true);
        public static Orientation Flip180 => new Orientation(180, true);
        public static Orientation Flip270 => new Orientation(270, true);

        /// <summary>
        /// The matrix {a, b, c, d} maps (x, y) to (a x + b y, c x + d y).
        /// </summary>
        internal double[] Matrix()
        {
            var radians = Angle * Math.PI / 180;
            // Rounding to 12 places turns values such as cos 90° (about 6e-17) into an exact 0, so
            // quarter turns give clean matrices. For Flip0 the result is {1, -0, -0, -1}, which
            // maps (x, y) to (x, -y).
            double cos = Math.Round(Math.Cos(radians), 12), sin = Math.Round(Math.Sin(radians), 12);
            return IsFlipped ? new[] { cos, -sin, -sin, -cos } : new[] { cos, -sin, sin, cos };
        }

        public static bool operator ==(Orientation a, Orientation b) => Equals(a, b);
        public static bool operator !=(Orientation a, Orientation b) => !Equals(a, b);

        public override bool Equals(object obj)
        {
            // A mirrored and a plain orientation never compare equal. Angles match when they
            // differ by less than 1e-6 degrees measured the short way round, so 359.9999999 equals
            // 0 through 360 - difference.
            if (!(obj is Orientation other) || IsFlipped != other.IsFlipped) return false;
            var difference = Math.Abs(Angle - other.Angle);
            return Math.Min(difference, 360 - difference) < 1e-6;
        }

        public override int GetHashCode() => Math.Round(Angle % 360).GetHashCode() ^ IsFlipped.GetHashCode();

        public override string ToString() => (IsFlipped ? "Flip" : "Rotate") + Angle.ToString("0.###", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Maps a point p to Trans + Orient(p), scaled where a factor was applied. A * B applies B first
    /// and then A.
    /// </summary>
    public struct Transformation
    {
        /// <summary>
        /// Matrix entries and offset in points, laid out as in Orientation.Matrix.
        /// </summary>
        private readonly double _a, _b, _c, _d, _x, _y;
        /// <summary>
        /// Tells a constructed value apart from default(Transformation), whose zero fields would
        /// otherwise form a singular matrix.
        /// </summary>
        private readonly bool _set;

        private Transformation(double a, double b, double c, double d, double x, double y)
        {
            _a = a; _b = b; _c = c; _d = d; _x = x; _y = y;
            _set = true;
        }

        public Transformation(Translation translation, Orientation orientation)
            : this(orientation.Matrix(), translation)
        {
        }

        private Transformation(double[] m, Translation t) : this(m[0], m[1], m[2], m[3], t.X.AsPT, t.Y.AsPT)
        {
        }

        public static Transformation Identity => new Transformation(1, 0, 0, 1, 0, 0);

        // A default struct has no matrix set and acts as the identity.
        private double A => _set ? _a : 1;
        private double D => _set ? _d : 1;

        /// <summary>
        /// _b and _c are used directly because they are zero in a default struct anyway, which
        /// gives the default a determinant of 1 * 1 - 0 = 1.
        /// </summary>
        private double Determinant => A * D - _b * _c;

        /// <summary>
        /// A negative determinant means the matrix mirrors. A positive uniform scale changes only
        /// the size of the determinant, so scaling keeps this flag.
        /// </summary>
        public bool IsFlipped => Determinant < 0;

        public Translation Trans => new Translation(new Length(_x, LengthUnit.PT), new Length(_y, LengthUnit.PT));

        /// <summary>
        /// The turn and mirror without any scale.
        /// </summary>
        public Orientation Orient
        {
            get
            {
                // Reads the angle from the first column. A plain matrix has c = sin and A = cos,
                // and a flipped one has c = -sin, hence the negation. Atan2 ignores a common
                // positive scale. Its result in (-180, 180] is normalised by the constructor, so
                // -90 becomes 270, and rounding to 9 places drops noise left by chained products.
                var angle = IsFlipped ? Math.Atan2(-_c, A) : Math.Atan2(_c, A);
                return new Orientation(Math.Round(angle * 180 / Math.PI, 9), IsFlipped);
            }
        }

        /// <summary>
        /// Multiplies on the right, so the step acts on points before this transformation.
        /// Identity.Translate(t).Orientation(o) turns a point first and then shifts it by t.
        /// </summary>
        public Transformation Translate(Translation translation) => this * translation;

        public Transformation Orientation(Orientation orientation) => this * orientation;

        public Transformation TransOrient(Translation translation, Orientation orientation) => this * new Transformation(translation, orientation);

        public Transformation Inverse()
        {
            // A singular matrix, such as a scale of 0, gives det = 0 and fills the result with
            // infinities or NaN, because double division does not throw. The new offset is -(M^-1
            // t), which sends the old offset back to the origin.
            var det = Determinant;
            double a = D / det, b = -_b / det, c = -_c / det, d = A / det;
            return new Transformation(a, b, c, d, -(a * _x + b * _y), -(c * _x + d * _y));
        }

        private double[] Apply(double x, double y) => new[] { A * x + _b * y + _x, _c * x + D * y + _y };

        /// <summary>
        /// The bounding box of the transformed corners.
        /// </summary>
        public Rectangle Transform(Rectangle rectangle)
        {
            double x0 = rectangle.LowerLeft.X.AsPT, y0 = rectangle.LowerLeft.Y.AsPT;
            double x1 = rectangle.UpperRight.X.AsPT, y1 = rectangle.UpperRight.Y.AsPT;
            // All four corners are mapped because after a turn or mirror any corner can be the
            // extreme one. Rotate90 maps (0,0)-(10,20) to (0,0), (0,10), (-20,0) and (-20,10),
            // giving the box (-20,0)-(0,10).
            var corners = new[] { Apply(x0, y0), Apply(x1, y0), Apply(x0, y1), Apply(x1, y1) };
            // The start values are the opposite extremes, so the first corner replaces all four.
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (var p in corners)
            {
                minX = Math.Min(minX, p[0]); maxX = Math.Max(maxX, p[0]);
                minY = Math.Min(minY, p[1]); maxY = Math.Max(maxY, p[1]);
            }
            return new Rectangle(
                new Point(new Length(minX, LengthUnit.PT), new Length(minY, LengthUnit.PT)),
                new Point(new Length(maxX, LengthUnit.PT), new Length(maxY, LengthUnit.PT)));
        }

        /// <summary>
        /// The steps are listed outermost first, so they are multiplied in list order.
        /// </summary>
        public static Transformation CombineSteps(List<Tuple<string, Transformation>> steps)
        {
            // An empty list yields Identity, and the names in Item1 are not read. For [s1, s2] the
            // result is s1 * s2, so s2 acts on a point first.
            var result = Identity;
            foreach (var step in steps)
            {
                result *= step.Item2;
            }
            return result;
        }

        /// <summary>
        /// Composition (l * r)(p) = l(r(p)): the matrix is l.M r.M and the offset is l.M r.t + l.t.
        /// Reading A and D lets a default operand act as the identity on either side.
        /// </summary>
        public static Transformation operator *(Transformation l, Transformation r) => new Transformation(
            l.A * r.A + l._b * r._c, l.A * r._b + l._b * r.D,
            l._c * r.A + l.D * r._c, l._c * r._b + l.D * r.D,
            l.A * r._x + l._b * r._y + l._x, l._c * r._x + l.D * r._y + l._y);

        /// <summary>
        /// The type is qualified as Values.Orientation because inside this struct the bare name
        /// resolves to the Orientation method.
        /// </summary>
        public static Transformation operator *(Transformation l, Translation r) => l * new Transformation(r, Values.Orientation.Rotate0);

        public static Transformation operator *(Transformation l, Orientation r) => l * new Transformation(Translation.Origin(), r);

        /// <summary>
        /// Applies a uniform scale before l. A factor of -1 keeps the determinant positive and
        /// reads back through Orient as a 180 degree turn, not as a mirror.
        /// </summary>
        public static Transformation operator *(Transformation l, double scale) => l * new Transformation(scale, 0, 0, scale, 0, 0);

        /// <summary>
        /// Prints A and D rather than the raw fields, so a default struct shows as [1 0 0 1 0 0].
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "[{0:0.###} {1:0.###} {2:0.###} {3:0.###} {4:0.###} {5:0.###}]", A, _b, _c, D, _x, _y);
    }
}
