/*
 * Converts three kinds of record to and from JSON text with Json.NET: name/value pairs, ancillary
 * quantities and connector descriptions. Each class has a single-item Serialize and a
 * SerializeMany that joins the items into a JSON array. Each also has a DeSerializeMany that
 * parses an array, passes every object element through DeSerializeOne and drops any null result.
 * Connector records also turn their comma-separated Coordinate text into a Revit XYZ point, and
 * records without a usable non-zero point are discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.UI;
using ObroLix.BRADELIA.WPF;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using System.Windows;
using BradeLia.Logging;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.PropertyData;
using BIMPro.Properties;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Revit_Core.Controllers
{
    /// <summary>
    /// A named value whose Value is typed object, so after deserialization it holds whatever
    /// Json.NET produces for the JSON token (a primitive or a JToken), not the CLR type that was
    /// serialized.
    /// </summary>
    public class ValueModel
    {
        public string Name { get; set; }
        public Object Value { get; set; }

        public ValueModel(string name)
        {
            this.Name = name;
        }

        public ValueModel()
        { }

        /// <summary>
        /// Builds the array by joining each item's own JSON with commas, so an empty list yields
        /// "[]" and the output can be read back by DeSerializeMany.
        /// </summary>
        public static string SerializeMany(List<ValueModel> valueModels)
        {
            List<string> serializedValues = new List<string>();
            foreach (ValueModel valueModel in valueModels)
            {
                string serializedValue = valueModel.Serialize();
                serializedValues.Add(serializedValue);
            }
            return "[" + string.Join(",", serializedValues) + "]";
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Elements of the array that are not objects are ignored by Children&lt;JObject&gt;. If
        /// parsing or any item fails, the error is logged and the items collected up to that point
        /// are returned, so the caller never receives null and malformed JSON gives an empty list.
        /// </summary>
        public static List<ValueModel> DeSerializeMany(string json)
        {
            List<ValueModel> valueModels = new List<ValueModel>();
            try
            {
                JArray array = JArray.Parse(json);
                foreach (var item in array.Children<JObject>())
                {
                    ValueModel valueModel = DeSerializeOne(item.ToString());
                    if (valueModel != null)
                    {
                        valueModels.Add(valueModel);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return valueModels;

        }

        public static ValueModel DeSerializeOne(string json)
        {
            return JsonConvert.DeserializeObject<ValueModel>(json);
        }
    }

    public class CadAncillaryModel
    {
        public double Length { get; set; }
        public double Qty { get; set; }
        public double Depth { get; set; }
        public double WidthOrDiameter { get; set; }
        public string UsageType { get; set; }
        public string AncillaryType { get; set; }
        public string AncillaryProductCode { get; set; }       

        public CadAncillaryModel()
        { }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static string SerializeMany(List<CadAncillaryModel> cadAncillaryModels)
        {
            List<string> serializedValues = new List<string>();
            foreach (CadAncillaryModel ancillaryModel in cadAncillaryModels)
            {
                string serializedValue = ancillaryModel.Serialize();
                serializedValues.Add(serializedValue);
            }
            return "[" + string.Join(",", serializedValues) + "]";
        }

        public static List<CadAncillaryModel> DeSerializeMany(string json)
        {
            List<CadAncillaryModel> ancillaryModels = new List<CadAncillaryModel>();
            try
            {
                JArray array = JArray.Parse(json);
                foreach (var item in array.Children<JObject>())
                {
                    CadAncillaryModel valueModel = DeSerializeOne(item.ToString());
                    if (valueModel != null)
                    {
                        ancillaryModels.Add(valueModel);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return ancillaryModels;
        }

        public static CadAncillaryModel DeSerializeOne(string json)
        {
            return JsonConvert.DeserializeObject<CadAncillaryModel>(json);
        }
    }
    /// <summary>
    /// Connector data as exchanged in JSON, where Coordinate carries the position as text and
    /// CoordinateXYZ holds the parsed point.
    /// </summary>
    public class CadConnectorModel
    {
        public double GasketAllowance { get; set; }
        public bool IsUsed { get; set; }
        public bool IsNone { get; set; }
        public bool IsLocked { get; set; }
        public string InfoLibraryType { get; set; }
        public string InfoDomainType { get; set; }
        public string InfoSex { get; set; }
        public string InfoConnectivity { get; set; }

        public string InfoType { get; set; }
        public string Coordinate { get; set; }

        /// <summary>
        /// Not public, so Json.NET's default settings neither write it in Serialize nor fill it on
        /// read; it is set only by DeSerializeOne from Coordinate.
        /// </summary>
        internal XYZ CoordinateXYZ  {  get; set; }
        public int Index { get; set; }
        public string InfoName { get; set; }
        public string InfoGroup { get; set; }
        public int InfoId { get; set; }
        public string InfoSource { get; set; }
        public bool InfoIsOwned { get; set; }
        public string InfoOwnerInformation { get; set; }
        
        public CadConnectorModel()
        {
        }
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this );
        }

        /// <summary>
        /// Accepts exactly three comma-separated runs of digits, dots and minus signs with nothing
        /// else around them, so "1.5,-2,0" matches while "1, 2, 3" (spaces) or a fourth value does
        /// not.
        /// </summary>
        private static string _xyzPattern = @"^(?<x>[0-9\.\-]+?),(?<y>[0-9\.\-]+?),(?<z>[0-9\.\-]+?)$";
        private static Regex _xyzRegex = new Regex(_xyzPattern);

        public static string SerializeMany(List<CadConnectorModel> cadConnectorModels)
        {
            List<string> serializedValues = new List<string>();
            foreach (CadConnectorModel connectorModel in cadConnectorModels)
            {
                string serializedValue = connectorModel.Serialize();
                serializedValues.Add(serializedValue);
            }
            return "[" + string.Join(",", serializedValues) + "]";
        }

        /// <summary>
        /// Because DeSerializeOne returns null for connectors without a usable coordinate, those
        /// entries are left out of the returned list.
        /// </summary>
        public static List<CadConnectorModel> DeSerializeMany(string json)
        {
            List<CadConnectorModel> connectorModels = new List<CadConnectorModel>();
            try
            {
                JArray array = JArray.Parse(json);
                foreach (var item in array.Children<JObject>())
                {
                    CadConnectorModel valueModel = DeSerializeOne(item.ToString());
                    if (valueModel != null)
                    {
                        connectorModels.Add(valueModel);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return connectorModels;
        }

        /// <summary>
        /// Returns null when Coordinate is blank, fails the pattern, has a part that does not parse
        /// as a number, or gives a point almost equal to the origin.
        /// </summary>
        public static CadConnectorModel DeSerializeOne(string json)
        {
            CadConnectorModel connectorModel = JsonConvert.DeserializeObject<CadConnectorModel>(json);
            if (!string.IsNullOrWhiteSpace(connectorModel.Coordinate))
            {
                var match = _xyzRegex.Match(connectorModel.Coordinate);
                if (match.Success && double.TryParse(match.Groups["x"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
                    && double.TryParse(match.Groups["y"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double y)
                    && double.TryParse(match.Groups["z"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double z))
                {
                    // Each component is divided by 12 before the point is built; for example a
                    // Coordinate of "24,-12,6" becomes XYZ(2, -1, 0.5).
                    connectorModel.CoordinateXYZ = new XYZ(x / 12.0, y / 12.0, z / 12.0);
                }
            }
            // A coordinate of "0,0,0" parses but is rejected here just like a missing one.
            return connectorModel.CoordinateXYZ == null || connectorModel.CoordinateXYZ.IsAlmostEqualTo(XYZ.Zero) ? null : connectorModel;
        }
    }
}
