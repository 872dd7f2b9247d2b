/*
 * Holds one item read from JSON and turns its text fields into Revit-ready values. DeSerialize
 * lets Newtonsoft fill the public properties, then parses UniqueId into a Guid and reads the
 * "x,y,z" extent strings, given in inches, into XYZ points in feet. It takes the center as the
 * midpoint of those points, converts connector coordinates and builds the display strings.
 * Serialize writes the public properties back to JSON. The Revit element and the found fabrication
 * part are attached afterwards through the two setters, and two items count as equal when their
 * UniqueId strings match.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using BradeLia.XMLSettings;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Revit_Core.Controllers
{
    public class ValteZoMajItem
    {
        /// <summary>
        /// Fixed text for a view name, a filter name and parameter labels; the parameter constants
        /// pair by name with the data properties below.
        /// </summary>
        internal const string ViewName = "FabPro_MissingItems-3D";
        internal const string FilterName = "FabPro_MissingItems";
        internal const string AcadHandleParam = "Acad Handle";
        internal const string AncillariesParam = "Ancillaries";
        internal const string CenterParam = "Center Coordinate";
        internal const string CidParam = "CID";
        internal const string ConnectorsParam = "Connectors";
        internal const string CustomDatasParam = "Custom Datas";
        internal const string DimensionsParam = "Dimensions";
        internal const string GaugeSpecificationParam = "Gauge Specification";
        internal const string IsAStraightParam = "Is A Straight";
        internal const string MaterialParam = "CAD Material Name";
        internal const string NameParam = "Name";
        internal const string ServiceNameParam = "Service Name";
        internal const string ServiceIdParam = "Service ID";
        internal const string SourceNameParam = "Source Name";
        internal const string SpoolNameParam = "Spool Name";
        internal const string UniqueIdParam = "Unique ID";
        internal const string WeightParam = "CAD Weight";
        /// <summary>
        /// The 3D model of this mji, not serialized to json
        /// </summary>
        internal Element MissingItemInstance { get; private set; }
        /// <summary>
        /// A reference to our model that we found, not serialized into json
        /// </summary>
        internal FabricationPart FoundPart { get; private set; }

        public string AcadHandle { get; set; }
        public List<CadAncillaryModel> Ancillaries { get; set; }
        /// <summary>
        /// The display properties have private setters. Newtonsoft writes them when serializing but
        /// by default does not fill them when deserializing, so DeSerialize recomputes them from
        /// the lists.
        /// </summary>
        public string AncillariesDisplay { get; private set; }
        /// <summary>
        /// The fully reduced and normalized point
        /// </summary>
        internal XYZ Center { get; private set; }
        /// <summary>
        /// The center point as a quoted string, serialized to json
        /// </summary>
        public string CenterDisplay { get; private set; }
        public int CID { get; set; }
        public List<CadConnectorModel> Connectors { get; set; }
        public string ConnectorsDisplay { get; private set; }
        public List<ValueModel> CustomDatas { get; set; }
        public string CustomDatasDisplay { get; private set; }
        public List<ValueModel> Dimensions { get; set; }
        public string DimensionsDisplay { get; private set; }
        /// <summary>
        /// The original extent min point serialized to json
        /// </summary>
        public string ExtentsMin { get; set; }
        /// <summary>
        /// The fully reduced and normalized point
        /// </summary>
        internal XYZ ExtentsMinXYZ { get; private set; }
        /// <summary>
        /// The original extent max point serialized to json
        /// </summary>
        public string ExtentsMax { get; set; }
        /// <summary>
        /// The fully reduced and normalized point
        /// </summary>
        internal XYZ ExtentsMaxXYZ { get; private set; }
        public string GaugeSpecification { get; set; }
        public bool IsAStraight { get; set; }
        public string Material { get; set; }
        public string Name { get; set; }
        public string ServiceName { get; set; }
        public int ServiceId { get; set; }
        public string SourceName { get; set; }
        public string SpoolName { get; set; }
        public string UniqueId { get; set; }
        /// <summary>
        /// The unique id as a raw 128 bit guid
        /// </summary>
        internal Guid UniqueIdGuid { get; set; }
        public double Weight { get; set; }
        /// <summary>
        /// Parameterless constructor that Newtonsoft uses to create the instance before it sets
        /// properties.
        /// </summary>
        public ValteZoMajItem()
        {

        }

        public override bool Equals(object obj)
        {
            var mji = obj as ValteZoMajItem;
            if (mji == null)
            {
                return false;
            }

            // Comparison is ordinal and case-sensitive, so ids differing only in letter case are
            // unequal even though they parse to the same Guid.
            return UniqueId == mji.UniqueId;
        }

        public override int GetHashCode()
        {
            // Hashes the same string Equals compares, keeping hash sets and dictionaries
            // consistent with equality.
            return UniqueId.GetHashCode();
        }

        /// <summary>
        /// Anchored pattern for three comma-separated tokens of digits, dots and minus signs, with
        /// no spaces or exponents. "120,-24,36" matches, but "120, -24, 36" does not. Tokens such
        /// as "1.2.3" pass the regex but fail TryParse, which leaves the point unset.
        /// </summary>
        private static string _xyzPattern = @"^(?<x>[0-9\.\-]+?),(?<y>[0-9\.\-]+?),(?<z>[0-9\.\-]+?)$";
        private static Regex _xyzRegex = new Regex(_xyzPattern);

        /// <summary>
        /// Steps run in a fixed order: min extent, then max extent, then center, then connectors.
        /// Each later step depends on the one before. Unreadable coordinates leave values null
        /// instead of throwing.
        /// </summary>
        public static ValteZoMajItem DeSerialize(string json)
        {
            var missingItem = JsonConvert.DeserializeObject<ValteZoMajItem>(json);
            // new Guid throws on a null or ill-formed UniqueId, so the whole call fails before any
            // coordinate is read.
            missingItem.UniqueIdGuid = new Guid(missingItem.UniqueId);

            if (!String.IsNullOrWhiteSpace(missingItem.ExtentsMin))
            {
                Match match = _xyzRegex.Match(missingItem.ExtentsMin);
                if (match.Success)
                {
                    // TryParse uses the invariant culture, so "1.5" reads the same on every machine.
                    if (
                        Double.TryParse(match.Groups["x"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out Double x) &&
                        Double.TryParse(match.Groups["y"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out Double y) &&
                        Double.TryParse(match.Groups["z"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out Double z)
                    )
                    {
                        // inches to feet
                        missingItem.ExtentsMinXYZ =
                            new XYZ(x / 12, y / 12, z / 12);
                    }
                }
            }

            // The max extent is read only when the min extent parsed. If the min is missing or
            // unreadable, the max, the center and all connector points stay null.
            if (missingItem.ExtentsMinXYZ != null && !String.IsNullOrWhiteSpace(missingItem.ExtentsMax))
            {
                Match match = _xyzRegex.Match(missingItem.ExtentsMax);
                if (match.Success)
                {
                    // Worked conversion: "120,-24,36" in inches becomes (10,-2,3) in feet, the
                    // length unit Revit uses internally.
                    if (
                        Double.TryParse(match.Groups["x"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out Double x) &&
                        Double.TryParse(match.Groups["y"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out Double y) &&
                        Double.TryParse(match.Groups["z"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out Double z)
                    )
                    {
                        // inches to feet
                        missingItem.ExtentsMaxXYZ =
                            new XYZ(x / 12, y / 12, z / 12);
                    }
                }
            }

            if (missingItem.ExtentsMaxXYZ != null)
            {
                if (missingItem.ExtentsMinXYZ != null && missingItem.ExtentsMaxXYZ != null)
                {
                    // Midpoint of the two corners: a min of (0,0,0) and a max of (2,4,6) give a
                    // center of (1,2,3).
                    missingItem.Center = missingItem.ExtentsMinXYZ.Add(missingItem.ExtentsMaxXYZ).Divide(2);
                }
                else if (missingItem.ExtentsMinXYZ != null)
                {
                    missingItem.Center = missingItem.ExtentsMinXYZ;
                }
                else if (missingItem.ExtentsMaxXYZ != null)
                {
                    missingItem.Center = missingItem.ExtentsMaxXYZ;
                }
            }

            // Connector points are converted only when a center exists, so an item without
            // parsable extents keeps every connector's CoordinateXYZ unset. A connector whose text
            // does not match is skipped on its own.
            if (missingItem.Center != null && missingItem.Connectors != null)
            {
                foreach (var connector in missingItem.Connectors)
                {
                    var match = _xyzRegex.Match(connector.Coordinate);
                    if (match.Success)
                    {
                        if (
                            Double.TryParse(match.Groups["x"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out Double x) &&
                            Double.TryParse(match.Groups["y"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out Double y) &&
                            Double.TryParse(match.Groups["z"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out Double z)
                        )
                        {
                            // inches to feet
                            connector.CoordinateXYZ = new XYZ(x / 12, y / 12, z / 12);
                        }
                    }
                }
            }


            // When Center is null, the interpolation yields two double quotes with nothing between
            // them. Otherwise it is the XYZ's text wrapped in quotes.
            missingItem.CenterDisplay = $"\"{missingItem.Center}\"";
            missingItem.AncillariesDisplay = CadAncillaryModel.SerializeMany(missingItem.Ancillaries);
            missingItem.ConnectorsDisplay = CadConnectorModel.SerializeMany(missingItem.Connectors);
            missingItem.CustomDatasDisplay = ValueModel.SerializeMany(missingItem.CustomDatas);
            missingItem.DimensionsDisplay = ValueModel.SerializeMany(missingItem.Dimensions);

            return missingItem;
        }

        public string Serialize()
        {
            // Only public properties go to JSON. Center, the XYZ extents, UniqueIdGuid, the
            // element and the found part are left out, so a round trip through DeSerialize
            // rebuilds the derived values from the text fields.
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// These two setters are the only way to assign the Revit references, since their property
        /// setters are private; neither reference affects JSON.
        /// </summary>
        public void SetFoundPart(FabricationPart foundPart)
        {
            FoundPart = foundPart;
        }

        public void SetMissingItemInstance(Element missingItemInstance)
        {
            MissingItemInstance = missingItemInstance;
        }
    }
}
