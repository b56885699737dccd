/*
 * Holds one shared IAbLog reference that any caller can set or read.
 */
using AbLog.Commons.Interfaces;

namespace AbLogHelper
{
    public class AbLogInstance
    {
        /// <summary>
        /// Stays null until assigned; each assignment replaces the previous logger.
        /// </summary>
        public static IAbLog Instance { get; set; }
    }
}
