using System;
using Ixvera.Dorronex.Sheela.Actions;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters {
  /// <summary>
  /// Chooses the fold to apply per sheet part: deliverset multi-folding first, then the sheet's
  /// folding, then the catalog booklet fold.
  /// </summary>
  internal class SheetFoldActorParameterConverter {
    private DeliversetSettings _deliversetSettings;

    public SheetFoldActorParameterConverter(DeliversetSettings deliversetSettings) {
      _deliversetSettings = deliversetSettings;
    }

    public SheetFoldSheetPartParametersSupplier CreateSheetPartParameterConverter() {
      return sheetPart => {
        // #22648: in case of booklet printing, there is a separate field for the
        // definition of the fold line. This is not modelled in the driver so we
        // have to detect this special case and use the folding specified in the
        // deliverset.
        Folding? overrulingFolding;
        // The overruling value is reported to the actor; the overrided value is the one actually
        // laid out as fold lines.
        Folding overridedFolding;

        if ( _deliversetSettings.MultiFolding != null ) {
          overrulingFolding = _deliversetSettings.MultiFolding;
          overridedFolding = _deliversetSettings.MultiFolding.Value;
        } else if ( sheetPart.SheetSettings.Folding != null ) {
          overrulingFolding = sheetPart.SheetSettings.Folding;
          overridedFolding = sheetPart.SheetSettings.Folding.Value;
        } else if ( _deliversetSettings.LayoutBooklet != null ) {
          // A booklet with no explicit folding uses the default booklet fold, reported as not
          // overruling.
          overridedFolding = FoldCatalog.BookletFold;
          overrulingFolding = null;
        } else {
          // Reached only when none of the three sources is set, which Enabled also excludes.
          throw new NotSupportedException( "Fold Lines should not be null at this stage" );
        }

        FoldLine[] foldLines = FoldCatalog.ApplyTo( overridedFolding, sheetPart.Size, sheetPart.SheetSettings.MediaFeedEdge );
        return new SheetFoldActorSheetPartParameters(
          onSheet: sheetPart.SheetSettings.Folding.HasValue,
          foldSpec: overrulingFolding,
          foldLines: foldLines );
      };

    }

    /// <summary>
    /// Active when any of the three fold sources is present, the same ones the converter accepts.
    /// </summary>
    public Func<SheetSettings, bool> Enabled() {
      return settings => {
        return _deliversetSettings.LayoutBooklet != null || _deliversetSettings.MultiFolding != null || settings.Folding != null;
      };
    }
  }
}
