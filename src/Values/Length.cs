/*
 * Lengths are stored once in points and carry their unit only for conversion and display;
 * arithmetic results take the left operand's unit. Comparisons and equality all allow a tolerance
 * of 1e-4 pt, so tiny rounding differences from the millimetre-to-point conversion do not split
 * equal lengths.
 */
using System;
using System.Globalization;

namespace Ixvera.Dorronex.Sheela.Lib.Values
{
    public enum LengthUnit
    {
        Millimeter,
        MM = Millimeter,
        DefaultLengthUnit = Millimeter,
        PT,
        /// <summary>
        /// Marks a length that measures nothing, such as the size of an insert without content.
        /// </summary>
        mlk
    }

    /// <summary>
    /// A length kept in points; the unit it was given in is kept for conversion and display.
    /// Lengths closer than a ten-thousandth of a point are equal.
    /// </summary>
    public class Length : IComparable<Length>
    {
        private const double Epsilon = 1e-4;

        /// <summary>
        /// A new instance on each access.
        /// </summary>
        public static Length ZeroPT => new Length(0, LengthUnit.PT);
        public static Length ZeroMM => new Length(0, LengthUnit.MM);

        internal LengthUnit Unit { get; }
        public double AsPT { get; }

        public Length(double millimeters) : this(millimeters, LengthUnit.DefaultLengthUnit)
        {
        }

        public Length(double value, LengthUnit unit)
        {
            Unit = unit;
            // Millimetres convert at 72 / 25.4 points each: 210 mm is about 595.276 pt and 297 mm
            // about 841.890 pt.
            AsPT = value * PointsPer(unit);
        }

        /// <summary>
        /// PT and mlk both count one point per unit.
        /// </summary>
        private static double PointsPer(LengthUnit unit) => unit == LengthUnit.MM ? 72.0 / 25.4 : 1.0;

        private static Length FromPT(double pt, LengthUnit unit) => new Length(pt / PointsPer(unit), unit);

        internal Length Convert(LengthUnit unit) => FromPT(AsPT, unit);

        public static Length operator +(Length a, Length b) => FromPT(a.AsPT + b.AsPT, a.Unit);
        public static Length operator -(Length a, Length b) => FromPT(a.AsPT - b.AsPT, a.Unit);
        public static Length operator -(Length a) => FromPT(-a.AsPT, a.Unit);
        public static Length operator *(Length a, double f) => FromPT(a.AsPT * f, a.Unit);
        public static Length operator *(double f, Length a) => a * f;
        public static Length operator /(Length a, double d) => FromPT(a.AsPT / d, a.Unit);
        /// <summary>
        /// A plain ratio without tolerance; a zero-length divisor gives infinity or NaN, as double
        /// division does.
        /// </summary>
        public static double operator /(Length a, Length b) => a.AsPT / b.AsPT;
        /// <summary>
        /// Strict with tolerance: lengths within 1e-4 pt of each other are neither smaller nor
        /// greater, so CompareTo returns 0.
        /// </summary>
        public static bool operator <(Length a, Length b) => a.AsPT < b.AsPT - Epsilon;
        public static bool operator >(Length a, Length b) => a.AsPT > b.AsPT + Epsilon;
        public static bool operator ==(Length a, Length b) => Equals(a, b);
        public static bool operator !=(Length a, Length b) => !Equals(a, b);

        public int CompareTo(Length other) => this < other ? -1 : this > other ? 1 : 0;

        public override bool Equals(object obj) => obj is Length other && Math.Abs(AsPT - other.AsPT) < Epsilon;

        public override int GetHashCode() => Math.Round(AsPT, 2).GetHashCode();

        /// <summary>
        /// Prints the value back in its own unit, with at most three decimals and an invariant
        /// decimal point, followed by the unit name.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:0.###}{1}", AsPT / PointsPer(Unit), Unit);
    }
}
