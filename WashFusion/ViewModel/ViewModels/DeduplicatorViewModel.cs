namespace WashFusion.ViewModel.ViewModels
{
    /// <summary>
    /// The duplicate finder of the older screens: the kinds of files it looks at.
    /// </summary>
    public class DeduplicatorViewModel
    {
        public static bool withImages;

        public static bool withDocuments;

        public static bool withAudioVideo;
    }
}
