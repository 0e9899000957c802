/*
 * Turns a punch position on an edge into a ParLine placed at the midpoint of that edge, moved 7 mm
 * inward, with a direction matching the edge.
 */
using Ixvera.Dorronex.Sheela.Lib.Values;
using System;

namespace Ixvera.Dorronex.Sheela.Lib
{
    public static class PunchingParLineConverter
    {
        internal static ParLine GetPunchingParLine(FinishingPosition finishingPosition, Size sheetSize)
        {
            ParLine pl;

            Length punchShift = new Length(7.0, LengthUnit.MM);

            switch (finishingPosition)
            {
                // Only the four edge midpoints are supported; the corners and the centre throw.
                case FinishingPosition.BottomLeftCorner:
                case FinishingPosition.BottomRightCorner:
                case FinishingPosition.TopLeftCorner:
                case FinishingPosition.TopRightCorner:
                    throw new InvalidOperationException("Corner punch not supported");
                case FinishingPosition.MiddleLeft:
                    // Example for a 210 x 297 mm sheet: MiddleLeft gives the point (7, 148.5) mm
                    // with a horizontal direction, and MiddleRight gives (203, 148.5).
                    pl = new ParLine(new Point(Length.ZeroMM, sheetSize.Height / 2) + new Point(punchShift, Length.ZeroMM), Direction.HORIZONTAL);
                    break;
                case FinishingPosition.MiddleRight:
                    pl = new ParLine(new Point(sheetSize.Width, sheetSize.Height / 2) + new Point(-punchShift, Length.ZeroMM), Direction.HORIZONTAL);
                    break;
                case FinishingPosition.MiddleTop:
                    // Top lies at a y equal to the height, so the shift is subtracted there. For
                    // 210 x 297 mm, MiddleTop gives (105, 290) and MiddleBottom gives (105, 7),
                    // both vertical.
                    pl = new ParLine(new Point(sheetSize.Width / 2, sheetSize.Height) + new Point(Length.ZeroMM, -punchShift), Direction.VERTICAL);
                    break;
                case FinishingPosition.MiddleBottom:
                    pl = new ParLine(new Point(sheetSize.Width / 2, Length.ZeroMM) + new Point(Length.ZeroMM, punchShift), Direction.VERTICAL);

                    break;
                case FinishingPosition.Middle:
                    throw new InvalidOperationException("Middle punch not supported");
                default:
                    throw new InvalidOperationException("Invalid FinishingPosition " + finishingPosition.ToString());
            }
            return pl;
        }
    }
}
