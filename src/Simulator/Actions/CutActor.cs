/*
 * Plain data holders for cutting. They hold the cut lines and direction for a sheet part, a
 * cut-line count for an order link, and a record tying an actor name and parameters to one input
 * part and its resulting parts. All values are set once in the constructors. Lists are stored as
 * passed, not copied, so later changes by the caller show through.
 */
namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    using System.Collections.Generic;
    using IFaces;
    using Objects;
    using Values;

    internal class CutActorSheetPartParameters
    {
        #region constructor/destructor

        public CutActorSheetPartParameters(List<Length> cutLines, Direction cuttingDirection)
        {
            CutLines = cutLines;
            CuttingDirection = cuttingDirection;
        }

        #endregion



        #region properties

        /// <summary>
        /// The same List instance the caller passed in, so it can still change after construction.
        /// </summary>
        public List<Length> CutLines { get; }
        public Direction CuttingDirection { get; }

        #endregion
    }

    internal class CutActorOrderLinkParameters
    {
        #region constructor/destructor

        public CutActorOrderLinkParameters(int numberOfCutLines)
        {
            NumberOfCutLines = numberOfCutLines;
        }

        #endregion



        #region properties

        /// <summary>
        /// A plain count, stored without any range check.
        /// </summary>
        public int NumberOfCutLines { get; }

        #endregion
    }

    internal class CutActorData
    {
        #region constructor/destructor

        public CutActorData(string actorName, CutActorSheetPartParameters cutActorSheetPartParameters,
            SheetPart inSheetPart, List<SheetPart> outSheetPart)
        {
            ActorName = actorName;
            CutActorSheetPartParameters = cutActorSheetPartParameters;
            InSheetPart = inSheetPart;
            // The input part is kept with the list of parts produced from it, so one record covers
            // a single cut.
            OutSheetPart = outSheetPart;
        }

        #endregion
        #region properties

        public string ActorName { get; }
        public CutActorSheetPartParameters CutActorSheetPartParameters { get; }
        public SheetPart InSheetPart { get; }
        public List<SheetPart> OutSheetPart { get; }

        #endregion
    }
}
