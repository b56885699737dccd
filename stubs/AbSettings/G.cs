// Stand-in for the maker's AbSettings library (not in this tree): the application's name, its store of values and its log.
using System;
using System.IO;
using System.Reflection;

namespace AbSettings
{
    public static class G
    {
        public static class S
        {
            public static string AppName { get; set; } = Assembly.GetEntryAssembly()?.GetName().Name;

            /// <summary>
            /// The application's folder under the local application data; the store and the log live there.
            /// </summary>
            public static string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName);
        }

        public static Store Store { get; } = new Store();

        /// <summary>
        /// The texts come from their DefaultValue attributes only, so the language never changes.
        /// </summary>
        public static event EventHandler CurrentLanguageChanged { add { } remove { } }

        private static readonly object LogLock = new object();

        public static void log(string message)
        {
            lock (LogLock)
            {
                Directory.CreateDirectory(S.DataFolder);
                File.AppendAllText(Path.Combine(S.DataFolder, "AbSettings.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}{Environment.NewLine}");
            }
        }
    }
}
