/*
 * Turns the first and last pages of a job into front and back covers as placements move from the
 * input queue to the output queue. Each ProducePlacements call reads the cover settings from the
 * supplier. It emits at most one cover group: the front cover on the first set, and the back cover
 * once the last set's input is finished and at most two pages remain. It then forwards at most one
 * body page. The cover plexity decides which pages are kept or dropped, and flags on the instance
 * make sure each cover is emitted only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Utils;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers
{
    /// <summary>
    /// Holds the front and back cover settings and the media origin for each; a null cover switches
    /// that cover off, because both StillToDo checks test for null.
    /// </summary>
    internal class CoverImposerParameters
    {
        public Cover FrontCover { get; }
        public MediaOrigin FrontMediaOrigin { get; }
        public Cover BackCover { get; }
        public MediaOrigin BackMediaOrigin { get; }

        public CoverImposerParameters(Cover frontCover, MediaOrigin frontMediaOrigin, Cover backCover,
            MediaOrigin backMediaOrigin)
        {
            FrontCover = frontCover;
            FrontMediaOrigin = frontMediaOrigin;
            BackCover = backCover;
            BackMediaOrigin = backMediaOrigin;
        }
    }

    /**
     * Assumes that the output of this stage is the input of the next stage.
     * Remark not thread-safe !
     */
    internal class CoverImposer : AbstractImposer
    {
        /// <summary>
        /// Invoked again in ProducePlacements and in each StillToDo check, so the covers used are
        /// whatever it returns at that moment.
        /// </summary>
        private readonly CoverImposerParametersSupplier _supplier;
        /// <summary>
        /// Set only when the front cover step actually produced placements; if it produced none
        /// (TwoSided with a single page in an unfinished queue), it stays false and the next call
        /// tries again.
        /// </summary>
        private bool _frontCoverProcessed;
        private bool _backCoverProcessed;
        /// <summary>
        /// ProtoPlacement falls back to this when the queue is empty, which is how a Blank back
        /// cover still gets page settings after every remaining page was drained.
        /// </summary>
        private Placement _lastPlacementDequeued;
        public CoverImposer(CoverImposerParametersSupplier supplier)
        {
            _supplier = supplier;
        }

        protected override bool ProducePlacements()
        {
            if (InputQueue.Count == 0 && !BackCoverStillToDo())
            {
                return false;
            }

            var result = false;
            var parameters = _supplier();
            var newQueue = new List<Placement>();
            if (FrontCoverStillToDo())
            {
                newQueue = ProcessFrontCoverPlexity(parameters.FrontCover.CoverPlexity);
                // Index 0, because when the front cover step emits anything, the cover sheet is
                // the first placement of the group.
                newQueue = OverrideMediaSettings(newQueue, parameters.FrontCover, parameters.FrontMediaOrigin, 0);
                result = newQueue.Any();
                _frontCoverProcessed = result; // ensure that when the cover is empty, we discard it and the if above will only be evaluated once
            }
            else if (BackCoverStillToDo())
            {
                newQueue = ProcessBackPlexityCover(parameters.BackCover.CoverPlexity);
                // The media goes on the last placement, since a two-page back group can start with
                // a body page passed through unchanged; e.g. OneSided with two pages left gives
                // [body, cover], so index 1.
                newQueue = OverrideMediaSettings(newQueue, parameters.BackCover, parameters.BackMediaOrigin, newQueue.Count - 1);
                result = newQueue.Any();
                _backCoverProcessed = result;// ensure that when the cover is empty, we discard it and the if above will only be evaluated once
            }
            foreach (var placement in newQueue)
            {
                OutputQueue.Enqueue(placement);
            }

            // Body pages pass through one per call, always keeping the last two until the input
            // is finished and the back cover has taken them.
            if (InputQueue.Count > 2 ||  InputQueue.Count > 0 && InputQueue.IsFinished && !BackCoverStillToDo())
            {
                ProcessBody();
                result = true;
            }

            return result;
        }

        private bool FrontCoverStillToDo()
        {
            return _supplier().FrontCover != null && InputQueue.IsFirstSetOfJob && !_frontCoverProcessed;
        }

        private bool BackCoverStillToDo()
        {
            // Count <= 2 makes the back cover wait until body pass-through has left only the pages
            // it may consume.
            return  _supplier().BackCover != null && InputQueue.IsFinished && InputQueue.IsLastSetOfJob && !_backCoverProcessed && InputQueue.Count <= 2;
        }

        private Placement DequeuePlacement()
        {
            _lastPlacementDequeued = InputQueue.Dequeue();
            return _lastPlacementDequeued;
        }
        /// <summary>
        /// Peeks without dequeuing, so a Blank front cover leaves the copied page in the input,
        /// where it later passes as a body page.
        /// </summary>
        private Placement ProtoPlacement()
        {
            return InputQueue.Count > 0 ? InputQueue.Peek() : _lastPlacementDequeued;
        }
        private void ProcessBody()
        {
            OutputQueue.Enqueue(DequeuePlacement());
        }

        /// <summary>
        /// Only the TwoSided case can return an empty list, which happens when one page is queued
        /// and more may still come.
        /// </summary>
        private List<Placement> ProcessFrontCoverPlexity(CoverPlexity coverPlexity)
        {
            var result = new List<Placement>();
            switch (coverPlexity)
            {
                case CoverPlexity.OneSided:
                {
                    result.Add(OverridePlexitySettings(DequeuePlacement(), CoverPlexity.OneSided));

                    break;
                }

                case CoverPlexity.TwoSided:
                {
                    // A content page paired with an empty one becomes a single-sided sheet.
                    // Content then empty prints the first page one-sided, and empty then content
                    // prints the second face down; the empty page is dropped.
                    if (InputQueue.Count >= 2)
                    {
                        var placement = DequeuePlacement();
                        var placement2 = DequeuePlacement();

                        if (placement.PageSettings.Content != null && placement2.PageSettings.Content == null)
                        {
                            result.Add(OverridePlexitySettings(placement, CoverPlexity.OneSided));
                        }
                        else if (placement.PageSettings.Content == null && placement2.PageSettings.Content != null)
                        {
                            result.Add(OverridePlexitySettings(placement2, CoverPlexity.TwoSidedFaceDownInMedia));
                        }
                        else
                        {
                            result.Add(OverridePlexitySettings(placement, CoverPlexity.TwoSided));
                            // If both pages have content, or both are empty, the first page
                            // becomes the two-sided cover. The second page joins it only on the
                            // same media; otherwise it is emitted unchanged as a body page.
                            if (placement.PageSettings.SheetSettings.MediaDescription !=
                                placement2.PageSettings.SheetSettings.MediaDescription)
                            {
                                result.Add(placement2);
                            }
                            else
                            {
                                result.Add(OverridePlexitySettings(placement2, CoverPlexity.TwoSided));
                            }
                        }
                    }
                    else if (InputQueue.IsFinished && InputQueue.Count == 1)
                    {
                        result.Add(OverridePlexitySettings(DequeuePlacement(), CoverPlexity.TwoSided));
                    }

                    break;
                }

                case CoverPlexity.TwoSidedFaceDownInMedia:
                case CoverPlexity.TwoSidedRepetition:
                {
                    result.Add(OverridePlexitySettings(DequeuePlacement(), coverPlexity));
                    break;
                }
                case CoverPlexity.Blank:
                {
                    result.Add(OverridePlexitySettings(ProtoPlacement(), coverPlexity));
                    break;
                }
            }

            return result;
        }

        private List<Placement> ProcessBackPlexityCover(CoverPlexity coverPlexity)
        {
            var result = new List<Placement>();
            // Only a Blank back cover can be built from an empty queue, using the last dequeued
            // page as its pattern.
            if (InputQueue.Count == 0 && coverPlexity != CoverPlexity.Blank)
            {
                return result;
            }
            switch (coverPlexity)
            {
                case CoverPlexity.OneSided:
                case CoverPlexity.TwoSidedFaceDownInMedia:
                {
                    // With two trailing pages, the first passes through as a body page and only
                    // the last becomes the back cover.
                    if (InputQueue.Count == 2)
                    {
                        result.Add(DequeuePlacement());
                    }
                    result.Add(OverridePlexitySettingsForBackCover(DequeuePlacement(), coverPlexity));
                    break;
                }

                case CoverPlexity.TwoSided:
                {
                    var placement = DequeuePlacement();
                    Placement placement2 = InputQueue.Count > 0 ? DequeuePlacement() : null;

                    // Collapses the two pages the same way as the front cover does: one page is
                    // kept and the empty one is dropped.
                    if (placement.PageSettings.Content != null && placement2 != null && placement2.PageSettings.Content == null)
                    {
                        result.Add(OverridePlexitySettingsForBackCover(placement, CoverPlexity.OneSided));
                    }
                    else if (placement.PageSettings.Content == null && placement2 != null && placement2.PageSettings.Content != null)
                    {
                        result.Add(OverridePlexitySettingsForBackCover(placement2, CoverPlexity.TwoSidedFaceDownInMedia));
                    }
                    else if (placement2 != null && placement.PageSettings.SheetSettings.MediaDescription !=
                             placement2.PageSettings.SheetSettings.MediaDescription)
                    {
                        result.Add(placement);
                        result.Add(OverridePlexitySettingsForBackCover(placement2, coverPlexity));
                    }
                    else
                    {
                        result.Add(OverridePlexitySettingsForBackCover(placement, coverPlexity));
                        if (placement2 != null)
                        {
                            result.Add(OverridePlexitySettingsForBackCover(placement2, coverPlexity));
                        }
                    }
                    break;
                }

                case CoverPlexity.Blank:
                {
                    // Every remaining page passes through unchanged, then an empty back cover
                    // copied from the last of them is appended.
                    while (InputQueue.Count > 0)
                    {
                        result.Add(DequeuePlacement());
                    }

                    result.Add(OverridePlexitySettingsForBackCover(ProtoPlacement(), coverPlexity));
                    break;
                }
                case CoverPlexity.TwoSidedRepetition:
                {
                    throw new NotImplementedException();
                }
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Same plexity rewrite as the front cover, followed by With(true) on the placement, which
        /// front cover placements never receive.
        /// </summary>
        private static Placement OverridePlexitySettingsForBackCover(Placement placement,
            CoverPlexity coverPlexity)
        {
            return OverridePlexitySettings(placement, coverPlexity).With(true);
        }

        /// <summary>
        /// Blank replaces the placement with Placement.Empty but keeps the page settings, with the
        /// content forced to one-sided. TwoSidedRepetition leaves the content and the With(false)
        /// flag untouched, and a page without content only gets With(false).
        /// </summary>
        private static Placement OverridePlexitySettings(Placement placement, CoverPlexity coverPlexity)
        {
            var pageSettings = placement.PageSettings;
            var content = pageSettings.Content;
            var newSettings = pageSettings;
            if (content != null && coverPlexity != CoverPlexity.TwoSidedRepetition)
            {
                if (coverPlexity == CoverPlexity.Blank)
                {
                    placement = Placement.Empty;
                    content = content.WithPlexity(Plexity.OneSided, RequiredLeafSide.NoSpecificLeafSide);
                }
                else
                {
                    var plexity = coverPlexity.AsPlexity();
                    content = content.WithPlexity(plexity.Item1, plexity.Item2);
                }
            }

            if (coverPlexity != CoverPlexity.TwoSidedRepetition)
            {
                newSettings = newSettings.With(false);
            }

            newSettings = newSettings.With(content);
            return placement.With(newSettings);
        }

        /// <summary>
        /// The cover media is resized to the media size the page already had, so the cover keeps
        /// the document's sheet size. An empty list is returned as is, so the index -1 from the
        /// back cover path is never used.
        /// </summary>
        private static List<Placement> OverrideMediaSettings(List<Placement> placements, Cover coverSettings,
            MediaOrigin mediaOrigin, int index)
        {
            if (placements.Any())
            {
                var placement = placements[index];
                var pageSettings = placement.PageSettings;
                var mediaDescription =
                    coverSettings.CoverMedia.WithSize(pageSettings.SheetSettings.MediaDescription.Size);
                placements[index] = placement.WithCoverMedia(mediaDescription, mediaOrigin);
            }

            return placements;
        }
    }
}
