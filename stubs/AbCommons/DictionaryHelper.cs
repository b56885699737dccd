// Stand-in for the maker's AbCommons library (not in this tree): the command line as a dictionary.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AbCommons.Collections
{
    public static class DictionaryHelper
    {
        /// <summary>
        /// Switches stand alone and map to an empty value; any other "-name" or "/name" takes the
        /// next argument as its value unless that one starts a name itself. Names compare without case.
        /// </summary>
        public static Dictionary<string, string> CommandLineArgsToDictionary(string[] args, List<string> switches)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < args.Length; i++)
            {
                var arg = args[i];
                if (!switches.Contains(arg, StringComparer.OrdinalIgnoreCase) && IsName(arg) && i + 1 < args.Length && !IsName(args[i + 1]))
                    result[arg] = args[++i];
                else
                    result[arg] = string.Empty;
            }
            return result;
        }

        private static bool IsName(string arg) => arg.StartsWith("-") || arg.StartsWith("/");
    }
}
