/*
 * Decides, for a two-up same-up layout that is not single, one flip or rotation and which stack it
 * applies to, and exposes both through supplier delegates that share the Orientation property and
 * _stacksToOrientate. The initialize supplier sets them on its first enabled call and returns
 * early on every later one. The sheet-part and order-link suppliers only read them, so they depend
 * on initialization having run first.
 */
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
  internal class OrientateSameUpFlippedActorParameterConverter
  {
    private readonly DeliversetSettings _deliversetSettings;
    private Orientation Orientation
    { get; set; }
    private HashSet<string> _stacksToOrientate;

    public OrientateSameUpFlippedActorParameterConverter(DeliversetSettings deliversetSettings)
    {
      _deliversetSettings = deliversetSettings;
    }

    public bool Enabled()
    {
      // Both conditions must hold: NumberOfPages must be exactly 2, where a missing SameUp gives
      // null, which is not 2, and the layout must differ from single.
      return _deliversetSettings.SameUp?.NumberOfPages == 2 &&
             _deliversetSettings.SameUp?.Same2UpLayout != Same2UpLayout.single;
    }

    private void SetStackToOrientate(Same2UpLayout? stackToRotate)
    {
      // left_slash_right selects Stack.1 and right_slash_left selects Stack.2; null or any other
      // layout gives an empty set.
      if (stackToRotate == Same2UpLayout.left_slash_right)
      {
        _stacksToOrientate = new HashSet<string> { "Stack.1" };
      }
      else if (stackToRotate == Same2UpLayout.right_slash_left)
      {
        _stacksToOrientate = new HashSet<string> { "Stack.2" };
      }
      else
      {
        _stacksToOrientate = new HashSet<string>();
      }
    }

    /// <summary>
    /// Swaps the two directional layouts; anything else, including null, is returned as it is.
    /// </summary>
    private static Same2UpLayout? TheOtherStack(Same2UpLayout? stackToRotate)
    {
      switch (stackToRotate)
      {
        case Same2UpLayout.left_slash_right:
          return Same2UpLayout.right_slash_left;
        case Same2UpLayout.right_slash_left:
          return Same2UpLayout.left_slash_right;
      }
      return stackToRotate;
    }

    public OrientateActorInitializeParametersSupplier InitializeParametersSupplier()
    {
      return settings =>
      {
        if (!Enabled())
        {
          return;
        }

        if (Orientation != null)
        {
          return;
        }

        if (_deliversetSettings.LayoutBooklet.HasValue)
        {
          if (settings.MediaFeedEdge == MediaFeedEdge.LongEdgeFed)
          {
            Orientation = Orientation.Flip0;
            SetStackToOrientate(_deliversetSettings.SameUp?.Same2UpLayout);
          }
          else
          {
            // Short-edge-fed booklets flip by 180 and target the opposite stack, so
            // left_slash_right ends up orientating Stack.2.
            Orientation = Orientation.Flip180;
            SetStackToOrientate(TheOtherStack(_deliversetSettings.SameUp?.Same2UpLayout));
          }
        }
        else
        {
          Orientation = Orientation.Rotate180;
          SetStackToOrientate(_deliversetSettings.SameUp?.Same2UpLayout);
        }
      };
    }

    public OrientateActorSheetPartParametersSupplier CreateSheetPartParameterConverter()
    {
      return sheetPart =>
      {
        // The actual odering of stacks should not matter here
        return new OrientateActorSheetPartParameters(Orientation);
      };
    }

    internal OrientateActorOrderLinkParametersSupplier CreateOrderLinkParameterConverter()
    {
      return () =>
      {
        // _stacksToOrientate stays null until the initialize supplier has run while enabled.
        return new OrientateActorOrderLinkParameters(Orientation, _stacksToOrientate);
      };
    }
  }
}
