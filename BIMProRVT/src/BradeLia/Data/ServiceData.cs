/*
 * Works out a service name and a service abbreviation for each element by reading its properties
 * in an order of fallbacks chosen by its element type and category, and joins many of these values
 * into pipe-separated summary strings. The constructor fills ServiceName first, then the
 * abbreviation; when no abbreviation property is found, it builds one from the initials of
 * ServiceName, so that order must be kept. Lookups that find nothing come back as an empty string,
 * not null.
 */
using Elements;
using BradeLia.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Data
{
    /// <summary>
    /// A class to hold the service information for an element.
    /// </summary>
    public class ServiceData
    {
        public string ServiceName { get; private set; }
        public string ServiceAbbreviation { get; private set; }
        internal BIMProElement Element { get; private set; }

        private ServiceData() { }
        internal ServiceData(BIMProElement bimproElement) : this()
        {
            this.Element = bimproElement;

            // The name must be set before the abbreviation fallback below, because that fallback
            // reads ServiceName from this object.
            ServiceName = GetService(Element);
            ServiceAbbreviation = GetServiceAbbreviation(Element);
            if (string.IsNullOrWhiteSpace(ServiceAbbreviation))
            {
                // Example: a name of "Supply Air" with no abbreviation property gives "SA".
                ServiceAbbreviation = GetServiceAbbrevationFromService(this);
            }
        }

        internal static List<ServiceData> GetServiceDatas(IEnumerable<BIMProElement> elements)
        {
            // Builds one ServiceData per element in input order; duplicate elements give duplicate
            // entries.
            return elements.Select(p => new ServiceData(p)).ToList();
        }

        #region Static Methods
        public static string GetServiceDatasAbbreviationString(List<ServiceData> serviceDatas)
        {
            // Duplicates are removed, blanks are dropped and the rest is sorted, so
            // {"SA","RA","SA",""} gives "RA|SA"; an empty list gives "".
            List<string> abreviations = serviceDatas.Select(p => p.ServiceAbbreviation).Distinct().Where(p => !string.IsNullOrWhiteSpace(p)).OrderBy(p => p).ToList();
            return string.Join("|", abreviations).Trim();
        }

        public static string GetServiceDatasAbbreviationString(List<string> serviceAbbreviation)
        {
            // Same rules as the overload above, applied to raw abbreviation strings.
            List<string> abreviations = serviceAbbreviation.Distinct().Where(p => !string.IsNullOrWhiteSpace(p)).OrderBy(p => p).ToList();
            return string.Join("|", abreviations).Trim();
        }

        /// <summary>
        /// Returns the name from the service names
        /// </summary>
        public static string GetServiceDatasNameString(List<ServiceData> serviceDatas)
        {
            // Names are trimmed before Distinct, so " Supply" and "Supply" collapse into one
            // entry; empty names are dropped.
            List<string> names = serviceDatas.Select(p => p.ServiceName.Trim()).Distinct().Where(p => p != string.Empty).OrderBy(p => p).ToList();
            var outputString = string.Join("|", names);
            if (outputString.StartsWith("|"))
            {
                outputString.Remove(0, 1);
            }
            return outputString;
        }
        #endregion

        #region Private Methods
        internal static string GetService(BIMProElement bimproElement)
        {
            string _serviceName = string.Empty;
            // Only these category names pick the system or family branches; any other category
            // falls through to the connected-system lookups. The sets are rebuilt on every call.
            HashSet<string> systemCategory = new HashSet<string>() { "OST_DuctCurves", "OST_PipeCurves", "OST_PlumbingFixtures" };
            HashSet<string> FamilyCategory = new HashSet<string>() { "OST_CableTray", "OST_Conduit" };

            // Fabrication parts are tested first, so their category is never checked.
            if (bimproElement.RevitElementType == RevitElementType.FabricationPart)
            {
                _serviceName = bimproElement.ElementData.GetProperty(KeyDefs.Class.FabPart.ServiceName)?.DisplayValue;
            }
            else if (systemCategory.Contains(bimproElement.CategoryName))
            {
                _serviceName = bimproElement.ElementData.GetProperty(KeyDefs.Class.MEPSystem.Name)?.DisplayValue;
                if (string.IsNullOrWhiteSpace(_serviceName))
                {
                    // The fallback is the first Revit instance parameter whose name is exactly
                    // "System Type".
                    _serviceName = bimproElement.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "System Type")?.DisplayValue;
                }
            }
            else if (FamilyCategory.Contains(bimproElement.CategoryName))
            {
                var _family = bimproElement.ElementData.GetProperty(KeyDefs.Class.ElementType.FamilyName)?.DisplayValue;
                var _type = bimproElement.ElementData.GetProperty(KeyDefs.Class.Element.Name)?.DisplayValue;
                // Gives "Family: Type"; because of the literal ": ", this result is never
                // whitespace, so the final check below never replaces it.
                _serviceName = _family + ": " + _type;
            }
            else
            {
                // For other categories, the value is taken from the MEP system the element is
                // connected to, then from its own "System Type" parameter, then from the connected
                // family and type names.
                _serviceName = bimproElement.ElementData.GetProperty(KeyDefs.CalculatedValue.ConnectedMepSystemTypeName)?.DisplayValue;
                if (string.IsNullOrWhiteSpace(_serviceName))
                {
                    _serviceName = bimproElement.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "System Type")?.DisplayValue;
                }

                if (string.IsNullOrWhiteSpace(_serviceName))
                {
                    var _family = bimproElement.ElementData.GetProperty(KeyDefs.CalculatedValue.ConnectedFamilyName)?.DisplayValue;
                    var _type = bimproElement.ElementData.GetProperty(KeyDefs.CalculatedValue.ConnectedTypeName)?.DisplayValue;
                    _serviceName = _family + ": " + _type;
                }
            }


            // The ?. lookups above can return null; this turns null or whitespace into empty, so
            // the Trim below always has a string.
            if (string.IsNullOrWhiteSpace(_serviceName))
            {
                _serviceName = string.Empty;
            }
            return _serviceName.Trim();
        }
        internal static string GetServiceAbbreviation(BIMProElement bimproElement)
        {
            string _serviceAbbreviation = string.Empty;
            HashSet<string> systemCategory = new HashSet<string>() { "OST_DuctCurves", "OST_PipeCurves", "OST_PlumbingFixtures" };
            HashSet<string> familyCategory = new HashSet<string>() { "OST_CableTray", "OST_Conduit" };

            // Uses the same branch order as GetService, but reads abbreviation properties.
            if (bimproElement.RevitElementType == RevitElementType.FabricationPart)
            {
                _serviceAbbreviation = bimproElement.ElementData.GetProperty(KeyDefs.Class.FabPart.ServiceAbbreviation)?.DisplayValue;
            }
            else if (systemCategory.Contains(bimproElement.CategoryName))
            {
                _serviceAbbreviation = bimproElement.ElementData.GetProperty(KeyDefs.Class.MEPSystemType.Abbreviation)?.DisplayValue;
                if (string.IsNullOrWhiteSpace(_serviceAbbreviation))
                {
                    // The second argument is passed only on this built-in system abbreviation
                    // lookup.
                    _serviceAbbreviation = bimproElement.ElementData.GetProperty(KeyDefs.BuiltInRevit.SystemAbbreviation, true)?.DisplayValue;
                }
            }
            else if (familyCategory.Contains(bimproElement.CategoryName))
            {
                // For cable tray and conduit, the abbreviation is the element's name value, with
                // no further fallback.
                _serviceAbbreviation = bimproElement.ElementData.GetProperty(KeyDefs.Class.Element.Name)?.DisplayValue;
            }
            else
            {
                _serviceAbbreviation = bimproElement.ElementData.GetProperty(KeyDefs.CalculatedValue.ConnectedMepSystemTypeAbbreviation)?.DisplayValue;
                if (string.IsNullOrWhiteSpace(_serviceAbbreviation))
                {
                    _serviceAbbreviation = bimproElement.ElementData.GetProperty(KeyDefs.BuiltInRevit.SystemAbbreviation, true)?.DisplayValue;
                }
                if (string.IsNullOrWhiteSpace(_serviceAbbreviation))
                {
                    // If no abbreviation is found, the connected type name is used in its place.
                    _serviceAbbreviation = bimproElement.ElementData.GetProperty(KeyDefs.CalculatedValue.ConnectedTypeName)?.DisplayValue;
                }
                // The element's own name is a last fallback, used only for cable tray and conduit
                // fittings.
                if (string.IsNullOrWhiteSpace(_serviceAbbreviation) && (bimproElement.CategoryName == "OST_CableTrayFitting" || bimproElement.CategoryName == "OST_ConduitFitting"))
                {
                    _serviceAbbreviation = bimproElement.ElementData.GetProperty(KeyDefs.Class.Element.Name)?.DisplayValue;
                }
            }

            // Turns null or whitespace into empty before trimming, as in GetService.
            if (string.IsNullOrWhiteSpace(_serviceAbbreviation))
            {
                _serviceAbbreviation = string.Empty;
            }
            return _serviceAbbreviation.Trim();
        }
        #endregion

        #region Service Abbreviation

        /// <summary>
        /// Creates the Service Abbreviation using the Service Name
        /// </summary>
        /// <param name="serviceData"></param>
        public static string GetServiceAbbrevationFromService(ServiceData serviceData)
        {
            // Uses the element's already computed ServiceName; the string overload does the work.
            return GetServiceAbbrevationFromService(serviceData.ServiceName).Trim();
        }

        /// <summary>
        /// Creates the Service Abbreviation using the Service Name
        /// </summary>
        public static string GetServiceAbbrevationFromService(string serviceName)
        {
            // Null or blank names give an empty abbreviation.
            if (string.IsNullOrWhiteSpace(serviceName))
            {
                return string.Empty;
            }

            //split on spaces, dashes and underscores
            var splitChars = new char[] { ' ', '-', '_' };

            //This abbreviation is a hard coded list of characters
            char[] alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
            // Only uppercase A to Z count as letters here; words are uppercased first, so
            // lowercase input still matches.
            HashSet<char> alphabetHash = new HashSet<char>();
            foreach (char item in alphabet)
            {
                alphabetHash.Add(item);
            }

            string output = string.Empty;
            // Splitting on space, dash and underscore, with runs of separators giving empty pieces
            // that are skipped below.
            var names = serviceName.Split(splitChars).ToList();
            foreach (var name in names)
            {
                // Example: "Chilled-Water_2 Return" becomes CHILLED, WATER, 2, RETURN.
                var word = name.Trim().ToUpper();
                if (word == string.Empty)
                {
                    continue;
                }

                //Dissallow the first letter to be something other than a letter
                if (!alphabetHash.Contains(word[0]))
                {
                    // Words that start with a digit or symbol add nothing, so "2" above is
                    // skipped.
                    continue;
                }

                //Append the first letter of each word
                output += word[0].ToString();
            }

            // The example above gives "CWR".
            return output.Trim();
        }
        #endregion
    }
}
