/*
 * Splits a pipe fitting's family name into manufacturer, material, specification, end preps and a
 * leftover part number and name, and works out up to four wall thicknesses from diameter
 * properties. The name parse passes one working string through four helpers in a fixed order. The
 * manufacturer text is cut out first, then the first word is taken as material, the last word as
 * end preps, and a schedule or class phrase is removed last. Each helper prefers a matching item
 * property when one is set, but still strips its piece from the working string. The wall thickness
 * method collects instance parameters by name and fills each of four slots from the first pair of
 * positive values in a fixed priority list.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Logging;
using System.Text.RegularExpressions;
using BradeLia.Data;

namespace Data
{
    /// <summary>
    /// Both regexes are built once as static fields and shared by all calls.
    /// </summary>
    internal static class BuildingDataExtensions
    {
        #region Parse ID OD,
        /// <summary>
        /// Worked example with manufacturer MFR and family name "MFR CS Schedule 40 Elbow 90 Deg
        /// BW": removing MFR leaves "CS Schedule 40 Elbow 90 Deg BW". Material then takes "CS", end
        /// preps take "BW", the specification takes "Schedule 40", and partNumberAndName is "Elbow
        /// 90 Deg".
        /// </summary>
        internal static void ParseBuildingDataFamilyName(this BradeLia.Data.ItemDataSet elementData, out string manufacturer, out string material, out string materialSpecification, out string partNumberAndName, out string endPreps)
        {
            // May be null when the property is missing; a null name makes a later helper throw,
            // which lands in the catch below.
            string _familyName = elementData.GetProperty(BradeLia.Data.KeyDefs.Class.ElementType.FamilyName)?.DisplayValue;
            string _temp = string.Empty;

            try
            {
                // _temp starts here as the family name with the manufacturer removed. Each later
                // helper takes it by ref and cuts out its own piece, so the call order decides
                // which text each one sees.
                manufacturer = _parseManufacturer( out _temp, _familyName, elementData);
                material = _parseMaterial( ref _temp, elementData);
                // End preps are taken before the specification so that the trailing token is
                // removed first; the spec is matched with a space appended, so a spec left
                // sitting at the very end is still found.
                endPreps = _parseEndPreps( ref _temp);
                materialSpecification = _parseSpecification(ref _temp, elementData);
                // Whatever none of the helpers removed becomes the part number and name.
                partNumberAndName = _temp;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                // Any failure resets all five outputs to empty strings, so a caller gets either a
                // full parse or nothing.
                manufacturer = material = materialSpecification = partNumberAndName = endPreps = string.Empty;
            }


            
        }
        #region Revit Extractor Data Handling 
        /// <summary>
        /// Each slot n is the absolute difference of an inner and outer value for connection n,
        /// taken from the first candidate pair in which both values are above zero; a slot with no
        /// such pair stays 0. Slots 0 and 1 try branch values first, while slots 2 and 3 start at
        /// the PipeIDn/PipeODn pair. Example: with Branch ID missing, PipeID 0.5 and PipeOD 0.6
        /// give wallThickness0 = 0.1.
        /// </summary>
        internal static void ParseBuildingDataFamilyWallThickness(BradeLia.Data.ItemDataSet elementData, out double wallThickness0, out double wallThickness1, out double wallThickness2, out double wallThickness3)
        {
            var Props = elementData.ItemProperties;
            // Every candidate starts at 0, so an absent property keeps 0 and is rejected by the
            // positive-value test below.
            double? _id0 = 0d;
            double? _od0 = 0d;
            double? _id1 = 0d;
            double? _od1 = 0d;
            double? _id2 = 0d;
            double? _od2 = 0d;
            double? _id3 = 0d;
            double? _od3 = 0d;

            double? _idRadiusComplexConnectionInvariant = 0d;
            double? _odRadiusComplexConnectionInvariant = 0d;
            double? _id1RadiusComplexConnectionInvariant = 0d;
            double? _od1RadiusComplexConnectionInvariant = 0d;
            double? _id2RadiusComplexConnectionInvariant = 0d;
            double? _od2RadiusComplexConnectionInvariant = 0d;
            double? _id3RadiusComplexConnectionInvariant = 0d;
            double? _od3RadiusComplexConnectionInvariant = 0d;
            double? _idRadiusComplexConnection = 0d;
            double? _odRadiusComplexConnection = 0d;
            double? _id1RadiusComplexConnection = 0d;
            double? _od1RadiusComplexConnection = 0d;
            double? _id2RadiusComplexConnection = 0d;
            double? _od2RadiusComplexConnection = 0d;
            double? _id3RadiusComplexConnection = 0d;
            double? _od3RadiusComplexConnection = 0d;

            double? _idRadius = 0d;
            double? _idRadius1 = 0d;
            double? _idRadius2 = 0d;
            double? _idRadius3 = 0d;

            double? branchID = 0d;
            double? branchOD = 0d;
            double? branchID1 = 0d;
            double? branchOD1 = 0d;

            // Only instance parameters are read. Names match ignoring case, and if the same name
            // occurs twice the later property wins. A value that is not a double becomes null
            // through the as cast and is rejected in the same way.
            foreach (var item in Props)
            {
                if (item.IsRevitInstanceParameter)
                {
                    if (item.PropertyName.Equals("PipeID", StringComparison.InvariantCultureIgnoreCase))
                        _id0 = item.Value as double?;

                    if (item.PropertyName.Equals("PipeOD", StringComparison.InvariantCultureIgnoreCase))
                        _od0 = item.Value as double?;

                    if (item.PropertyName.Equals("PipeID1", StringComparison.InvariantCultureIgnoreCase))
                        _id1 = item.Value as double?;

                    if (item.PropertyName.Equals("PipeOD1", StringComparison.InvariantCultureIgnoreCase))
                        _od1 = item.Value as double?;

                    if (item.PropertyName.Equals("PipeID2", StringComparison.InvariantCultureIgnoreCase))
                        _id2 = item.Value as double?;

                    if (item.PropertyName.Equals("PipeOD2", StringComparison.InvariantCultureIgnoreCase))
                        _od2 = item.Value as double?;

                    if (item.PropertyName.Equals("PipeID3", StringComparison.InvariantCultureIgnoreCase))
                        _id3 = item.Value as double?;

                    if (item.PropertyName.Equals("PipeOD3", StringComparison.InvariantCultureIgnoreCase))
                        _od3 = item.Value as double?;

                    // Names with no space after Pipe (PipeIDn Radius) and those with a space (Pipe
                    // IDn Radius) go into separate variables and are tried as separate fallbacks
                    // further down.
                    if (item.PropertyName.Equals("PipeID Radius", StringComparison.InvariantCultureIgnoreCase))
                        _idRadiusComplexConnectionInvariant = item.Value as double?;

                    if (item.PropertyName.Equals("PipeOD Radius", StringComparison.InvariantCultureIgnoreCase))
                        _odRadiusComplexConnectionInvariant = item.Value as double?;

                    if (item.PropertyName.Equals("PipeID1 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _id1RadiusComplexConnectionInvariant = item.Value as double?;

                    if (item.PropertyName.Equals("PipeOD1 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _od1RadiusComplexConnectionInvariant = item.Value as double?;

                    if (item.PropertyName.Equals("PipeID2 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _id2RadiusComplexConnectionInvariant = item.Value as double?;

                    if (item.PropertyName.Equals("PipeOD2 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _od2RadiusComplexConnectionInvariant = item.Value as double?;

                    if (item.PropertyName.Equals("PipeID3 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _id3RadiusComplexConnectionInvariant = item.Value as double?;

                    if (item.PropertyName.Equals("PipeOD3 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _od3RadiusComplexConnectionInvariant = item.Value as double?;

                    if (item.PropertyName.Equals("Pipe ID Radius", StringComparison.InvariantCultureIgnoreCase))
                        _idRadiusComplexConnection = item.Value as double?;

                    if (item.PropertyName.Equals("Pipe OD Radius", StringComparison.InvariantCultureIgnoreCase))
                        _odRadiusComplexConnection = item.Value as double?;

                    if (item.PropertyName.Equals("Pipe ID1 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _id1RadiusComplexConnection = item.Value as double?;

                    if (item.PropertyName.Equals("Pipe OD1 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _od1RadiusComplexConnection = item.Value as double?;

                    if (item.PropertyName.Equals("Pipe ID2 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _id2RadiusComplexConnection = item.Value as double?;

                    if (item.PropertyName.Equals("Pipe OD2 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _od2RadiusComplexConnection = item.Value as double?;

                    if (item.PropertyName.Equals("Pipe ID3 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _id3RadiusComplexConnection = item.Value as double?;

                    if (item.PropertyName.Equals("Pipe OD3 Radius", StringComparison.InvariantCultureIgnoreCase))
                        _od3RadiusComplexConnection = item.Value as double?;

                    // Nom Radius values are never paired with each other; below they only act as
                    // one side of a pair with a branch or pipe value.
                    if (item.PropertyName.Equals("Nom Radius", StringComparison.InvariantCultureIgnoreCase))
                        _idRadius = item.Value as double?;

                    if (item.PropertyName.Equals("Nom Radius 1", StringComparison.InvariantCultureIgnoreCase))
                        _idRadius1 = item.Value as double?;

                    if (item.PropertyName.Equals("Nom Radius 2", StringComparison.InvariantCultureIgnoreCase))
                        _idRadius2 = item.Value as double?;

                    if (item.PropertyName.Equals("Nom Radius 3", StringComparison.InvariantCultureIgnoreCase))
                        _idRadius3 = item.Value as double?;

                    if (item.PropertyName.Equals("Branch ID", StringComparison.InvariantCultureIgnoreCase))
                        branchID = item.Value as double?;

                    if (item.PropertyName.Equals("Branch OD", StringComparison.InvariantCultureIgnoreCase))
                        branchOD = item.Value as double?;

                    if (item.PropertyName.Equals("Branch ID1", StringComparison.InvariantCultureIgnoreCase))
                        branchID1 = item.Value as double?;

                    if (item.PropertyName.Equals("Branch OD1", StringComparison.InvariantCultureIgnoreCase))
                        branchOD1 = item.Value as double?;
                }
            }

            // The outputs start at 0 so that each slot takes the first fallback below that yields
            // a positive value; every later check for that slot is then skipped.
            wallThickness0 = 0d;
            wallThickness1 = 0d;
            wallThickness2 = 0d;
            wallThickness3 = 0d;
            
            // Returns the absolute difference only when both values exist and are above zero,
            // otherwise 0. Because the difference is absolute, argument order does not change the
            // result, so later steps can pass a pair either way round. Example: id 0.6 and od 0.5
            // give 0.1; id 0 gives 0.
            Func<double?, double?, double> _getWallThickness = delegate (double? id, double? od)
            {
                double returnValue = 0;
                if (id.HasValue && (id.Value > 0) && od.HasValue)
                    if (od > 0)
                        returnValue = Math.Abs(od.Value - id.Value);
                return returnValue;
            };
            
            // Use Branch ID OD for Wall Thickness 0, using Branch ID OD1 for Wall Thickness 1
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(branchID, branchOD);
            
            // Slot 1 pairs Branch ID1 with Branch OD1; slots 2 and 3 have no branch pair.
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(branchID1, branchOD1);
            
            // Use PipeID OD for Wall Thickness 0, using PipeID1 OD1 for Wall Thickness 1
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(_id0, _od0);
            
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(_id1, _od1);
            
            if (wallThickness2 <= 0)
                wallThickness2 = _getWallThickness(_id2, _od2);
            
            if (wallThickness3 <= 0)
                wallThickness3 = _getWallThickness(_id3, _od3);
            
            // Next the PipeIDn Radius / PipeODn Radius pairs are tried for each slot.
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(_idRadiusComplexConnectionInvariant, _odRadiusComplexConnectionInvariant);
            
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(_id1RadiusComplexConnectionInvariant, _od1RadiusComplexConnectionInvariant);
            
            if (wallThickness2 <= 0)
                wallThickness2 = _getWallThickness(_id2RadiusComplexConnectionInvariant, _od2RadiusComplexConnectionInvariant);
            
            if (wallThickness3 <= 0)
                wallThickness3 = _getWallThickness(_id3RadiusComplexConnectionInvariant, _od3RadiusComplexConnectionInvariant);
          
            // Then the spaced Pipe IDn Radius / Pipe ODn Radius pairs are tried.
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(_idRadiusComplexConnection, _odRadiusComplexConnection);
            
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(_id1RadiusComplexConnection, _od1RadiusComplexConnection);
            
            if (wallThickness2 <= 0)
                wallThickness2 = _getWallThickness(_id2RadiusComplexConnection, _od2RadiusComplexConnection);
            
            if (wallThickness3 <= 0)
                wallThickness3 = _getWallThickness(_id3RadiusComplexConnection, _od3RadiusComplexConnection);
            
            // Use Nom Radius together with the branch values
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(_idRadius, branchOD);
            
            // Slot 1 pairs Nom Radius 1 with Branch ID1 here and with Branch OD1 two steps below,
            // so either branch value can complete it.
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(_idRadius1, branchID1);
            
            // Reached only if Nom Radius with Branch OD gave nothing; the absolute difference
            // makes the argument order irrelevant.
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(branchID, _idRadius);
            
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(branchOD1, _idRadius1);
            
            // Use Nom Radius together with the pipe values
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(_idRadius, _od0);
            
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(_idRadius1, _od1);
            
            if (wallThickness2 <= 0)
                wallThickness2 = _getWallThickness(_idRadius2, _od2);
            
            if (wallThickness3 <= 0)
                wallThickness3 = _getWallThickness(_idRadius3, _od3);
            
            // Together with the step before each of these, Nom Radius n stands in for either side
            // of the pipe pair: it is paired with ODn first and with IDn here.
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(_id0, _idRadius);
            
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(_id1, _idRadius1);
            
            if (wallThickness2 <= 0)
                wallThickness2 = _getWallThickness(_id2, _idRadius2);
            
            if (wallThickness3 <= 0)
                wallThickness3 = _getWallThickness(_id3, _idRadius3);
            
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(_idRadius, _odRadiusComplexConnectionInvariant);
            
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(_idRadius1, _od1RadiusComplexConnectionInvariant);
            
            if (wallThickness2 <= 0)
                wallThickness2 = _getWallThickness(_idRadius2, _od2RadiusComplexConnectionInvariant);
            
            if (wallThickness3 <= 0)
                wallThickness3 = _getWallThickness(_idRadius3, _od3RadiusComplexConnectionInvariant);
            
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(_idRadiusComplexConnectionInvariant, _idRadius);
            
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(_id1RadiusComplexConnectionInvariant, _idRadius1);
            
            if (wallThickness2 <= 0)
                wallThickness2 = _getWallThickness(_id2RadiusComplexConnectionInvariant, _idRadius2);
            
            if (wallThickness3 <= 0)
                wallThickness3 = _getWallThickness(_id3RadiusComplexConnectionInvariant, _idRadius3);
            
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(_idRadius, _odRadiusComplexConnection);
            
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(_idRadius1, _od1RadiusComplexConnection);
            
            if (wallThickness2 <= 0)
                wallThickness2 = _getWallThickness(_idRadius2, _od2RadiusComplexConnection);
            
            if (wallThickness3 <= 0)
                wallThickness3 = _getWallThickness(_idRadius3, _od3RadiusComplexConnection);
            
            if (wallThickness0 <= 0)
                wallThickness0 = _getWallThickness(_idRadiusComplexConnection, _idRadius);
            
            if (wallThickness1 <= 0)
                wallThickness1 = _getWallThickness(_id1RadiusComplexConnection, _idRadius1);
            
            if (wallThickness2 <= 0)
                wallThickness2 = _getWallThickness(_id2RadiusComplexConnection, _idRadius2);
            
            if (wallThickness3 <= 0)
                wallThickness3 = _getWallThickness(_id3RadiusComplexConnection, _idRadius3);
        }
        #endregion

        /// <summary>
        /// Lazily matches the first run of letters, digits, underscore, dot or hyphen that is
        /// followed by whitespace, and puts the rest in remainder. A string with no whitespace, or
        /// one whose first word holds any other character, does not match and is left unchanged.
        /// </summary>
        private static string _sysQueFamilyNameMaterialFindPattern = @"^(?<material>[A-Za-z0-9_\.\-]+?)(?<remainder>\s.+?)$";
        private static string _sysQueFamilyNameMaterialReplacePattern = string.Empty;
        private static Regex _sysQueFamilyNameMaterialRegex = new Regex(_sysQueFamilyNameMaterialFindPattern);
        /// <summary>
        /// Matching is case-sensitive; at each position the alternatives are tried in the order
        /// written, and the leftmost match in the string wins. The lazy quantifiers plus the
        /// trailing \s end each value at the first whitespace. Schedule must stay ahead of Sch, or
        /// "Schedule 40" would match as Sch followed by "edule". Sch allows at most one space, so
        /// both "Sch 40" and "Sch40" match.
        /// </summary>
        private static string _sysQueFamilyNameSpecificationFindPattern = @"((?<spec>Standard Weight)|(?<spec>Schedule [0-9a-zA-Z]+?)|(?<spec>Class [0-9]+?)|(?<spec>Sch\s{0,1}[0-9a-zA-Z]+?)|(?<spec>Std Wt))\s";
        private static string _sysQueFamilyNameSpecificationReplacePattern = string.Empty;
        private static Regex _sysQueFamilyNameSpecificationRegex = new Regex(_sysQueFamilyNameSpecificationFindPattern);
     
        /// <summary>
        /// Chooses between the built-in Manufacturer value (raw) and a fallback taken from the
        /// Manufacturer Name type parameter, or else the first property named Name. Through temp it
        /// returns the family name with that manufacturer removed.
        /// </summary>
        private static string _parseManufacturer(out string temp, string _tempFamilyName, BradeLia.Data.ItemDataSet elementData)
        {
            string _manufacturer = string.Empty;
            string _rawManufacturer = elementData.GetProperty(BradeLia.Data.KeyDefs.BuiltInRevit.Manufacturer, false)?.DisplayValue;
            string _alternativeManufacturer = elementData.ItemProperties.FirstOrDefault(p => p.IsRevitTypeParameter && p.PropertyName == "Manufacturer Name")?.DisplayValue;

            if (string.IsNullOrWhiteSpace(_alternativeManufacturer))
            {
                _alternativeManufacturer = elementData.ItemProperties.FirstOrDefault(p => p.PropertyName == "Name")?.DisplayValue;
            }
            // Only the first space-separated word of the fallback is kept. If both lookups return
            // null, the fallback stays null and is treated as blank below.
            if (_alternativeManufacturer != null && _alternativeManufacturer.Split(' ').Count() > 1)
            {
                _alternativeManufacturer = _alternativeManufacturer.Split(' ')[0];
            }
            
            // If only one of the two is non-blank, that one is used. If both are set and equal
            // ignoring case, raw is used. If both are set and raw contains "tsi" in any case, the
            // fallback is used; otherwise raw. If both are blank, the result is empty.
            _manufacturer = (string.IsNullOrWhiteSpace(_rawManufacturer) && !string.IsNullOrWhiteSpace(_alternativeManufacturer)) ? _alternativeManufacturer :
                        (!string.IsNullOrWhiteSpace(_rawManufacturer) && string.IsNullOrWhiteSpace(_alternativeManufacturer)) ? _rawManufacturer : 
                        (!string.IsNullOrWhiteSpace(_rawManufacturer) && !string.IsNullOrWhiteSpace(_alternativeManufacturer) && _rawManufacturer.Equals(_alternativeManufacturer, StringComparison.InvariantCultureIgnoreCase)) ? _rawManufacturer :
                        (!string.IsNullOrWhiteSpace(_rawManufacturer) && !string.IsNullOrWhiteSpace(_alternativeManufacturer) && _rawManufacturer.ToLower().Contains("tsi")) ? _alternativeManufacturer :
                        (!string.IsNullOrWhiteSpace(_rawManufacturer) && !string.IsNullOrWhiteSpace(_alternativeManufacturer) && !_rawManufacturer.ToLower().Contains("tsi")) ? _rawManufacturer : string.Empty;
            // With no manufacturer, the family name passes through unchanged and untrimmed.
            temp = _tempFamilyName;
            if (!string.IsNullOrWhiteSpace(_manufacturer))
            {
                // An exact-case hit removes every occurrence with string.Replace. Otherwise a
                // case-insensitive regex on the escaped name removes every occurrence regardless
                // of case. The result is trimmed in both cases.
                if (_tempFamilyName.IndexOf(_manufacturer) >= 0)
                {
                    temp = _tempFamilyName.Replace(_manufacturer, string.Empty).Trim();
                }
                else if (_tempFamilyName.IndexOf(_manufacturer, StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    Regex _regex = new Regex(Regex.Escape(_manufacturer), RegexOptions.IgnoreCase);
                    temp = _regex.Replace(_tempFamilyName, string.Empty).Trim();
                }
            }

            return _manufacturer;
        }

        private static string _parseMaterial(ref string temp, BradeLia.Data.ItemDataSet elementData)
        {
            // The instance Material property wins when set, but the first word is still stripped
            // from temp whenever the regex matches.
            string _material = elementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "Material")?.DisplayValue;
            var _materialMatch = _sysQueFamilyNameMaterialRegex.Match(temp);     // Get 'CS'
            string _additionalMaterial = string.Empty;

            if (_materialMatch.Success)
            {
                _additionalMaterial = _materialMatch.Groups["material"].Value;
                temp = _materialMatch.Groups["remainder"].Value.Trim();
            }

            if (string.IsNullOrWhiteSpace(_material))
            {
                _material = _additionalMaterial;
            }

            return _material;
        }

        internal static string _parseEndPreps(ref string temp)
        {
            string _endPreps = string.Empty;

            // Joining " x " and " X " into a lowercase x keeps a size such as "2 x 1" as the
            // single word "2x1". Without this, the last word would be just the size's right-hand
            // number.
            if (temp.Contains(" x "))
            {
                temp = temp.Replace(" x ", "x");
            }
            if (temp.Contains(" X "))
            {
                temp = temp.Replace(" X ", "x");
            }

            // The last space-separated word is the end prep. LastOrDefault gives null for an empty
            // or all-space string, and temp is then left unchanged.
            _endPreps = temp.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
            if (!string.IsNullOrWhiteSpace(_endPreps))
            {
                // Replace removes every occurrence of that text in temp before trimming; for
                // example, "Tee 2x1 BW" gives end prep "BW" and temp "Tee 2x1".
                temp = temp.Replace(_endPreps, string.Empty).Trim();
            }

            return _endPreps;
        }

        private static string _parseSpecification(ref string temp, BradeLia.Data.ItemDataSet elementData)
        {
            // The instance Material Schedule property wins over the parsed spec, which is still
            // removed from temp.
            string _materialSpecification = elementData.ItemProperties.FirstOrDefault(p => p.IsRevitInstanceParameter && p.PropertyName == "Material Schedule")?.DisplayValue;     // 'Material Schedule'
            var _materialSpecMatch = _sysQueFamilyNameSpecificationRegex.Match(temp + " ");       // Get Schedule - 'Schedule 40'
            string _specification = _materialSpecMatch.Success ? _materialSpecMatch.Groups["spec"].Value : string.Empty;

            if (!string.IsNullOrWhiteSpace(_specification))
            {
                // Every occurrence of the matched spec text is removed, then the result is
                // trimmed.
                temp = temp.Replace(_specification, string.Empty).Trim();
            }

            if (string.IsNullOrWhiteSpace(_materialSpecification))
            {
                _materialSpecification = _specification;
            }

            return _materialSpecification;
        }
        #endregion
    }
}
