using System.Collections.Generic;

namespace WashAndGo.Dialog
{
    /// <summary>
    /// A path the search leaves out. The settings keep the list as XML.
    /// </summary>
    public class SearchException
    {
        public string Path { get; set; }

        /// <summary>
        /// The list a new installation starts with: nothing is left out.
        /// </summary>
        public static List<SearchException> FromStd()
        {
            return new List<SearchException>();
        }
    }
}
