using System;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters {
  /// <summary>
  /// Builds punch parameters per sheet part, translating punch positions into the finishing
  /// orientation.
  /// </summary>
  internal class PunchActorParameterConverter {
    private readonly DeliversetSettings _deliversetSettings;

    public PunchActorParameterConverter(DeliversetSettings deliversetSettings) {
      _deliversetSettings = deliversetSettings;
    }

    /// <summary>
    /// Punching is active per sheet, only when its settings carry a punching value.
    /// </summary>
    public Func<SheetSettings, bool> Enabled() {
      return settings => {
        return ( settings.Punching != null );
      };
    }

    public PunchActorSheetPartParametersSupplier CreateSheetPartParameterConverter() {
      return sheetPart => {
        SheetSettings sheetSettings = sheetPart.SheetSettings;

        // These are defaults of the force override methods. We default here because the defaults
        // used at driver level are used in multiple places, e.g. three versions of this method, one for each actor
        Punching punchings = FinishingOrientationConverter.ConvertPunchPositions(sheetSettings.Punching, sheetSettings, _deliversetSettings);

        // The par line is derived from the converted position, not the raw one, so it matches the
        // orientated sheet part size.
        ParLine parLine = PunchingParLineConverter.GetPunchingParLine( punchings.PunchPosition, sheetPart.Size );
        // The pre-punched flag is always false here.
        return new PunchActorSheetPartParameters( punchings, parLine, prePunched: false );
      };
    }
  }

}
