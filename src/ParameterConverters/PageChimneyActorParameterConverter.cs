/*
 * Chooses, from delivery-set and job settings, which box of a page content is used for alignment
 * and for margin erasing, and how front and back covers are handed to the cover imposer. Each
 * supplier wraps a lambda that reads the settings when it runs, not when it is created.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
    public class PageChimneyActorParameterConverter
    {
        private readonly JobSettings _jobSettings;
        private readonly DeliversetSettings _deliversetSettings;

        public PageChimneyActorParameterConverter(JobSettings jobSettings, DeliversetSettings deliversetSettings)
        {
            _jobSettings = jobSettings;
            _deliversetSettings = deliversetSettings;
        }

        public PageChimneyAlignmentBoxSupplier CreateAlignmentBoxSupplier()
        {
            // Precedence: multiple-up with more than one page uses the full content rectangle even
            // when trimming or booklet is set. Otherwise, trimming or booklet uses the trim box,
            // and failing both the content rectangle is used.
            return new PageChimneyAlignmentBoxSupplier(content =>
            {
                if (HasLayoutMultipleUp())
                {
                    return content.ContentSize.AsRectangle();
                }
                else if (HasTrimming() || IsBooklet())
                {
                    return content.TrimBox;
                }
                else
                {
                    return content.ContentSize.AsRectangle();
                }
            });
        }

        private bool HasTrimming()
        {
            return _deliversetSettings.Trimming != null;
        }

        private bool IsBooklet()
        {
            return _deliversetSettings.LayoutBooklet != null;
        }

        private bool HasLayoutMultipleUp()
        {
            // A missing MultipleUp, or one with a single page, counts as not multiple-up.
            if (_deliversetSettings.MultipleUp != null)
            {
                return _deliversetSettings.MultipleUp.Value.NumberOfPages > 1;
            }

            return false;
        }

        public PageChimneyMarginEraseBoxSupplier CreateMarginEraseBoxSupplier()
        {
            return new PageChimneyMarginEraseBoxSupplier(content =>
                    content.MarginEraseBox
                );
        }

        internal CoverImposerParametersSupplier CreateCoverParameterSupplier()
        {
            return new CoverImposerParametersSupplier(() =>
            {
                // In a booklet with only a back cover, that cover's media is also used as a
                // double-sided front cover taken from the back origin. In every other case the
                // covers pass through as set, and the front cover may be null.
                if (_deliversetSettings.LayoutBooklet != null && _jobSettings.FrontCover == null &&
                    _jobSettings.BackCover != null)
                {
                    return new CoverImposerParameters(new Cover(CoverPlexity.Double, _jobSettings.BackCover.CoverMedia),
                        MediaOrigin.Back, _jobSettings.BackCover, MediaOrigin.Back);
                }

                return new CoverImposerParameters(_jobSettings.FrontCover, MediaOrigin.Front, _jobSettings.BackCover,
                    MediaOrigin.Back);
            });
        }
    }
}
