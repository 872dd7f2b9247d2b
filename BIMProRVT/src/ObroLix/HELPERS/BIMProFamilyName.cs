/*
 * Builds and parses the display names of family types, which join their parts with a colon and a
 * space, and maps a title block size to the names of sheet families. The three-part GetFullName
 * delegates to the two-part overload, and GetSplitName reverses the two-part form. The two size
 * mappings use the same size strings and the same 11x17 fallback, and differ only in their prefix.
 * Two static sets of family names are also exposed for lookups.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Sheets;

namespace ObroLix.HELPERS
{
   internal static class BIMProFamilyName
    {
        public static HashSet<string> BIMProFamilies { get; } = BradeLia.Common.Constants.BIMProFamilies.AllFamilies;


        public static string GetFullName(string categoryName, string familyName, string symbolName)
        {
            // The category comes first, so Pipe, Elbow and 90 give "Pipe: Elbow: 90".
            return categoryName + @": " + GetFullName(familyName, symbolName);
        }

        public static string GetFullName(string familyName, string symbolName)
        {
            return familyName + @": " + symbolName;
        }

        public static void GetSplitName(string fullName, out string familyName, out string symbolName)
        {
            // Splits at the first ": " only, so "Elbow: 90" gives Elbow and 90, while "Pipe:
            // Elbow: 90" gives Pipe and "Elbow: 90". With no separator, IndexOf returns -1 and
            // Substring throws.
            int index = fullName.IndexOf(@": ");
            familyName = fullName.Substring(0, index);
            // The index + 2 skips the two separator characters, and the length argument takes the
            // rest of the string.
            symbolName = fullName.Substring(index + 2, fullName.Length - (index + 2));
        }

        public static string GetTitleblockName(TitleBlockSize eTitleblockSize)
        {
            string titleBlockSize = string.Empty;

            switch (eTitleblockSize)
            {
                case TitleBlockSize.EightByEleven:
                    titleBlockSize = @"8x11";
                    break;
                case TitleBlockSize.ElevenBySeventeen:
                    titleBlockSize = @"11x17";
                    break;
                case TitleBlockSize.EighteenByTwentyfour:
                    titleBlockSize = @"18x24";
                    break;
                case TitleBlockSize.TwentyfourByThirtysix:
                    titleBlockSize = @"24x36";
                    break;
                case TitleBlockSize.ThirtyByFourtytwo:
                    titleBlockSize = @"30x42";
                    break;
                case TitleBlockSize.ThirtySixByFourtyEight:
                    titleBlockSize = @"36x48";
                    break;
                // Any size not listed above falls back to the 11x17 sheet.
                default:
                    titleBlockSize = @"11x17";
                    break;
            }

            // ElevenBySeventeen gives FabPro_CutSheet_11x17.
            return @"FabPro_CutSheet_" + titleBlockSize;
        }

        public static string GetSpoolDataName(TitleBlockSize eTitleblockSize)
        {
            string titleBlockSize = string.Empty;

            switch (eTitleblockSize)
            {
                case TitleBlockSize.EightByEleven:
                    titleBlockSize = @"8x11";
                    break;
                case TitleBlockSize.ElevenBySeventeen:
                    titleBlockSize = @"11x17";
                    break;
                case TitleBlockSize.EighteenByTwentyfour:
                    titleBlockSize = @"18x24";
                    break;
                case TitleBlockSize.TwentyfourByThirtysix:
                    titleBlockSize = @"24x36";
                    break;
                case TitleBlockSize.ThirtyByFourtytwo:
                    titleBlockSize = @"30x42";
                    break;
                case TitleBlockSize.ThirtySixByFourtyEight:
                    titleBlockSize = "36x48";
                    break;
                default:
                    titleBlockSize = @"11x17";
                    break;
            }


            // Uses the same size table as GetTitleblockName with a different prefix, so
            // TwentyfourByThirtysix gives FabPro_SpoolData_24x36.
            return @"FabPro_SpoolData_" + titleBlockSize;
        }



        public static HashSet<string> InsertedDimensionHelperFamilies = new HashSet<string>() { @"FabPro_ReferencePoint", @"FabPro_Box" };
    }
}
