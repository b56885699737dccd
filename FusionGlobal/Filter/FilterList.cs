namespace FusionGlobal.Filter
{
    /// <summary>
    /// Extensions (without the dot) of the media and document file types.
    /// </summary>
    public static class FilterList
    {
        /// <summary>
        /// All entries are lowercase, so a lookup must lowercase the extension or ignore case.
        /// </summary>
        public static readonly string[] AUDIOS_VIDEOS =
        {
            "mp3", "wav", "wma", "aac", "m4a", "flac", "ogg",
            "mp4", "m4v", "avi", "mkv", "mov", "wmv", "mpg", "mpeg", "flv", "webm"
        };

        public static readonly string[] IMAGES =
        {
            "jpg", "jpeg", "png", "gif", "bmp", "tif", "tiff", "heic", "webp", "raw", "cr2", "nef"
        };

        public static readonly string[] DOCUMENTS =
        {
            "pdf", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "odt", "ods", "odp", "rtf", "txt", "csv"
        };
    }
}
