/*
 * Connects one placement producer to one IPlacementConsumer: Enqueue stores a placement and
 * notifies the consumer, while Start and Finish pass the set's first and last flags on to it.
 * Placements set aside by PeekAndTag wait in a second queue, which Dequeue and Peek drain before
 * the main one, so tagged items come out first and in their original order.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvera.Dorronex.Sheela.Lib.IFaces;

namespace Ixvera.Dorronex.Sheela.Lib
{
    internal class PlacementQueue : IPlacementInputQueue, IPlacementOutputQueue
    {
        private readonly IPlacementConsumer _placementConsumer;

        private bool _finished;
        private bool _firstSetOfJob = true;
        private bool _lastSetOfJob;
        private int _dequeuedPlacements;

        readonly Queue<Placement> _placementQueue = new Queue<Placement>();
        readonly Queue<Placement> _taggedPlacements = new Queue<Placement>();

        public PlacementQueue(IPlacementConsumer placementConsumer)
        {
            _placementConsumer = placementConsumer;
        }

        /// <summary>
        /// Count includes tagged placements, so Dequeue(n) keeps pulling from the tagged queue even
        /// when the main queue is empty.
        /// </summary>
        public int Count => _placementQueue.Count + _taggedPlacements.Count;

        public int DequeuedPlacements => _dequeuedPlacements;

        public bool IsFinished => _finished;

        public bool IsFirstSetOfJob => _firstSetOfJob;

        public bool IsLastSetOfJob
        {
            get
            {
                // Whether this was the last set is only known once Finish has run, so reading it
                // earlier throws.
                if (!_finished)
                {
                    throw new System.InvalidOperationException("Not finished yet cannot call IsLastSetOfJob");
                }

                return _lastSetOfJob;
            }
        }

        public Placement Dequeue()
        {
            // Tagged placements are served first; with both queues empty the main queue's Dequeue
            // throws InvalidOperationException.
            var result = (_taggedPlacements.Count() > 0) ? _taggedPlacements.Dequeue() : _placementQueue.Dequeue();
            _dequeuedPlacements++;

            return result;
        }

        public IEnumerable<Placement> Dequeue(int n)
        {
            var result = new List<Placement>();
            // Returns fewer than n items when the queues run out, and an empty list when n is zero
            // or negative.
            while (n > 0 && Count > 0)
            {
                n--;
                result.Add(Dequeue());
            }

            return result;
        }

        public Placement PeekAndTag(int n)
        {
            // Returns the head of the main queue, throwing if it is empty, then moves up to n
            // items from it into the tagged queue; for example, with 5 waiting and n = 3, three
            // are tagged and two stay.
            var result = _placementQueue.Peek();
            while (n > 0 && _placementQueue.Count > 0)
            {
                n--;
                _taggedPlacements.Enqueue(_placementQueue.Dequeue());
            }

            return result;
        }

        public Placement Peek()
        {
            return (_taggedPlacements.Count() > 0) ? _taggedPlacements.Peek() : _placementQueue.Peek();
        }

        public void Start(bool firstSetOfJob)
        {
            _firstSetOfJob = firstSetOfJob;
            _placementConsumer.Start(firstSetOfJob);
        }

        public void Enqueue(Placement placement)
        {
            _placementQueue.Enqueue(placement);
            _placementConsumer.NewPlacementsAvailable();
        }

        public void Finish(bool lastSetOfJob)
        {
            _finished = true;
            _lastSetOfJob = lastSetOfJob;
            _placementConsumer.Finish(lastSetOfJob);
        }
    }
}
