/*
 * Groups placements into leaves and emits each leaf as two placements, front then back. The front
 * always carries page settings. The back is an empty placement without settings that may carry the
 * place function of the page printed on the reverse. A double-sided page is paired with the next
 * page when that page can share the leaf, and cover media from either side is applied to the
 * front's sheet settings.
 */
using System;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers
{
    internal class PlexityImposer : AbstractImposer
    {
        private static readonly ILogger _log = Logger.Instance;

        protected override bool ProducePlacements()
        {
            if (InputQueue.Count == 0)
            {
                return false;
            }

            Leaf leaf = null;

            var front = InputQueue.Peek();
            if (front.PageSettings.Content == null)
            {
                // A page without content gets a leaf of its own with a blank back.
                leaf = new Leaf(InputQueue.Dequeue(), Placement.Empty);
            }
            else if (front.PageSettings.Content.RequiredLeafSide == RequiredLeafSide.Back)
            {
                // A page required on the back side keeps its settings on a front that prints
                // nothing, while its place function moves to the back.
                front = InputQueue.Dequeue();
                leaf = new Leaf(
                    front.WithEmptyPlaceFunction(),
                    Placement.Empty.With(front.Place, front.IsEmpty));
            }
            else
            {
                var plexity = front.PageSettings.Content.Plexity;
                switch (plexity)
                {
                    case Plexity.SingleSided:
                        leaf = new Leaf(InputQueue.Dequeue(), Placement.Empty);
                        break;

                    case Plexity.DoubleSided:

                        // A double-sided page that is last in a finished input is printed alone.
                        if (InputQueue.Count == 1 && InputQueue.IsFinished)
                        {
                            leaf = new Leaf(InputQueue.Dequeue(), Placement.Empty);
                            break;
                        }

                        // With one page queued and the input not finished, leaf stays null and the
                        // page waits in the queue for a partner.
                        if (InputQueue.Count > 1)
                        {
                            var front2 = InputQueue.Dequeue();
                            var back = InputQueue.Peek();

                            var frontMediaDescription = front.PageSettings.SheetSettings.MediaDescription;
                            var backMediaDescription = back.PageSettings.SheetSettings.MediaDescription;
                            // The next page is not paired when it has no content, is single-sided,
                            // must be on a front, uses other media, starts a leaf, or is forced to
                            // the last leaf while this page is not. In those cases it stays queued
                            // for the next leaf.
                            if (back.PageSettings.Content == null ||
                                back.PageSettings.Content.Plexity == Plexity.SingleSided ||
                                back.PageSettings.Content.RequiredLeafSide == RequiredLeafSide.Front ||
                                frontMediaDescription != backMediaDescription ||
                                back.PageSettings.FirstPageOfLeaf ||
                                (front.ForceToLastLeaf == false && back.ForceToLastLeaf))
                            {
                                leaf = new Leaf(front2, Placement.Empty);
                                break;
                            }

                            back = InputQueue.Dequeue();
                            // The merged front takes the back page's leaf edge and either page's
                            // cover media, and the back runs the second page's place function.
                            front2 = MergeSettings(front, back);
                            leaf = new Leaf(front2, Placement.Empty.With(back.Place, back.IsEmpty));
                        }
                        break;
                }
            }

            if (leaf == null)
            {
                return false;
            }

            leaf = OverrideWithCoverMedia(leaf);

            leaf.ProduceTo(OutputQueue);
            return true;
        }

        private static Leaf OverrideWithCoverMedia(Leaf leaf)
        {
            var front = leaf.Front;
            var back = leaf.Back;
            // Front values win over back values. When cover media is set, the front's sheet
            // settings take that media description and a media source built from the origin and
            // the current page id.
            var coverMedia = front.CoverMedia ?? back.CoverMedia;
            var coverMediaOrigin = front.CoverMediaOrigin ?? back.CoverMediaOrigin;
            if (coverMedia != null)
            {
                front =
                    front.With(front.PageSettings.With(
                    front.PageSettings.SheetSettings
                        .WithMediaDescription(coverMedia)
                        .WithMediaSource(new MediaSource(coverMediaOrigin.Value, front.PageSettings.SheetSettings.MediaSource.PageId))));
            }

            return new Leaf(front, back);
        }

        private Placement MergeSettings(Placement frontPlacement, Placement backPlacement)
        {
            var frontPageSettings = frontPlacement.PageSettings;
            var backPageSettings = backPlacement.PageSettings;
            // Both pages need content because the leaf edge comes from the back page's content.
            if (frontPageSettings.Content == null ||
                backPageSettings.Content == null)
            {
                throw new InvalidOperationException("Cannot merge insert settings");
            }

            frontPageSettings = frontPageSettings.With(frontPageSettings.Content.WithLeafEdge(backPageSettings.Content.LeafEdge));

            var coverMedia = frontPlacement.CoverMedia ?? backPlacement.CoverMedia;
            var coverMediaOrigin = frontPlacement.CoverMediaOrigin ?? backPlacement.CoverMediaOrigin;

            return frontPlacement.WithCoverMedia(coverMedia, coverMediaOrigin).With(frontPageSettings);
        }

        internal class Leaf
        {
            public Placement Front { get; }
            public Placement Back { get; }
            /// <summary>
            /// A leaf requires both placements, with settings on the front and none on the back;
            /// the back takes the front's ForceToLastLeaf flag.
            /// </summary>
            public Leaf(Placement front, Placement back)
            {
                if (front == null || back == null)
                {
                    throw new InvalidOperationException("Front and back placement not present!");
                }

                if (front.PageSettings == null)
                {
                    throw new InvalidOperationException("Front placement should have settings!");
                }

                if (back.PageSettings != null)
                {
                    throw new InvalidOperationException("Back placement should not have settings!");
                }

                Front = front;
                Back = back.With(Front.ForceToLastLeaf);
            }

            public void ProduceTo(IPlacementOutputQueue queue)
            {
                _log.Trace2($"{Front.PageSettings.SheetSettings.MediaDescription.Color}, {Front.PageSettings.SheetSettings.MediaSource}, {Front.PageSettings.SheetSettings.MediaDescription.Color}");
                // Front is queued before back, so the output holds leaves as consecutive pairs.
                queue.Enqueue(Front);
                queue.Enqueue(Back);
            }
        }
    }
}
