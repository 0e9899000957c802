/*
 * Enables folding whenever a booklet layout is set, and gives each sheet part the first fold that
 * the catalog's booklet fold yields for the part's size and media feed edge.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
    internal class FoldActorParameterConverter
    {
        private readonly DeliversetSettings _deliversetSettings;

        public FoldActorParameterConverter(DeliversetSettings deliversetSettings)
        {
            _deliversetSettings = deliversetSettings;
        }

        public bool Enabled()
        {
            return _deliversetSettings.LayoutBooklet != null;
        }

        public FoldActorSheetPartParametersSupplier CreateSheetPartParameterConverter()
        {
            // The fold is recomputed for every sheet part, so parts with different sizes or feed
            // edges each get their own fold.
            return new FoldActorSheetPartParametersSupplier(sheetPart =>
                    new FoldActorSheetPartParameters(
                        FoldCatalog.ApplyTo(FoldCatalog.BookletFold, sheetPart.Size, sheetPart.SheetSettings.MediaFeedEdge)[0]
                    )
                );
        }
    }
}
