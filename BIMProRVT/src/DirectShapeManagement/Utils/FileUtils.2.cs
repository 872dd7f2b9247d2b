/*
 * Strips characters the platform rejects in file names.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DirectShapeManagement.Utils
{
    public static class FileUtils
    {
        private static char[] fileNameInvalidCharacters;
        /// <summary>
        /// Fetched once on first use and then cached.
        /// </summary>
        private static char[] FileNameInvalidCharacters => fileNameInvalidCharacters ?? (fileNameInvalidCharacters = Path.GetInvalidFileNameChars());

        public static string RemoveInvalidCharactersFromFileName(string fileName)
        {
            // Matches runs of valid characters, including an empty run at each invalid one, and
            // joins them. For example, "a/b" yields "a", "", "b", "" and so returns "ab".
            string regexInvalidFileNamePattern = string.Format("[^{0}]*", Regex.Escape(new string(FileNameInvalidCharacters)));

            var matches = Regex.Matches(fileName, regexInvalidFileNamePattern);
            return string.Join("", matches.OfType<Match>());
        }
    }
}
