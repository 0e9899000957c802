/*
 * Copies the feed edge, media description and media source from the sheet settings into the pick
 * actor's parameters, with no conversion and no stored state.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
  internal class PickActorParameterConverter
  {
    public PickActorParametersSupplier CreateSheetPartParameterConverter()
    {
      return (SheetSettings sheetsettings) =>
      {
        return new PickActorSheetPartParameters(
          sheetsettings.MediaFeedEdge,
          sheetsettings.MediaDescription,
          sheetsettings.MediaSource
        );
      };
    }
  }
}
