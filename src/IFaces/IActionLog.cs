/*
 * Declares one call per action kind, each taking a data object for that action. Orientation is the
 * exception: it takes the actor name, sheet part and transformation as separate arguments.
 */
using Ixvera.Dorronex.Sheela.Actions;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
    internal interface IActionLog
    {
        void ToPick(PickActorData data);
        void ToPrint(PrintActorData data);
        void ToFold(FoldActorData data);
        void ToSheetFold(SheetFoldActorData data);
        void ToStitch(StitchActorData data);
        void ToTrim(TrimActorData data);
		void ToProject(ToProjectData data);
		void ToReallyLeaf(ReallyLeafActorData data);
		void ToPlace(PlaceActorData data);
		void ToCut(CutActorData data);
		void ToOrientate(string actorName,
						 SheetPart sheetPart,
						 Transformation transformation);
		void ToPunch(PunchActorData data);
		void ToNumber(ToNumberData toNumberData);
	}
}
