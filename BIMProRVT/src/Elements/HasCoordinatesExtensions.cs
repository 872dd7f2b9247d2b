using System;
using System.Collections.Generic;
using BradeLia.Geometry;
using BradeLia.Logging;

namespace Elements
{
    internal static class HasCoordinatesExtensions
    {
        /// <summary>
        /// Returns a list of CoordinateModels for connectors and the center coordinates
        /// </summary>
        /// <param name="element"></param>
        /// <returns>Returns the center coordinate for multi-direction elements followed by the connector coordinates</returns>
        internal static List<CoordinateModel> GetCoordinates(this IHasCoordinates element)
        {
            var returnList = new List<CoordinateModel>();
            try
            {
                // Only multi-direction form types contribute a centre point, and it always comes
                // before the connectors.
                var segment = FormTypes.IsMultiDirection(element.FormType) ? element.GetCenter() : null;
                if (segment != null) returnList.Add(segment);
                foreach (var connector in element.ConnectorDatas)
                {
                    returnList.Add(connector);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            return returnList;
        }
    }
}
