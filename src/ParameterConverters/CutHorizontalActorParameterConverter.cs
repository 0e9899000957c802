/*
 * Supplies horizontal cut parameters for a same-up layout: how many cuts an order link needs, and,
 * for each sheet part, where those cuts fall and in which direction the part is turned. Cut
 * positions are built as functions of a sheet part so that one table serves both suppliers. The
 * link supplier only counts them, while the sheet-part supplier evaluates each one against the
 * part's size. Whether the feed edge is the long edge decides whether positions divide the height
 * or the width.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Values;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
    internal class CutHorizontalActorParameterConverter
    {
        private readonly DeliversetSettings _deliversetSettings;

        public CutHorizontalActorParameterConverter(DeliversetSettings deliversetSettings)
        {
            _deliversetSettings = deliversetSettings;
        }

        /// <summary>
        /// Cutting is on only for same-up with more than one page; a missing SameUp means no cuts.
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
            // The count does not depend on the feed edge, which is only read inside the position
            // functions, so LongEdge here merely fills the parameter.
            return new CutActorOrderLinkParameterSupplier(() =>
                new CutActorOrderLinkParameters(DetermineHorizontalCuttingDistances(MediaFeedEdge.LongEdge).Count));
        }

        public CutActorSheetPartParameterSupplier CreateSheetPartParameterConverter()
        {
            // Positions are evaluated in ascending order against this part. Long-edge feed selects
            // ClockWiseCompared180, the opposite choice from the vertical converter.
            return new CutActorSheetPartParameterSupplier(sheetPart =>
                new CutActorSheetPartParameters(
                    DetermineHorizontalCuttingDistances(sheetPart.SheetSettings.MediaFeedEdge).Select(func => func(sheetPart)).ToList(),
                    sheetPart.SheetSettings.MediaFeedEdge == MediaFeedEdge.LongEdge ? Direction.ClockWiseCompared180 : Direction.ClockWise));
        }

        private List<Func<SheetPart, Length>> DetermineHorizontalCuttingDistances(MediaFeedEdge feedEdge)
        {
            const int divisor2 = 2;
            const int divisor3 = 3;
            const int divisor4 = 4;

            var cuttingDistances = new List<Func<SheetPart, Length>>();
            if (_deliversetSettings.SameUp != null)
            {
                // Pages map to rows: 2 and 4 give one cut at half, 6 and 9 give two cuts at
                // thirds, and 16 gives three at quarters; all other counts give none. For example,
                // a 16-up part 400 high on long-edge feed is cut at 100, 200 and 300.
                switch (_deliversetSettings.SameUp.Value.NumberOfPages)
                {
                    case 1:
                    case 3:
                    case 5:
                    case 7:
                    case 8:
                        break;
                    case 2:
                        // With two pages, a booklet layout gets no horizontal cut; the vertical
                        // converter adds its half cut in exactly that case instead.
                        if (_deliversetSettings.LayoutBooklet == null)
                        {
                            cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? sp.Size.Height / divisor2 : sp.Size.Width / divisor2);
                        }
                        break;
                    case 4:
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? sp.Size.Height / divisor2 : sp.Size.Width / divisor2);
                        break;
                    case 6:
                    case 9:
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? (sp.Size.Height / divisor3) * 1 : (sp.Size.Width / divisor3) * 1);
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? (sp.Size.Height / divisor3) * 2 : (sp.Size.Width / divisor3) * 2);
                        break;
                    case 16:
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? (sp.Size.Height / divisor4) * 1 : (sp.Size.Width / divisor4) * 1);
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? (sp.Size.Height / divisor4) * 2 : (sp.Size.Width / divisor4) * 2);
                        cuttingDistances.Add(sp => (feedEdge == MediaFeedEdge.LongEdge) ? (sp.Size.Height / divisor4) * 3 : (sp.Size.Width / divisor4) * 3);
                        break;
                    default:
                        break;
                }
            }

            return cuttingDistances;
        }
    }
}
