/*
 * Strips from a file name every character the platform forbids in file names. The pattern matches
 * runs of allowed characters, and joining those runs drops everything else.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DirectShapeManagement.Utils
{
	public static class FileUtils
	{
		private static char[] fileNameInvalidCharacters;
		
		private static char[] FileNameInvalidCharacters =>
			fileNameInvalidCharacters ?? (fileNameInvalidCharacters = Path.GetInvalidFileNameChars());

		public static string RemoveInvalidCharactersFromFileName(string fileName)
		{
			var excludedChars = $"[^{Regex.Escape(new string(FileNameInvalidCharacters))}]*";
			MatchCollection matches = Regex.Matches(fileName, excludedChars);
			return string.Join("", matches.OfType<Match>());
		}
	}
}
