/*
 * Pins down the geometry values with small worked cases on the point (1, 2): turns and flips, the
 * order in which products and combined steps apply, rectangle intersection, and lengths compared
 * across units. Points are built in PT and sent through a transformation as one-point rectangles.
 */
using System;
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.Values;
using Xunit;

namespace SheelaLib.Tests
{
    /// <summary>
    /// The geometry rules every job rests on: y-up coordinates, counter-clockwise turns, A * B
    /// applying B first, and lengths that compare across units.
    /// </summary>
    public class ValuesTests
    {
        private static Point Pt(double x, double y) => new Point(new Length(x, LengthUnit.PT), new Length(y, LengthUnit.PT));

        /// <summary>
        /// Transform takes rectangles, so a point goes in as a rectangle with both corners at p and
        /// comes back as its lower-left corner.
        /// </summary>
        private static Point Map(Transformation t, Point p) => t.Transform(new Rectangle(p, p)).LowerLeft;

        [Theory]
        [InlineData(90, false, -2, 1)]
        [InlineData(270, false, 2, -1)]
        [InlineData(0, true, 1, -2)]
        [InlineData(180, true, -1, 2)]
        [InlineData(90, true, -2, -1)]
        public void OrientationsTurnCounterClockwiseAndFlipAfterTheTurn(double angle, bool flipped, double x, double y)
        {
            // Turned 90° counter-clockwise, (1, 2) becomes (-2, 1). A flip then negates y, so 90°
            // flipped gives (-2, -1), and 180° flipped takes (-1, -2) to (-1, 2).
            var t = new Transformation(Translation.Origin(), new Orientation(angle, flipped));

            Assert.Equal(Pt(x, y), Map(t, Pt(1, 2)));
            Assert.Equal(flipped, t.IsFlipped);
            Assert.Equal(new Orientation(angle, flipped), t.Orient);
        }

        [Fact]
        public void AProductAppliesItsRightFactorFirstAndStepsCombineInListOrder()
        {
            var shift = new Transformation(new Translation(new Length(10, LengthUnit.PT), Length.ZeroPT), Orientation.Rotate0);
            var turn = new Transformation(Translation.Origin(), Orientation.Rotate90);

            // shift * turn turns (1, 2) to (-2, 1) and then shifts it by 10 to (8, 1). turn *
            // shift shifts to (11, 2) and then turns to (-2, 11).
            Assert.Equal(Pt(8, 1), Map(shift * turn, Pt(1, 2)));
            Assert.Equal(Pt(-2, 11), Map(turn * shift, Pt(1, 2)));
            Assert.Equal(Pt(8, 1), Map(Transformation.Identity.Translate(shift.Trans).Orientation(Orientation.Rotate90), Pt(1, 2)));
            var steps = new List<Tuple<string, Transformation>> { Tuple.Create("outer", shift), Tuple.Create("inner", turn * 2.0) };
            var combined = Transformation.CombineSteps(steps);
            // The inner step, a turn scaled by 2, takes (1, 2) to (-4, 2), and the outer shift
            // then gives (6, 2), so the list combines as outer * inner.
            Assert.Equal(Pt(6, 2), Map(combined, Pt(1, 2)));
            Assert.Equal(Pt(1, 2), Map(combined.Inverse() * combined, Pt(1, 2)));
        }

        [Fact]
        public void RectanglesIntersectAndANullRectangleDoesNotClip()
        {
            var a = new Rectangle(Pt(0, 0), Pt(10, 10));
            var b = new Rectangle(Pt(5, -5), Pt(20, 5));

            // Only the overlap, 5 to 10 across and 0 to 5 up, remains. A null second rectangle
            // returns the first instance, and disjoint rectangles give a zero size.
            Assert.Equal(new Rectangle(Pt(5, 0), Pt(10, 5)), Rectangle.Intersect(a, b));
            Assert.Same(a, Rectangle.Intersect(a, null));
            Assert.Equal(new Size(Length.ZeroPT, Length.ZeroPT), Rectangle.Intersect(a, new Rectangle(Pt(20, 20), Pt(30, 30))).Size);
        }

        [Fact]
        public void LengthsCompareAcrossUnitsAndMissingContentHasNoValidSize()
        {
            // Lengths default to millimetres: 25.4 mm equals 72 pt, 1 mm (about 2.83 pt) is less
            // than 3 pt, and dividing two lengths gives a plain ratio.
            Assert.Equal(new Length(25.4), new Length(72, LengthUnit.PT));
            Assert.True(new Length(1) < new Length(3, LengthUnit.PT));
            Assert.Equal(0.5, new Length(105) / new Length(210));
            Assert.False(new Size(new Length(-1, LengthUnit.mlk), new Length(-1, LengthUnit.mlk)).IsValid);
            Assert.True(new Size(new Length(210), new Length(297)).IsValid);
        }
    }
}
