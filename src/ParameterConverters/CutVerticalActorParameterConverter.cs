/*
 * Supplies vertical cut parameters for a same-up layout, dividing the width on long-edge feed and
 * the height otherwise. Cut positions are kept as functions of a sheet part: the order-link
 * supplier counts them and the sheet-part supplier evaluates them against each part. Together with
 * the horizontal converter's table it sets the grid. For 6 pages, for instance, one vertical cut
 * here and two horizontal cuts there give six pieces.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Values;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
    internal class CutVerticalActorParameterConverter
    {
        private readonly DeliversetSettings _deliversetSettings;

        public CutVerticalActorParameterConverter(DeliversetSettings deliversetSettings)
        {
            _deliversetSettings = deliversetSettings;
        }

        /// <summary>
        /// Same rule as the horizontal converter: only same-up with more than one page turns
        /// cutting on.
        /// </summary>
        public bool Enabled()
        {
            if (_deliversetSettings.SameUp != null)
            {
                return _deliversetSettings.SameUp.Value.NumberOfPages > 1;
            }

            return false;
        }

        public CutActorOrderLinkParameterSupplier CreateOrderLinkParameterConverter()
        {
            // The LongEdge argument does not affect the count, since the feed edge is read only
            // inside the position functions.
            return new CutActorOrderLinkParameterSupplier(() =>
                    new CutActorOrderLinkParameters(DetermineVerticalCuttingDistances(MediaFeedEdge.LongEdge).Count)
                );
        }

        public CutActorSheetPartParameterSupplier CreateSheetPartParameterConverter()
        {
            // Long-edge feed picks plain ClockWise here, the reverse of the horizontal converter's
            // choice.
            return new CutActorSheetPartParameterSupplier(sheetPart =>
                    new CutActorSheetPartParameters(
                        DetermineVerticalCuttingDistances(sheetPart.SheetSettings.MediaFeedEdge).Select(func => func(sheetPart)).ToList(),
                        sheetPart.SheetSettings.MediaFeedEdge == MediaFeedEdge.LongEdge ? Direction.ClockWise : Direction.ClockWiseCompared180
                    )
                );
        }

        private List<Func<SheetPart, Length>> DetermineVerticalCuttingDistances(MediaFeedEdge feedEdge)
        {
            const int divisor2 = 2;
            const int divisor3 = 3;
            const int divisor4 = 4;

            var cuttingDistances = new List<Func<SheetPart, Length>>();
            if (_deliversetSettings.SameUp != null)
            {
                // Pages map to columns: 4 and 6 give one cut at half, 9 gives two at thirds, and
                // 16 gives three at quarters; 3, 5, 7, 8 and unlisted counts give none. For
                // example, a 9-up part 300 wide on long-edge feed is cut at 100 and 200.
                switch (_deliversetSettings.SameUp.Value.NumberOfPages)
                {
                    case 3:
                    case 5:
                    case 7:
                    case 8:
                        break;
                    // For 1 or 2 pages a half cut is added only in a booklet layout, the case the
                    // horizontal converter leaves out for 2 pages. Enabled still reports false for
                    // 1 page.
                    case 1:
                    case 2:
                        if (_deliversetSettings.LayoutBooklet != null)
                        {
                            cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? sp.Size.Width / divisor2 : sp.Size.Height / divisor2);
                        }
                        break;
                    case 4:
                    case 6:
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? sp.Size.Width / divisor2 : sp.Size.Height / divisor2);
                        break;
                    case 9:
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? (sp.Size.Width / divisor3) * 1 : (sp.Size.Height / divisor3) * 1);
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? (sp.Size.Width / divisor3) * 2 : (sp.Size.Height / divisor3) * 2);
                        break;
                    case 16:
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? (sp.Size.Width / divisor4) * 1 : (sp.Size.Height / divisor4) * 1);
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? (sp.Size.Width / divisor4) * 2 : (sp.Size.Height / divisor4) * 2);
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? (sp.Size.Width / divisor4) * 3 : (sp.Size.Height / divisor4) * 3);
                        break;
                    default:
                        break;
                }
            }

            return cuttingDistances;
        }
    }
}
