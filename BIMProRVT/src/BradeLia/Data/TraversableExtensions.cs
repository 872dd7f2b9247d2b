using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

using BradeLia.Common.Enumerations;
using BradeLia.Geometry;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.System_Classes;

using Elements;

using GSU = BradeLia.Maths.Geometry.GroupingLine.Check;

namespace BradeLia.Data
{
    /// <summary>
    /// Extension Methods on ITraversable
    /// </summary>
    public static class TraversableExtensions
    {
        /// <summary>
        /// True when one of the connectors of the first element is connected to the last element
        /// </summary>
        public static bool IsConnectedTo(this ITraversable first, ITraversable last)
        {
            // The Id comparison is exact and case-sensitive. Connectors with a blank owner id
            // never match.
            return first.ConnectorDatas.Any(x => !string.IsNullOrWhiteSpace(x.ConnectedConnectorOwnerId) && x.ConnectedConnectorOwnerId == last.Id);
        }

        /// <summary>
        /// True when a connector of the first element lies on a parallel connector of the last element within the tolerance
        /// </summary>
        public static bool IsAlmostConnectedTo(this ITraversable first, ITraversable last, Length offsetTolerance = null, Angle rotationTolerance = null)
        {
            // When no tolerance is given, the default is one thirty-second of an inch. A null
            // rotation tolerance is passed on to IsParallelTo unchanged.
            Length tolerance = offsetTolerance ?? Length.OneThirtySecondInch;
            return first.ConnectorDatas.Any(x => last.ConnectorDatas.Any(y =>
                y.VectorDirection.IsParallelTo(x.VectorDirection, rotationTolerance)
                && y.VectorCoordinate.IsAlmostEqualTo_Point(x.VectorCoordinate, tolerance[tolerance.Units])));
        }

        /// <summary>
        /// Takes a collection of collinear elements and splits them into different groups where ever there is an element with multiple directions
        /// That isn't a Wye or a Tee
        /// </summary>
        /// <param name="splitAtTeesAndWyes">True to split at Tees and Wyes. When False Tees and Wyes are combined with other collinear elemenst</param>
        internal static List<(GroupingLine line, List<T> elements)> SplitAtMultiDirections<T>(this Dictionary<GroupingLine, List<T>> linesWithCollinearElements, bool inclueElbowPairs = true, bool splitAtTeesAndWyes = false) where T : ITraversable
        {
            Func<List<T>, bool> canCreateMultiDirectionHandler = (List<T> elements) =>
            {
                // A group is kept if it has more than two elements or contains any element that is
                // not multi-direction. Plain runs therefore always survive.
                if (elements.Count > 2 || elements.Any(x => !FormTypes.IsMultiDirection(x.FormType)))
                {
                    return true;
                }
                // A group of exactly two multi-direction elements, such as an elbow pair, is kept
                // only when the two are connected or nearly connected.
                if (inclueElbowPairs && elements.Count == 2)
                {
                    T first = elements.First();
                    T last = elements.Last();
                    return first.IsConnectedTo(last) || first.IsAlmostConnectedTo(last);
                }
                return false;
            };

            // With splitAtTeesAndWyes false, only multi-direction elements other than tees and
            // wyes act as split points.
            Func<T, bool> wherePredicate = (T element) => splitAtTeesAndWyes ? FormTypes.IsMultiDirection(element.FormType) : FormTypes.IsMultiDirection(element.FormType) && !FormTypes.IsTeeOrWye(element.FormType);

            List<(GroupingLine line, List<T> elements)> resultList = new List<(GroupingLine line, List<T> elements)>();
            foreach (KeyValuePair<GroupingLine, List<T>> group in linesWithCollinearElements)
            {
                List<(GroupingLine line, List<T> elements)> results = group.Value
                    // Sorted by the first connector to know which connected to which
                    .SortInDirection(group.Key.Direction, x => x.ConnectorDatas.FirstOrDefault()?.AsVector3() ?? Vector3.Zero)
                    // Group by multi-direction items, splitting at teeAndWyes based on splitAtTeesAndWyes
                    .SplitBy(wherePredicate)
                    // split based on canCreateMultiDirectionHandler (see above)
                    .Where(canCreateMultiDirectionHandler)
                    .Select(x => (line: group.Key, elements: x))
                    .ToList();
                resultList.AddRange(results);
            }
            return resultList;
        }

        /// <summary>
        /// Split a collection of elements based on the connectivity of each element
        /// </summary>
        /// <param name="linesWithCollinearElements">A list of tuples containing a grouping line and elements.</param>
        internal static List<(GroupingLine line, List<T> elements)> SplitByConnectivity<T>(this IEnumerable<(GroupingLine line, List<T> elements)> linesWithCollinearElements) where T : ITraversable
        {
            // Splits each run wherever an element is neither connected nor within a quarter inch
            // of the next element. The marked element is the boundary passed to SplitBy.
            List<(GroupingLine line, List<T> elements)> elementsByConnectivity = new List<(GroupingLine line, List<T> elements)>();
            foreach (var group in linesWithCollinearElements)
            {
                List<T> sortedElements = group.elements
                    .SortInDirection(group.line.Direction, x => x.ConnectorDatas.FirstOrDefault()?.AsVector3() ?? Vector3.Zero)
                    .ToList();
                HashSet<string> splittingElements = sortedElements
                    .Select((element, index) => (element, index))
                    .Where(x =>
                    {
                        if (x.index < group.elements.Count - 1)
                        {
                            var nextElement = sortedElements[x.index + 1];
                            if (nextElement != null && !x.element.IsConnectedTo(nextElement))
                            {
                                // A quarter inch is wider than the default tolerance, so small
                                // modelling gaps still count as continuous.
                                return !x.element.IsAlmostConnectedTo(nextElement, new Length("1/4''"));
                            }
                        }
                        return false;
                    }).Select(x => x.element.Id).ToHashSet();

                var linesGroupedByConnectivity = sortedElements.SplitBy(x => splittingElements.Contains(x.Id), false).Select(x => (group.line, x));
                elementsByConnectivity.AddRange(linesGroupedByConnectivity);
            }
            return elementsByConnectivity;
        }

        /// <summary>
        /// Reusable code for parsing <see cref="ConnectorData"/> objects to collinearity lines
        /// </summary>
        internal static Dictionary<GroupingLine, List<TResult>> GroupByCollinearLine<T, TResult>(this IEnumerable<T> elements, Func<string, ITraversable> iTraversableCreator, Func<ITraversable, TResult> selector, bool includeOlets = false, GroupingLineOptions options = null, Action<GroupingLine, ConnectorData> debuggingDrawMethod = null)
            where T : ITraversable
            where TResult : class
        {
            // Curve-type connectors are excluded. Each remaining connector maps its owner to a
            // directional line, and Distinct stops an owner with two connectors on one line from
            // appearing twice.
            var resultList = elements.SelectMany(x => x.ConnectorDatas).Where(x => x.RevitConnectorType != RevitConnectorType.Curve)
                .GroupBy(x => x.ToGroupingLineWithLength(GSU.Colinear | GSU.Parallel, options))
                .ToDictionary(x => x.Key, y => y.Select(x => selector(x.Owner)).Distinct().ToList());

            if (!includeOlets)
            {
                return resultList;
            }

            // For olets and taps, each connected connector pairs the element's other connector
            // with the element it is connected to.
            var oletsTapsOnTheSameLine = elements
                .Where(x => FormTypes.IsOLetOrTap(x.FormType))
                .SelectMany(x => x.ConnectorDatas.Where(y => y.ConnectedConnectorOwnerId != null)
                    .Select(y => (x.ConnectorDatas.FirstOrDefault(z => !ReferenceEquals(z, y)), iTraversableCreator(y.ConnectedConnectorOwnerId))))
                // Exclude parallel connections
                .Where(x => !x.Item1.VectorDirection.IsParallelTo(x.Item2.ConnectorDatas.FirstOrDefault()?.VectorDirection ?? Vector3.Zero))
                .GroupBy(x => ConvertConnector(x.Item2.ConnectorDatas.FirstOrDefault()))
                .ToList();
            foreach (var lineGroup in oletsTapsOnTheSameLine)
            {
                // Olets are attached to the line of the host element. If that line already exists,
                // they are appended without de-duplication.
                if (resultList.ContainsKey(lineGroup.Key))
                {
                    resultList[lineGroup.Key].AddRange(lineGroup.Select(y => selector(y.Item1.Owner)));
                }
                else
                {
                    resultList.Add(lineGroup.Key, lineGroup.Select(y => selector(y.Item1.Owner)).ToList());
                }
            }

            return resultList;
            GroupingLine ConvertConnector(ConnectorData connector)
            {
                // These need to have a length so they are directional!
                return connector.ToGroupingLineWithLength(GSU.Colinear | GSU.Parallel, options);
            }
        }

        internal static string ReadGuid(this ITraversable traversable)
        {
            return ParseRevitUniqueIdWithoutEpisodeId(traversable.UniqueId);
        }

        /// <summary>
        /// A Revit UniqueId is a 36-character GUID, a dash, and 8 hex digits. The last 8 GUID hex
        /// digits are XORed with that suffix.
        /// </summary>
        internal static string ParseRevitUniqueIdWithoutEpisodeId(string revitUniqueId)
        {
            int hexFormat = int.Parse(revitUniqueId.Substring(37), System.Globalization.NumberStyles.AllowHexSpecifier);

            int guidSuffix = int.Parse(revitUniqueId.Substring(28, 8), System.Globalization.NumberStyles.AllowHexSpecifier);
            // For example, a GUID tail of "0000000a" and a suffix of "00000003" give "00000009".
            // Values at or above 0x80000000 parse as negative ints, and "x8" formats them back to
            // the same 8 digits.
            int derivedId = guidSuffix ^ hexFormat;

            return $"{revitUniqueId.Substring(0, 28)}{derivedId.ToString("x8")}";
        }
    }
}
