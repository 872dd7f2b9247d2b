/*
 * Builds size text for MEP elements from connector dimensions or, for fabrication aerators and
 * de-aerators, from the product size description. GetSizeParts yields one string per distinct
 * connector size, with each dimension multiplied by 12 and shown as fractional inches. GetSize
 * joins those parts, swapping the inner and outer delimiters for ducts. A second GetSize overload
 * joins parts the caller has already built.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZalraVel.Data
{
    public static class SizeComputableExtensions
    {
        /// <summary>
        /// delimiterSizePart separates the dimensions within one connector, such as width and
        /// height. The result can be empty when no connector has positive area and the description
        /// holds no size.
        /// </summary>
        public static List<string> GetSizeParts(this ISizeComputable sizeComputable, string delimiterSizePart)
        {
            List<string> parts = new List<string>();

            if (sizeComputable.RevitElementType == RevitElementType.FabricationPart && (sizeComputable.FormType == FormType.Aerator || sizeComputable.FormType == FormType.DeAerator))
            {
                // Aerator sizes come from the size description; a null description adds no part.
                string size = sizeComputable.ElementData.GetProperty(KeyDefs.Class.FabPart.ProductSizeDescription)?.DisplayValue;//BIM360-947Transition dimesnions of measurement to 1/16" fraction for Deaerators and Aerators

                // The first size of the description is read, fractions included, so "3/4\"" gives
                // 0.75 and "1-1/2\"" gives 1.5; text with no number adds no part.
                if (ObroLix.ProjectManagement.FabProObjectExtensions_Revit.tryParseFirstSize(size ?? string.Empty, out double sizeNumber))
                {
                    parts.Add(new Length(sizeNumber, LengthUnits.FractionalInches).DisplayValue);
                }
            }

            else if (sizeComputable.ConnectorDatas.OfType<ConnectorData>().Where(p => p.RevitConnectorType != RevitConnectorType.Curve).Count() == 3)
            {
                foreach (ConnectorData connectorData in sizeComputable.ConnectorDatas.Where(p => p != null && p.Area > 0))
                {
                    string tempString = string.Join(delimiterSizePart, connectorData.Sizes.Where(p => p > 0).Select(p => new Length(p * 12, LengthUnits.FractionalInches).DisplayValue));
                    parts.Add(tempString);
                }
                if (parts.Distinct().Count() == 1)
                {
                    parts = new List<string>() { parts.First() };
                }
            }
            else
            {
                // Other elements sort connectors by Id and keep only the first occurrence of each
                // size text. So a reducer with 4-inch and 3-inch ends gives two parts, and a run
                // with equal ends gives one.
                List<ConnectorData> sortedConnectorDatas = sizeComputable.ConnectorDatas.Where(p => p != null && p.Area > 0).OrderBy(p => p.Id).ToList();
                string tempString = string.Empty;
                foreach (ConnectorData connectorData in sortedConnectorDatas)
                {
                    // Unlike all other elements, bendy (ovalized and flex) gives bogus info. We will replace that with the square bounding box of the profile
                    // OR the width and length if the connector has it.
                    if (!connectorData.Length.HasValue || !connectorData.Width.HasValue)
                    {
                        tempString = string.Join(delimiterSizePart, connectorData.Sizes.Where(p => p > 0).Select(p => new Length(p * 12, LengthUnits.FractionalInches).DisplayValue));
                        if (!parts.Contains(tempString))
                        {
                            parts.Add(tempString);
                        }
                    }
                    else
                    {
                        // When both Width and Length are known they replace Sizes, in
                        // width-then-length order.
                        tempString = string.Join(delimiterSizePart, new List<string>() { new Length(connectorData.Width.Value * 12, LengthUnits.FractionalInches).DisplayValue, new Length(connectorData.Length.Value * 12, LengthUnits.FractionalInches).DisplayValue });
                    }

                    // Skips empty text and text already present, keeping parts in connector Id
                    // order.
                    if (!tempString.IsNullOrEmpty() && !parts.Contains(tempString))
                        parts.Add(tempString);
                }
            }
            return parts;
        }

        /// <summary>
        /// Joins parts the caller has already built, with delimiterDash between them for ducts and
        /// delimiterX otherwise. No parts give an empty string.
        /// </summary>
        internal static string GetSize(this ISizeComputable sizeComputable, string delimiterDash, string delimiterX, List<string> sizeParts)
        {
            string rawSize = string.Empty;
            string delimePartSize = delimiterX;
            if (sizeComputable.MepType == MepType.Duct)
            {
                delimePartSize = delimiterDash;
            }

            if (sizeParts.Count != 0)
            {
                rawSize = string.Join(delimePartSize, sizeParts);              
            }
            else
            {
                rawSize = string.Empty;
            }

            return rawSize;
        }

        /// <summary>
        /// The delimiters swap by MEP type. For ducts, a connector's dimensions are joined with
        /// delimiterX and connectors with delimiterDash, so connectors of 12 by 8 and 10 by 6
        /// inches read 12x8-10x6 in the Length display format. For other types, dimensions use
        /// delimiterDash and parts use delimiterX.
        /// </summary>
        public static string GetSize(this ISizeComputable sizeComputable, string delimiterDash, string delimiterX)
        {
            string rawSize = string.Empty;
            string delimePartSize = delimiterDash;
            string delimePart = delimiterX;
            if (sizeComputable.MepType == MepType.Duct)
            {
                delimePart = delimiterDash;
                delimePartSize = delimiterX;
            }

            List<string> sizeParts = GetSizeParts(sizeComputable, delimePartSize);

            if (sizeParts.Count != 0)
            {
                rawSize = string.Join(delimePart, sizeParts);
            }
            else
            {
                rawSize = string.Empty;
            }

            return rawSize;
        }

        /// <summary>
        /// Returns the text before the first parenthesized group when there is any, else the
        /// group's contents without brackets, else the input unchanged. So "4 (100)" gives "4 " and
        /// "(100)" gives "100". Text with "(" but no closing ")" does not match and is returned
        /// whole.
        /// </summary>
        static string getParentheticalSize(string partSize)
        {
            string parentheticalSizeRegex = @"\(([^)]*)\)";
            Match parentheticalSizeMatch = Regex.Match(partSize, parentheticalSizeRegex);
            if (!parentheticalSizeMatch.Success)
            {
                return partSize;
            }

            string prefix = partSize.Substring(0, partSize.IndexOf("("));
            if (prefix != null && prefix.Length > 0)
            {
                return prefix;
            }

            return parentheticalSizeMatch.Value.Replace("(", string.Empty).Replace(")", string.Empty);
        }

        /// <summary>
        /// Default "-" and "x" values in the form the GetSize delimiter arguments take.
        /// </summary>
        public static string DelimiterDash = "-";
        public static string DelimiterX = "x";
    }
}
