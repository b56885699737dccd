// Stand-in for the LottieSharp animation library (not served here): the animation renderer is not here, so the view
// keeps the animation's settings and shows nothing.
using System.Windows.Controls;

namespace LottieSharp
{
    public enum RepeatMode
    {
        Restart,
        Reverse
    }

    public class LottieAnimationView : Control
    {
        /// <summary>
        /// The animation's JSON file.
        /// </summary>
        public string FileName { get; set; }

        public int RepeatCount { get; set; }

        public RepeatMode RepeatMode { get; set; }

        /// <summary>
        /// Starts the animation; without a renderer nothing is drawn.
        /// </summary>
        public void PlayAnimation()
        {
        }
    }
}
