/*
 * Holds extension helpers for connectors. One turns a connector's point and direction into a
 * GroupingLine. The other orders a connector list to follow the sizes written in a part size
 * string such as "6x4". It parses each size token from fractional inches into decimal feet and
 * matches it against each connector's first size. Connectors that no token claims are then placed
 * by comparing them with the last token.
 */
using System.Collections.Generic;
using System.Linq;

using BradeLia.Geometry;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;

namespace BradeLia.Geometry
{
    internal static class ConnectorDataExtensions
    {
        /// <summary>
        /// The line starts at the connector's point and runs along its direction, with a default
        /// length of 100.
        /// </summary>
        internal static GroupingLine ToGroupingLineWithLength(this ConnectorData connector, GroupingLine.Check checks, GroupingLineOptions options = null, double length = 100.0)
        {
            return new GroupingLine(connector.VectorCoordinate, connector.VectorDirection, false, checks, options, length);
        }

        public static List<ConnectorData> GetOrderedConnectorDatas(this List<ConnectorData> connectorDatas, string partSize)
        {
            var _sizeOrderedConnectorDatas = new List<ConnectorData>();

            // Order X
            char[] delimSep = partSize != null && partSize.ToLower().Contains('x') ? new char[] { 'x', 'X' } :
                              partSize != null && partSize.Contains('-') ? new char[] { '-' } :
                              null;
            if (delimSep != null && delimSep.Any())
            {
                var sizes = partSize.Split(delimSep, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (var s in sizes)
                {
                    // 1 greatest size = DN x DN', etc
                    // 2 greatest size = DN750', etc
                    var sizeStr = s.Replace("ø", string.Empty).Replace("Ø", string.Empty).Replace("-", " ");
                    // The token is read as fractional inches and converted to decimal feet, for
                    // example "6" to 0.5. Connector sizes are therefore expected in feet.
                    Length _sizeLength = new Length(sizeStr, LengthUnits.FractionalInches) { Units = LengthUnits.DecimalFeet };
                    // Each token claims the first connector not yet claimed whose first size
                    // matches within 1e-9, so two equal tokens claim two different connectors.
                    var face = connectorDatas.FirstOrDefault(p => p != null && p.Sizes.Count > 0 && System.Math.Abs(p.Sizes[0] - _sizeLength[LengthUnits.DecimalFeet]) <= 0.000000001 && !_sizeOrderedConnectorDatas.Contains(p));
                    if (face != null) _sizeOrderedConnectorDatas.Add(face);
                }
                //Not explicitly callout every taper size, i.e. @PTC (PWOS)
                var otherConnectorDatas = connectorDatas.Except(_sizeOrderedConnectorDatas).ToList();
                if (otherConnectorDatas.Count > 0)
                {
                    var lastConnectorSize = sizes.LastOrDefault();
                    // If the last token is blank, the unclaimed connectors are not added at all.
                    if (!string.IsNullOrWhiteSpace(lastConnectorSize))
                    {
                        Length _sizeLength = new Length(lastConnectorSize.Replace("ø", string.Empty).Replace("Ø", string.Empty), LengthUnits.FractionalInches) { Units = LengthUnits.DecimalFeet };
                        foreach (var otherConnectorData in otherConnectorDatas)
                        {
                            // Unclaimed connectors with no sizes are dropped from the result on
                            // this path.
                            if (otherConnectorData != null && otherConnectorData.Sizes.Count > 0)
                            {
                                if (System.Math.Abs(otherConnectorData.Sizes[0] - _sizeLength[LengthUnits.DecimalFeet]) <= 0.000000001)
                                {
                                    _sizeOrderedConnectorDatas.Add(otherConnectorData);
                                }
                                else
                                {
                                    _sizeOrderedConnectorDatas.Insert(0, otherConnectorData);
                                }
                            }
                        }
                    }
                }
            }
            else _sizeOrderedConnectorDatas = connectorDatas;
            // Get rid of any nulls in the list
            _sizeOrderedConnectorDatas = _sizeOrderedConnectorDatas.Where(p => p != null).ToList();

            return _sizeOrderedConnectorDatas;
        }
    }
}
