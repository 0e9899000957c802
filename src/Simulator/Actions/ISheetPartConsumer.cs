/*
 * Lets a consumer be handed the input location it reads sheet parts from.
 */
using Ixvera.Dorronex.Sheela.Lib.IFaces;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    internal interface ISheetPartConsumer
    {
        void SetInputLocation(IInputLocation inputLocation);
    }
}
