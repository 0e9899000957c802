/*
 * Carries the fold line chosen for one sheet part, and a record that ToFold hands to the action
 * log after each fold, holding the actor name, those parameters, the input part and the parts it
 * produced.
 */
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    internal class FoldActorSheetPartParameters
    {
        public FoldActorSheetPartParameters(FoldLine foldLine)
        {
            FoldLine = foldLine;
        }

        public FoldLine FoldLine { get; }
    }

    internal class FoldActorData
    {
        public string ActorName { get; }
        public FoldActorSheetPartParameters FoldActorSheetPartParameters { get; }
        public SheetPart InSheetPart { get; }

        /// <summary>
        /// ToFold fills this with two entries: the top half first and the folded-under half second.
        /// </summary>
        public List<SheetPart> OutSheetParts { get; }

        public FoldActorData(string actorName, FoldActorSheetPartParameters foldActorSheetPartParameters, SheetPart inSheetPart, List<SheetPart> outSheetParts)
        {
            ActorName = actorName;
            FoldActorSheetPartParameters = foldActorSheetPartParameters;
            InSheetPart = inSheetPart;
            OutSheetParts = outSheetParts;
        }
    }
}
