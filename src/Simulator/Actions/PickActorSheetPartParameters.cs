/*
 * Immutable holder that pairs a media feed edge with a media description and a media source, all
 * three set once by the constructor.
 */
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    class PickActorSheetPartParameters
    {
        public MediaFeedEdge FeedEdge { get; }
        public MediaDescription MediaDescription { get; }
        public MediaSource MediaSource { get; }

        public PickActorSheetPartParameters(MediaFeedEdge feedEdge, MediaDescription mediaDescription, MediaSource mediaSource)
        {
            FeedEdge = feedEdge;
            MediaDescription = mediaDescription;
            MediaSource = mediaSource;
        }
    }
}
