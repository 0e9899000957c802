/*
 * Exposes a read-only parameter converter for each actor kind, from picking and punching through
 * cutting, folding, printing and orienting to page chimneys and projection. Pre-punched media has
 * a converter of its own next to punching.
 */
namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
	internal interface IActorConfigurator
	{
		PickActorParameterConverter Pick { get; }

		PunchActorParameterConverter Punch { get; }

		PrePunchedActorParameterConverter PrePunched { get; }

		StitchActorParameterConverter Stitch { get; }

		TrimActorParameterConverter Trim { get; }

		/// <summary>
		/// Cuts in each direction have separate converters.
		/// </summary>
		CutHorizontalActorParameterConverter CutHorizontal { get; }

		CutVerticalActorParameterConverter CutVertical { get; }

		FoldActorParameterConverter Fold { get; }

		SheetFoldActorParameterConverter SheetFold { get; }

		PrintActorParameterConverter Print { get; }

		OrientateSameUpFlippedActorParameterConverter OrientateSameUpFlipped { get; }

		OrientateFoldEdgeActorParameterConverter OrientateFoldEdge { get; }

		PageChimneyActorParameterConverter PageChimney { get; }

		ProjectActorParameterConverter Project { get; }
	}
}
