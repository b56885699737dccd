using AbRegistryScanner;

namespace WashAndGo.Api
{
    /// <summary>
    /// Shared registry scanner, initialised lazily on first access.
    /// </summary>
    class RegCleanerInstance
    {
        /// <summary>
        /// Gets the reg cleaner.
        /// </summary>
        public static AbScanner RegCleaner
        {
            get {
                // The initialised check is not locked, so two threads reaching it for the first
                // time can both call Init.
                if (!initialized)
                {
                    _scanner.Init("");
                    initialized = true;
                          }
                return _scanner;
            }
        }

        /// <summary>
        /// The REG Cleaner Instance Used by all search classes.
        /// </summary>
        private static AbScanner _scanner = new AbScanner();
        static bool initialized = false;
    }
}
