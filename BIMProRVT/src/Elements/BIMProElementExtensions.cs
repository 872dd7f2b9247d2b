using System;
using System.Collections.Generic;
using System.Linq;
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;
using Creation;

namespace Elements
{
    /// <summary>
    /// Helper class to aid with BimProElements
    /// </summary>
    public static class BIMProElementExtensions
    {
        /// <summary>
        /// Groups a collection of BimPro Elements by collinearity to a internally created line
        /// The internally created line is created from all connectors.
        /// </summary>
        /// <param name="elements">The elements to group.</param>
        /// <param name="elementPool">Creation pool to create the grouping line to.</param>
        /// <param name="includeOlets">Flag to also check Lets and taps.</param>
        /// <param name="options">Options to apply to the grouping line.</param>
        /// <returns>A collection of groupings lines and their associated BimProElements.</returns>
        internal static Dictionary<GroupingLine, List<BIMProElement>> GroupByCollinearLine(
            this IEnumerable<BIMProElement> elements, ObjectPool<ITraversable> elementPool,
            bool includeOlets = false, GroupingLineOptions options = null)
        {
            // Curve connectors are left out, so each group key comes only from the other
            // connectors; an element appears once per group but can sit in several groups when its
            // connectors lie on different lines.
            var returnValue = elements
                .SelectMany(x => x.ConnectorDatas)
                .Where(x => x.RevitConnectorType != RevitConnectorType.Curve)
                .GroupBy(x => x.ToGroupingLineWithLength(GroupingLine.Check.Parallel | GroupingLine.Check.Colinear, options, 100d))
                .ToDictionary(x => x.Key, y => y.Select(x => x.Owner).OfType<BIMProElement>().Distinct().ToList());
            // Without olets, each group lists only elements that have a non-curve connector on
            // that line.
            if (!includeOlets)
            {
                return returnValue;
            }

            // Retain Connectors that are connectors to taps and olets. Then group them on the same line as the taps and olets
            // such that they can be grouped together

            var oletTaps = elements.Where(x => x.IsOLetOrTap)
                .SelectMany(x => x.ConnectorDatas.Where(y => y.ConnectedConnector?.Owner != null && y.ConnectedConnector.Owner is BIMProElement)
                    .Select(y =>
                        new ValueTuple<ConnectorData, BIMProElement>(x.ConnectorDatas.FirstOrDefault(z => z != y), y.ConnectedConnector.Owner as BIMProElement)))
                .Where(x => x.Item2 != null && !x.Item1.VectorDirection.IsParallelTo(x.Item2.Basis.X, 0.0017453292519943296)).GroupBy(x => x.Item2.ConnectorDatas.FirstOrDefault().ToGroupingLineWithLength(
                                GroupingLine.Check.Parallel | GroupingLine.Check.Colinear, options, 100d)).ToList();

            // An olet or tap joins the line of the element it connects to, added to an existing
            // group or starting a new one; AddRange does not remove duplicates here.
            foreach (var oletTap in oletTaps)
            {
                if (returnValue.ContainsKey(oletTap.Key))
                {
                        returnValue[oletTap.Key].AddRange(oletTap.Select(y => y.Item1.Owner).OfType<BIMProElement>());
                }
                else
                {
                    returnValue.Add(oletTap.Key, oletTap.Select(y => y.Item1.Owner).OfType<BIMProElement>().ToList());
                }
            }

            // Without olets, each list holds distinct elements.
            return returnValue;
        }
    }
}
