/*
 * Keeps state that spans the deliversets of one job: the two covers, a page number counter, and a
 * reference sheet part size. The job's content orientation is derived from that size. The counter
 * and the reference size both start null and are filled in by the Update methods.
 */
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Objects
{
    public class JobSettings
    {
        public Cover FrontCover { get; }
        public Cover BackCover { get; }
        public PageNumberCounter PageNumberCounter { get; private set; }
        /// <summary>
        /// Null until a reference size is set; Landscape only when height is strictly less than
        /// width, so a square size counts as Portrait.
        /// </summary>
        public ContentOrientation? JobContentOrientation => ReferenceSheetPartSize != null ? ReferenceSheetPartSize.Height < ReferenceSheetPartSize.Width ? ContentOrientation.Landscape : ContentOrientation.Portrait : (ContentOrientation?) null;
        public Size ReferenceSheetPartSize { get; private set; }

        public JobSettings(Cover frontCover, Cover backCover)
        {
            FrontCover = frontCover;
            BackCover = backCover;
            PageNumberCounter = null;
            ReferenceSheetPartSize = null;
        }

        /// <summary>
        /// The first deliverset with page numbering must carry a starting number, else
        /// NotSupportedException is thrown. Later ones reset the counter only when they bring their
        /// own start; otherwise numbering continues. Deliversets without page numbering leave the
        /// counter as is.
        /// </summary>
        public void UpdatePageNumberCounter(DeliversetSettings deliversetSettings)
        {
            if (deliversetSettings.PageNumber != null)
            {
                if (PageNumberCounter == null)
                {
                    if (deliversetSettings.PageNumber.Value.StartingPageNumber == null)
                    {
                        throw new System.NotSupportedException("The First DeliverSet of a Job with PageNumbering must have a starting page number");
                    }
                    PageNumberCounter = new PageNumberCounter(deliversetSettings.PageNumber.Value.StartingPageNumber.Value);
                }
                else if (deliversetSettings.PageNumber.Value.StartingPageNumber != null)
                {
                    PageNumberCounter.Reset(deliversetSettings.PageNumber.Value.StartingPageNumber.Value);
                }
            }
        }
        /// <summary>
        /// The first call wins; later sizes are ignored.
        /// </summary>
        public void UpdateJobReferenceSheetPartSizeOnlyOnce(Size size)
        {
            if (ReferenceSheetPartSize == null)
            {
                ReferenceSheetPartSize = size;
            }
        }
    }

    public class PageNumberCounter
    {
        public int Value { get; private set; }

        public PageNumberCounter(int pageNumber)
        {
            Reset(pageNumber);
        }

        /// <summary>
        /// Post-increment: with Value 5 this returns 5 and leaves Value at 6.
        /// </summary>
        public int Inc()
        {
            return Value++;
        }

        public void Reset(int pageNumber)
        {
            Value = pageNumber;
        }
    }
}
