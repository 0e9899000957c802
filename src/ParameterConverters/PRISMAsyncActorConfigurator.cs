/*
 * Builds one parameter converter per actor from the job and deliverset settings and exposes each
 * through a get-only property. All converters are created together in the constructor, so every
 * caller of a given configurator reads the same instances. That includes the converters that cache
 * state between supplier calls, such as the two orientate converters.
 */
using Ixvera.Dorronex.Sheela.Actions;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
  internal class PRISMAsyncActorConfigurator : IActorConfigurator
  {
    // For now, my ownership of the responsibility to instantiate these converters and give them back as
    // properties is base on the assumption that each of these converters will eventually be
    // internal to objects that are responsible for conversion of model data into actor.parameters
    public PickActorParameterConverter Pick
    { get; }

    public PunchActorParameterConverter Punch
    { get; }
    public PrePunchedActorParameterConverter PrePunched
    { get; }

    public StitchActorParameterConverter Stitch { get; }

    public TrimActorParameterConverter Trim { get; }

    public CutHorizontalActorParameterConverter CutHorizontal { get; }
    public CutVerticalActorParameterConverter CutVertical
    { get; }
    public FoldActorParameterConverter Fold
    { get; }
    public SheetFoldActorParameterConverter SheetFold
    { get; }

    public PrintActorParameterConverter Print
    { get; }

    public OrientateSameUpFlippedActorParameterConverter OrientateSameUpFlipped
    { get; }
    public OrientateFoldEdgeActorParameterConverter OrientateFoldEdge
    { get; }
    public PageChimneyActorParameterConverter PageChimney
    { get; }
    public ProjectActorParameterConverter Project
    { get; }

    /// <summary>
    /// Pick needs no settings, PageChimney and Project also take the job settings, and every other
    /// converter takes only the deliverset settings; the same deliversetSettings reference is
    /// handed to each.
    /// </summary>
    public PRISMAsyncActorConfigurator(JobSettings jobSettings, DeliversetSettings deliversetSettings)
    {
      Pick = new PickActorParameterConverter();
      Punch = new PunchActorParameterConverter(deliversetSettings);
      PrePunched = new PrePunchedActorParameterConverter(deliversetSettings);
      Stitch = new StitchActorParameterConverter(deliversetSettings);
      Trim = new TrimActorParameterConverter(deliversetSettings);
      CutHorizontal = new CutHorizontalActorParameterConverter(deliversetSettings);
      CutVertical = new CutVerticalActorParameterConverter(deliversetSettings);
      Fold = new FoldActorParameterConverter(deliversetSettings);
      SheetFold = new SheetFoldActorParameterConverter(deliversetSettings);
      Print = new PrintActorParameterConverter(deliversetSettings);
      // These two keep the orientation they work out in their own fields, so their suppliers must
      // be driven through these same instances for the initialize result to reach the sheet-part
      // and order-link calls.
      OrientateSameUpFlipped = new OrientateSameUpFlippedActorParameterConverter(deliversetSettings);
      OrientateFoldEdge = new OrientateFoldEdgeActorParameterConverter(deliversetSettings);
      PageChimney = new PageChimneyActorParameterConverter(jobSettings, deliversetSettings);
      Project = new ProjectActorParameterConverter(jobSettings, deliversetSettings);
    }
  }
}
