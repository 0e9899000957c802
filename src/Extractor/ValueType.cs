namespace Ixvera.Dorronex.Sheela.Lib.Extractor
{
    /// <summary>
    /// What an attribute or render instruction stands for. Validity is the page content: a face is
    /// printed when it carries content of a valid size. Zero is left to attributes that set no type,
    /// such as a leaf's, so that they never count as content.
    /// </summary>
    public enum ValueType
    {
        Content = 1,
        Validity = Content,
        PageNumber,
        Marker,
        ColorBarPart,
        InfoBarPart
    }

    public enum MarkCategory
    {
        FoldOrCut,
        StitchMarks,
        Guillotine,
        Perforating
    }

    public enum MarkPurpose
    {
        CropMarks,
        UserMarkType,
        Overlay
    }

    public struct MarkType
    {
        public MarkCategory MarkCategory { get; set; }
        public string MarkId { get; set; }
        public MarkPurpose MarkPurpose { get; set; }
    }
}
