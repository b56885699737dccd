namespace AbRegistryScanner
{
    using System;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Security.AccessControl;
    using System.Security.Principal;

    public class AbScannerUtils
    {
        /// <summary>
        /// Null, empty or whitespace input is returned unchanged. Otherwise every double quote is
        /// removed, so "\"C:\a b.exe\" /x" becomes "C:\a b.exe /x".
        /// </summary>
        public static string ReplaceQutationMarks(string path)
        {
            if (!string.IsNullOrWhiteSpace(path))
            {
                return path.Replace("\"", string.Empty);
            }
            return path;
        }

        public static bool IsValidFullPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            Uri result;
            if (Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out result))
            {
                // Only absolute file URIs pass, such as "C:\Windows\notepad.exe". Relative names
                // such as "notepad.exe" and http addresses fail.
                return result.IsAbsoluteUri && result.IsFile;
            }
            return false;
        }

        /// <summary>
        /// <param name="pathToCheck">the path to check if refer to an existing file</param>
        /// <returns>the full path of the existing file the pathToCheck refers to, null if there is none</returns>
        /// </summary>
        public static string IsFileExist(string pathToCheck)
        {
            // Checks in this order: the trimmed path as given; then with environment variables
            // expanded and quotes blanked; then each PATH folder, alone and with each PATHEXT
            // extension. The first hit is made absolute and returned.
            string fullFilenameWithPath = null;
            string preparedPath = pathToCheck.Trim();
            if (File.Exists(preparedPath))
            {
                fullFilenameWithPath = preparedPath;
            }

            // remove enviroment variable etc...
            else
            {

                // Quotes become spaces, and Trim removes only the ones at the ends.
                string expandedPath = Environment.ExpandEnvironmentVariables(preparedPath).Replace('"', ' ').Trim();
                if (File.Exists(expandedPath))
                {
                    fullFilenameWithPath = expandedPath;
                }
                else
                {
                    // Try to get the path var from the current process.
                    string pathToSearchIn = Environment.GetEnvironmentVariable("PATH");
                    string pathExtToSearchIn = Environment.GetEnvironmentVariable("PATHEXT");

                    // Splits on semicolons outside double quotes, because the lookahead needs an
                    // even number of quotes after the match. a;"b;c";d splits into a, "b;c" and d.
                    var regexSplitPath = new Regex(";(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");

                    var pathsToSearch = regexSplitPath.Split(pathToSearchIn);
                    var extensionsToSearch = regexSplitPath.Split(pathExtToSearchIn);
                    for (int i = 0; i < pathsToSearch.Length; i++)
                    {

                        string tmpPath = Path.Combine(pathsToSearch[i], preparedPath);
                        if (File.Exists(tmpPath))
                        {
                            fullFilenameWithPath = tmpPath;
                            break;
                        }

                        // Check for pathToCheck + extension.

                        for (int j = 0; j < extensionsToSearch.Length; j++)
                        {
                            if (File.Exists(tmpPath + extensionsToSearch[j]))
                            {
                                fullFilenameWithPath = tmpPath + extensionsToSearch[j];
                                // Setting both indices to their lengths ends both loops at once.
                                j = extensionsToSearch.Length;
                                i = pathsToSearch.Length;
                            }
                        }
                    }
                }
            }

            if (fullFilenameWithPath != null)
            {
                fullFilenameWithPath = Path.GetFullPath(fullFilenameWithPath);
            }

            return fullFilenameWithPath;
        }

        /// <summary>
        /// Will try to sort out the file and all parameters
        /// </summary>
        /// <param name="bufferToManage">file with path and parameters. if the file is not at the beginning of the string you have to format them with quotes.</param>
        /// <returns>An array with all information. The first value is always the full path to the file. All other values are the parameters.</returns>
        public static string[] CheckPath(string bufferToManage)
        {
            // Splits on spaces outside quotes, then grows a prefix one token at a time until
            // IsFileExist resolves it; the remaining tokens are parameters. "C:\Program
            // Files\App\app.exe /s" yields [full path, "/s"]. Returns null when no prefix
            // resolves.
            string preparedBufferToManage = bufferToManage.Trim();

            string[] retVal = null;

            var regexSplitPath = new Regex(" (?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
            var splittedString = regexSplitPath.Split(preparedBufferToManage);
            var matches = regexSplitPath.Matches(preparedBufferToManage);

            // Combine those strings, which are with spaces in quotas but after the firstindex of space.

            int tmpIndex = 0;
            for (int i = 0; i < splittedString.Length; i++)
            {
                string tmppath = splittedString[i];
                // Gives back the separator space that the split removed, so the prefixes rebuild
                // the original text. A token ending in a quote gets no space back.
                if (!(tmppath.EndsWith("\"")))
                {
                    if ((tmpIndex + tmppath.Length + 1) < preparedBufferToManage.Length)
                    {
                        if (preparedBufferToManage[tmpIndex + tmppath.Length] == ' ')
                        {
                            splittedString[i] = tmppath + " ";
                        }
                    }
                }
                tmpIndex += splittedString[i].Length;
            }

            var tmpString = new StringBuilder();
            for (int i = 0; i < splittedString.Length; i++)
            {
                tmpString.Append(splittedString[i]);

                var resultString = IsFileExist(tmpString.ToString());
                if (resultString != null)
                {
                    // Empty tokens from repeated spaces among the parameters are counted, so the
                    // result holds no blank parameters.
                    int numberOfEmptyStrings = 0;

                    for (int j = i + 1; j < splittedString.Length; j++)
                    {
                        splittedString[j] = splittedString[j].Trim();
                        if (string.IsNullOrEmpty(splittedString[j]))
                        {
                            numberOfEmptyStrings++;
                        }
                    }

                    // E.g. 5 tokens, file found at index 1, one empty token: 5 - 2 - 1 = 2
                    // parameters.
                    int length = splittedString.Length - (i + 1) - numberOfEmptyStrings;
                    retVal = new string[length + 1];
                    retVal[0] = resultString;

                    int tmpVal = 1;
                    for (int j = 0; j < (length + numberOfEmptyStrings); j++)
                    {
                        if (!( string.IsNullOrEmpty(splittedString[i + j + 1])))
                        {
                            retVal[tmpVal] = splittedString[i + j + 1];
                            tmpVal++;
                        }
                    }
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Applies the ROT13 substitution to the latin letters of the text.
        /// </summary>
        public static string Rot13(string text)
        {
            // Shifts letters by 13 within each half of the alphabet, so "Abc" becomes "Nop" and
            // applying it twice restores the text. Other characters are kept.
            var charArray = text.ToCharArray();
            for (int i = 0; i < charArray.Length; i++)
            {
                int tmpVal = charArray[i];

                if (tmpVal >= 'a' && tmpVal <= 'z')
                {
                    if (tmpVal > 'm')
                        tmpVal -= 13;
                    else
                        tmpVal += 13;
                }
                else if (tmpVal >= 'A' && tmpVal <= 'Z')
                {
                    if (tmpVal > 'M')
                        tmpVal -= 13;
                    else
                        tmpVal += 13;
                }
                charArray[i] = (char)tmpVal;
            }

            return new string(charArray);
        }
    }
}
