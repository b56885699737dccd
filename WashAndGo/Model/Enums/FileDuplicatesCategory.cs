namespace WashAndGo.Model.Enums
{
    /// <summary>
    /// The kinds of files the duplicate finder compares, as the duplicate finder's view model
    /// switches them on (images, documents, audio and video). Each name is part of its translation
    /// key "WashAndGo.FindDuplicates.Category.&lt;name&gt;".
    /// </summary>
    public enum FileDuplicatesCategory
    {
        Images,
        Documents,
        AudioVideo
    }
}
