/*
 * Works out the orientation the orientate actor applies for fold-edge handling, and hands it out
 * through three supplier delegates that share the cached _orientation and _contentOrientation
 * fields. The initialize supplier sets the orientation from the booklet binding edge and feed
 * edge, or from content orientation against feed edge when there is no multi-page same-up.
 * Otherwise it leaves the field as it was. The sheet-part supplier fills in the orientation from
 * the sheet part's size only while it is still null, so it should run after initialization. The
 * order-link supplier reports the cached value with an empty stack set.
 */
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
  internal class OrientateFoldEdgeActorParameterConverter
  {
    internal Orientation OrientationForTest   // Hack, no real buissiness logic here that needs to be acccessible from the test
    {
      get
      {
        return _orientation;
      }
    }
    private Orientation _orientation;
    /// <summary>
    /// Only the initialize supplier assigns this, and the sheet-part supplier compares against it,
    /// so the fallback there depends on initialization having run first.
    /// </summary>
    private ContentOrientation _contentOrientation;
    private readonly DeliversetSettings _deliversetSettings;

    public OrientateFoldEdgeActorParameterConverter(DeliversetSettings deliversetSettings)
    {
      _deliversetSettings = deliversetSettings;
    }

    public bool Enabled()
    {
      return true;
    }

    public OrientateActorInitializeParametersSupplier InitializeParametersSupplier()
    {
      return (SheetSettings sheetSettings) =>
      {
        _contentOrientation = sheetSettings.ContentOrientation;

        if (_deliversetSettings.LayoutBooklet.HasValue)
        {
          // Each feed edge has its own binding-edge table, and a binding edge not matched by any
          // case keeps the previous _orientation.
          if (sheetSettings.MediaFeedEdge == MediaFeedEdge.ShortEdgeFed)
          {
            switch (sheetSettings.BindingEdge)
            {
              case BindingEdge.LEFT:
                _orientation = Orientation.Rotate90;
                break;
              case BindingEdge.RIGHT:
                _orientation = Orientation.Flip90;
                break;
              case BindingEdge.TOP:
                _orientation = Orientation.Flip0;
                break;
              case BindingEdge.BOTTOM:
                _orientation = Orientation.Rotate0;
                break;
            }
          }
          else
          {
            switch (sheetSettings.BindingEdge)
            {
              case BindingEdge.LEFT:
                _orientation = Orientation.Rotate0;
                break;
              case BindingEdge.RIGHT:
                _orientation = Orientation.Flip180;
                break;
              case BindingEdge.TOP:
                _orientation = Orientation.Rotate90;
                break;
              case BindingEdge.BOTTOM:
                _orientation = Orientation.Flip270;
                break;
            }
          }
        }
        else if (!_deliversetSettings.SameUp.HasValue || _deliversetSettings.SameUp.Value.NumberOfPages == 1)
        {
          // This cloned print server logic leads to no-ops in pscopy
          bool orientateToAvoidRotation =
            _contentOrientation == ContentOrientation.Portrait &&
            sheetSettings.MediaFeedEdge == MediaFeedEdge.LongEdgeFed ||
            _contentOrientation == ContentOrientation.Landscape &&
            sheetSettings.MediaFeedEdge == MediaFeedEdge.ShortEdgeFed;
          // && binds tighter than ||, so the flag is true for portrait content fed long edge first
          // or landscape content fed short edge first; for example, portrait with ShortEdgeFed
          // gives Rotate0. Same-up with more than one page skips this branch and leaves the
          // orientation to the sheet-part supplier.
          _orientation = orientateToAvoidRotation ? Orientation.Rotate90 : Orientation.Rotate0;
        }
      };
    }

    internal OrientateActorSheetPartParametersSupplier CreateSheetPartParameterConverter()
    {
      return (SheetPart sheetPart) =>
      {
        // This runs only while the value is unset: after the first sheet part sets it, later sheet
        // parts of any size reuse it until the initialize supplier overwrites it.
        if (_orientation == null)
        {
          // This cloned print server logic leads to no-ops in pscopy
          bool orientateToAvoidRotation =
            _contentOrientation == ContentOrientation.Portrait &&
            sheetPart.Size.AsFeedEdge() == MediaFeedEdge.LongEdgeFed ||
            _contentOrientation == ContentOrientation.Landscape &&
            sheetPart.Size.AsFeedEdge() == MediaFeedEdge.ShortEdgeFed;

          _orientation = orientateToAvoidRotation ? Orientation.Rotate90 : Orientation.Rotate0;
        }

        return new OrientateActorSheetPartParameters(_orientation);
      };
    }

    internal OrientateActorOrderLinkParametersSupplier CreateOrderLinkParameterConverter()
    {
      return () =>
      {
        // The stack set is always empty here, so the order link carries no stack selection for
        // this actor.
        return new OrientateActorOrderLinkParameters(_orientation, new HashSet<string>());
      };
    }
  }
}
