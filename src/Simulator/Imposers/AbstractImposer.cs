/*
 * Base for pipeline stages that move placements from an input queue to an output queue. Finish
 * first drains pending input through ProducePlacements, then finishes the output queue.
 */
using Ixvera.Dorronex.Sheela.Lib.IFaces;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers
{
    internal abstract class AbstractImposer : IPlacementProducer, IPlacementConsumer
    {
        public IPlacementOutputQueue OutputQueue { get; set; }
        public IPlacementInputQueue InputQueue { get; set; }

        public void Start(bool firstSetOfJob)
        {
            OutputQueue.Start(firstSetOfJob);
        }

        public virtual void Finish(bool lastSetOfJob)
        {
            NewPlacementsAvailable();
            OutputQueue.Finish(lastSetOfJob);
        }

        public void NewPlacementsAvailable()
        {
            // The loop body is empty: each ProducePlacements call does one step and returns false
            // to stop the loop.
            do
            {
            } while (ProducePlacements());
        }

        protected abstract bool ProducePlacements();
    }
}
