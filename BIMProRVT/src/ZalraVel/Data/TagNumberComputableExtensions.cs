/*
 * Assigns tag strings to sequences of taggable items, either as running integers or as letter
 * tags, and can give data-equivalent items a shared tag. Both SetTagNumbers overloads number items
 * in enumeration order, so any ordering from GetSorted sets which item gets which tag. When tags
 * are merged, each item is checked against the items already handled through IsDataEquivalentTo,
 * which compares type-specific fields with IsValueEquivalentTo. ConvertAlphaTagToNumber turns a
 * letter tag back into its number.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.OpenXML.Spreadsheets;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalraVel.Data
{
    internal static class TagNumberComputableExtensions
    {
        /// <summary>
        /// Hands out tags from startNumber upward and reports in endNumber the next unused number.
        /// For example, start 1 with items A, B, A2 where A2 matches A: without concatenate they
        /// get "1", "2", "3" and endNumber is 4; with concatenate they get "1", "2", "1" and
        /// endNumber is 3.
        /// </summary>
        internal static void SetTagNumbers(this IEnumerable<ITagNumberComputable> objects, int startNumber, out int endNumber, bool concatenate = false)
        {
            var tagNumber = startNumber;
            if (concatenate)
            {
                var handledObjects = new List<ITagNumberComputable>();
                foreach (var _object in objects)
                {
                    // The first item has nothing to match against, so it always takes a fresh
                    // number.
                    if (handledObjects.Count == 0)
                    {
                        _object.TagNumber = tagNumber.ToString();
                        tagNumber++;
                        handledObjects.Add(_object);
                    }
                    else
                    {
                        // Except drops the current item from the candidates so an item listed
                        // twice cannot match itself. The search is linear over every handled item,
                        // and the earliest equivalent item wins.
                        ITagNumberComputable other = handledObjects.Except(new List<ITagNumberComputable> { _object }).FirstOrDefault(p => p.IsDataEquivalentTo(_object));
                        if (other != null)
                        {
                            // The matched item's tag string is reused as is, and the counter does
                            // not advance.
                            _object.TagNumber = other.TagNumber;
                        }
                        else
                        {
                            _object.TagNumber = tagNumber.ToString();
                            tagNumber++;
                        }
                        // Matched items are also recorded; since they carry the same tag as their
                        // match, later lookups give the same result either way.
                        handledObjects.Add(_object);
                    }
                }
            }
            else
            {
                foreach (var _object in objects)
                {
                    _object.TagNumber = tagNumber.ToString();
                    tagNumber++;
                }
            }
            // Equals startNumber when the sequence is empty.
            endNumber = tagNumber;
        }

        /// <summary>
        /// Unlike the other overload, this one never merges equivalent items and does not report
        /// the next number. Any exception is logged and swallowed, so items tagged before the
        /// failure keep their new tags and the rest keep their old ones.
        /// </summary>
        internal static void SetTagNumbers(this IEnumerable<ITagNumberComputable> joints, bool alphabeticalTags, int startNumber)
        {
            var tagNumber = startNumber;
            try
            {
                foreach (var joint in joints)
                {
                    if (alphabeticalTags)
                    {
                        // Maps 1 to A through 26 to Z; after that leading letters are prefixed
                        // as spreadsheet column names, the reverse of ConvertAlphaTagToNumber,
                        // e.g. 28 gives "AB" and 53 gives "BA". Start numbers below 1 give
                        // characters before 'A'.
                        var c = (char)((tagNumber - 1) % 26 + 65);
                        var cCount = (tagNumber - 1) / 26;
                        joint.TagNumber = $"{ExcelHelpers.GetColumnName(cCount)}{c.ToString()}";
                    }
                    else
                    {
                        joint.TagNumber = tagNumber.ToString();
                    }
                    // The counter advances once per item in both modes.
                    tagNumber++;
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }


        /// <summary>
        ///     Helper to convert a alphabetic Revit tag to a number.
        /// </summary>
        /// <param name="_numberString">The tag to convert</param>
        internal static int ConvertAlphaTagToNumber(this string _numberString)
        {
            var number = 0;
            var numberList = new List<int>();
            var trimmedString = _numberString.Trim(); // Cut off spaces in the beginning and end.
            //convert letters to number
            for (var i = 0; i < trimmedString.Length; i++)
            {
                // Each character maps to its code minus 64, so 'A' gives 1 and 'Z' gives 26.
                // Lowercase letters, digits or inner spaces are not rejected and give values
                // outside 1 to 26.
                var calculatedNumber = Convert.ToInt32(trimmedString[i]) - 65 + 1;
                numberList.Add(calculatedNumber);
            }
            // Tags longer than three letters return 0, the same value as an empty tag.
            if (numberList.Count > 3)
            {
                return number;
            }
            // Add up the numbers to return an integer
            int num;
            if (numberList.Count == 3)
            {
                // Base-26 place values with A as 1, e.g. "ABC" gives 676*1 + 26*2 + 3 = 731.
                num = 676 * numberList[0] + 26 * numberList[1] + numberList[2];
            }
            else if (numberList.Count == 2)
            {
                // E.g. "AB" gives 26*1 + 2 = 28.
                num = 26 * numberList[0] + numberList[1];
            }
            else
            {
                // An empty or all-space tag gives 0.
                num = numberList.Count == 1 ? numberList[0] : 0;
            }
            number = num;
            return number;
        }


        /// <summary>
        /// Sorts only when sortBom is set and the option is alphabetical or by size; any other case
        /// returns the input in its original order. OrderBy is deferred and stable, so ties keep
        /// input order, and Size is ordered as text, so "10" comes before "2".
        /// </summary>
        internal static IEnumerable<ITagNumberComputable> GetSorted(this IEnumerable<ITagNumberComputable> materials, bool sortBom, BomSortingOptions sortOrder)
        {
            IEnumerable<ITagNumberComputable> tagNumberComputables = materials;
            if (sortBom && sortOrder == BomSortingOptions.Alphabetically)
            {
                tagNumberComputables = materials.OrderBy(p => p.Description);
            }
            else if (sortBom && sortOrder == BomSortingOptions.BySize)
            {
                tagNumberComputables = materials.OrderBy(p => p.Size);
            }
            return tagNumberComputables;
        }

        /// <summary>
        /// Only two items of the same object type among Cut, HangerCut, Joint, Material and Hanger
        /// can be equivalent; mixed or other types give false. Weights are compared after
        /// two-decimal "N2" formatting, so 1.004 and 1.001 both become "1.00" and match. A missing
        /// weight becomes an empty string, so it never matches a weight of zero.
        /// </summary>
        internal static bool IsDataEquivalentTo(this ITagNumberComputable tagNumberComputable, ITagNumberComputable other)
        {
            var isEquivalent = false;
            if (other == null)
            {
                return isEquivalent;
            }
            var weight = tagNumberComputable.Weight == null ? string.Empty : tagNumberComputable.Weight?.ToString("N2");
            var otherWeight = other.Weight == null ? string.Empty : other.Weight?.ToString("N2");
            // Cuts must also agree on both end preparations.
            if (tagNumberComputable.ObjectType == ObjectType.Cut && other.ObjectType == ObjectType.Cut)
            {
                isEquivalent = IsValueEquivalentTo(tagNumberComputable.Description, other?.Description) &&
                               IsValueEquivalentTo(tagNumberComputable.MaterialName, other?.MaterialName) &&
                               IsValueEquivalentTo(tagNumberComputable.Size, other?.Size) && IsValueEquivalentTo(weight, otherWeight)
                               && IsValueEquivalentTo(tagNumberComputable.EndPrep1, other?.EndPrep1) && IsValueEquivalentTo(tagNumberComputable.EndPrep2, other?.EndPrep2);
            }
            else if ((tagNumberComputable.ObjectType == ObjectType.HangerCut && other.ObjectType == ObjectType.HangerCut) ||
                     (tagNumberComputable.ObjectType == ObjectType.Joint && other.ObjectType == ObjectType.Joint) ||
                     (tagNumberComputable.ObjectType == ObjectType.Material && other.ObjectType == ObjectType.Material))
            {
                isEquivalent = IsValueEquivalentTo(tagNumberComputable.Description, other?.Description) &&
                               IsValueEquivalentTo(tagNumberComputable.MaterialName, other?.MaterialName) &&
                               IsValueEquivalentTo(tagNumberComputable.Size, other?.Size) && IsValueEquivalentTo(weight, otherWeight);
            }
            else if (tagNumberComputable.ObjectType == ObjectType.Hanger && other.ObjectType == ObjectType.Hanger)
            {
                // Rod size and lengths are compared as six-decimal "F6" text, so differences that
                // round away match. A missing value stays null and matches only another missing
                // value.
                isEquivalent = IsValueEquivalentTo(tagNumberComputable.Description, other?.Description) &&
                               IsValueEquivalentTo(tagNumberComputable.MaterialName, other?.MaterialName) &&
                               IsValueEquivalentTo(tagNumberComputable.Size, other?.Size) && IsValueEquivalentTo(weight, otherWeight) &&
                               IsValueEquivalentTo(tagNumberComputable.HangerRodSize == null ? null : tagNumberComputable.HangerRodSize?.ToString("F6"), other?.HangerRodSize == null ? null : other?.HangerRodSize?.ToString("F6")) &&
                               IsValueEquivalentTo(tagNumberComputable.HangerRodLength1 == null ? null : tagNumberComputable.HangerRodLength1?.ToString("F6"), other?.HangerRodLength1 == null ? null : other?.HangerRodLength1?.ToString("F6")) &&
                               IsValueEquivalentTo(tagNumberComputable.HangerRodLength2 == null ? null : tagNumberComputable.HangerRodLength2?.ToString("F6"), other?.HangerRodLength2 == null ? null : other?.HangerRodLength2?.ToString("F6"));
            }
            return isEquivalent;
        }

        internal static bool IsValueEquivalentTo(string value, string otherValue)
        {
            // Null matches only null, so an empty string and null differ. Otherwise comparison
            // ignores case, e.g. "Steel" matches "STEEL".
            return (value == null && otherValue == null) || (value != null && otherValue != null && value.Equals(otherValue, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
