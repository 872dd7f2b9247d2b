/*
 * Extension methods that turn a Revit element's connectors into ConnectorData records, find the
 * connector nearest a point, and read a connector's profile shape and sizes. The data builders
 * take connectors from Connectors.GetConnectorsSortedById, pass each one to
 * ConnectorData_Revit.Create with either an element list and form type or an object pool and
 * traversable, and drop null results. The nearest-connector searches scan elements, connector
 * managers or connector lists, and consider only connectors that pass
 * Connectors.ConnectorHasOriginAndSize. Some of them can also filter by connection state. The
 * shape and size lookups map Revit profile types to ConnectorShape and wrap raw dimensions as
 * Length values in fractional foot-inches.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Data;
using BradeLia.Common.Enumerations;
using BradeLia.Geometry;
using BradeLia.Maths.Units;
using static BradeLia.Revit.Traversal.Selections;
using System.Collections.Generic;
using System.Linq;
using Creation;


namespace BradeLia.Revit.ElementDistillation
{

    public static class Connectors_Extension
    {
        #region Fields

        /// <summary>
        /// Maps each of the four Revit profile types used here to the matching ConnectorShape.
        /// GetConnectorShape reads it by indexer, so a profile value not listed here has no entry.
        /// </summary>
        private static Dictionary<ConnectorProfileType, ConnectorShape> connectorShapeMapping { get; } = new Dictionary<ConnectorProfileType, ConnectorShape>
        {
            { ConnectorProfileType.Invalid, ConnectorShape.Invalid }
            ,{ ConnectorProfileType.Round, ConnectorShape.Round }
            ,{ ConnectorProfileType.Rectangular, ConnectorShape.Rectangular }
            ,{ ConnectorProfileType.Oval, ConnectorShape.Oval }
        };
        #endregion

        #region Internal/Public Functions

        /// <summary>
        /// Passes the same traversable both as the traversable argument and, through its Element,
        /// as the element whose connectors are read.
        /// </summary>
        internal static List<ConnectorData_Revit> GetConnectionDataRevit_Unsorted(this ITraversable_Revit traversableRevit
                                                                                , ObjectPool<ITraversable> elementPool)
        {
            return GetConnectionDataRevit_Unsorted(elementPool
                                                 , traversableRevit
                                                 , traversableRevit.Element);
        }

        /// <summary>
        /// This does not deal with samples or interlocks, and is purely getting the connectors in Revit order.
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="formType"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        public static List<ConnectorData_Revit> GetConnectionDataRevit_Unsorted(this IEnumerable<Element> elements
                                                                            , BradeLia.Common.Enumerations.FormType formType
                                                                            , Element element)
        {
            // ToList runs the lazy query once, so ConnectorData_Revit.Create is called for every
            // connector now rather than each time the result is enumerated.
            return getRevitConnections().ToList();

            IEnumerable<ConnectorData_Revit> getRevitConnections()
            {
                // Create can return null for a connector, and those entries are dropped. The
                // remaining records keep the order the connectors were returned in.
                return Connectors.GetConnectorsSortedById(element, true).Select(p => ConnectorData_Revit.Create(elements, formType, p)).Where(p => p != null);
            }
        }

        /// <summary>
        /// This does not deal with samples or interlocks, and is purely getting the connectors in Revit order.
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="formType"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        public static List<ConnectorData> GetConnectionData_Unsorted(this IEnumerable<Element> elements,
                                                                      BradeLia.Common.Enumerations.FormType formType, Element element)
        {
            return getRevitConnections().ToList();

            IEnumerable<ConnectorData> getRevitConnections()
            {
                // OfType<ConnectorData> only widens each ConnectorData_Revit to its base type for
                // the list. Nulls were already removed by the Where before it.
                return Connectors.GetConnectorsSortedById(element, true).Select(p => ConnectorData_Revit.Create(elements, formType, p)).Where(p => p != null).OfType<ConnectorData>();
            }
        }

        /// <summary>
        /// This overload builds records from the object pool and traversable instead of an element
        /// list and form type. Otherwise it follows the same fetch, create and drop-null steps.
        /// </summary>
        public static List<ConnectorData_Revit> GetConnectionDataRevit_Unsorted(ObjectPool<ITraversable> elementPool
                                                                           , ITraversable traversable
                                                                           , Element element)
        {
            return getRevitConnections().ToList();

            IEnumerable<ConnectorData_Revit> getRevitConnections()
            {
                return Connectors.GetConnectorsSortedById(element, true).Select(p => ConnectorData_Revit.Create(elementPool, traversable, p)).Where(p => p != null);
            }

        }

        /// <summary>
        /// Like the wrapper above, but returns the records typed as the base ConnectorData.
        /// </summary>
        internal static List<ConnectorData> GetConnectionData_Unsorted(this ITraversable_Revit traversableRevit
                                                                      , ObjectPool<ITraversable> elementPool)
        {
            return GetConnectionData_Unsorted(elementPool
                                            , traversableRevit
                                            , traversableRevit.Element);
        }

        public static List<ConnectorData> GetConnectionData_Unsorted(ObjectPool<ITraversable> elementPool
                                                               , ITraversable traversable
                                                               , Element element)
        {
            return getRevitConnections().ToList();

            IEnumerable<ConnectorData> getRevitConnections()
            {
                return Connectors.GetConnectorsSortedById(element, true).Select(p => ConnectorData_Revit.Create(elementPool, traversable, p)).Where(p => p != null).OfType<ConnectorData>();
            }
        }

        /// <summary>
        /// Includes Reducers.	   
        /// </summary>
        /// <param name="element"></param>
        /// <param name="coordinate"></param>
        /// <returns></returns>
        /// <remarks><![CDATA[ ID: 9F795871-5980-4B11-B625-6005DE258787 ]]></remarks>
        public static Connector GetClosestConnector(this Autodesk.Revit.DB.Element element, XYZ coordinate)
        {
            // If the element yields no connector manager, the null-conditional call makes the
            // whole method return null.
            var connectorManager = Connectors.GetConnectorManager(element);
            return connectorManager?.GetClosestConnector(coordinate);
        }


        /// <summary>
        /// Includes Reducers.	   
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="coordinate"></param>
        /// <returns></returns>
        /// <remarks><![CDATA[ ID: 9F795871-5980-4B11-B625-6005DE258787 ]]></remarks>
        public static Connector GetClosestConnector(this IEnumerable<Autodesk.Revit.DB.Element> elements, XYZ coordinate)
        {
            // Scans every connector of every element and keeps the nearest one. Because the
            // comparison is strict, a tie keeps the earlier connector. For a point at the origin
            // with candidates at distances 2, 1 and 1, the first connector at distance 1 wins. The
            // result is null if no connector passes the origin-and-size check.
            Connector result = null;
            foreach (var element in elements)
            {
                var connectors = Connectors.GetConnectorsSortedById(element, true);
                // Elements with no connectors yield null here and are skipped.
                if (connectors != null)
                    foreach (var connector in connectors)
                        if (Connectors.ConnectorHasOriginAndSize(connector))
                            if (result == null)
                                result = connector;
                            else if (coordinate.DistanceTo(connector.Origin) < coordinate.DistanceTo(result.Origin))
                                result = connector;

            }
            return result;
        }

        /// <summary>
        /// Excludes o-lets.
        /// </summary>
        /// <param name="straights"></param> 
        /// <returns></returns>
        /// <remarks><![CDATA[ ID: 00FF0CE8-983C-4500-AB5E-9DF9341B19EC ]]></remarks>
        public static Connector GetClosestConnector_NonOLets(this IEnumerable<Autodesk.Revit.DB.Element> straights, XYZ coordinate)
        {
            Connector result = null;
            foreach (var element in straights)
            {
                // Connectors of type Curve are removed before the distance scan, so only
                // connectors of the other types can be returned.
                var connectors = Connectors.GetConnectorsSortedById(element, true).Where(x => x.ConnectorType != ConnectorType.Curve).ToList();
                if (connectors != null)
                    foreach (var connector in connectors)
                        if (Connectors.ConnectorHasOriginAndSize(connector))
                            if (result == null)
                                result = connector;
                            else if (coordinate.DistanceTo(connector.Origin) < coordinate.DistanceTo(result.Origin))
                                result = connector;

            }
            return result;
        }


        /// <summary>
        /// A null isConnected means any connector qualifies. A true or false value means only
        /// connectors whose IsConnected equals it are considered. For example, with isConnected
        /// false, a connected connector at distance 1 loses to an unconnected one at distance 3.
        /// The result is null when no connector qualifies.
        /// </summary>
        public static Connector GetClosestConnector(this IEnumerable<Autodesk.Revit.DB.Element> elements, XYZ coordinate, bool? isConnected)
        {
            Connector result = null;
            foreach (var element in elements)
            {
                var connectors = Connectors.GetConnectorsSortedById(element, true);
                if (connectors != null)
                    foreach (var connector in connectors)
                        if (Connectors.ConnectorHasOriginAndSize(connector))
                            if (result == null)
                                if (!isConnected.HasValue)
                                    result = connector;
                                else if (connector.IsConnected == isConnected.Value)
                                    result = connector;
                                else
                                    continue;
                            else if (!isConnected.HasValue)
                                if (coordinate.DistanceTo(connector.Origin) < coordinate.DistanceTo(result.Origin))
                                    result = connector;
                                else
                                    continue;
                            else if (result == null && connector.IsConnected == isConnected.Value)
                                result = connector;
                            else if (coordinate.DistanceTo(connector.Origin) < coordinate.DistanceTo(result.Origin) && connector.IsConnected == isConnected.Value)
                                result = connector;
            }
            return result;
        }

        public static Connector GetClosestConnector(this ConnectorManager connectorManager, XYZ coordinate)
        {
            // The manager's connectors go to the List<Connector> overload below, so the result
            // follows the same nearest-wins and earlier-wins-on-tie rules.
            return GetClosestConnector(Connectors.GetConnectorsSortedById(connectorManager, true), coordinate);
        }

        public static Connector GetClosestConnector(this ConnectorManager connectorManager, XYZ coordinate, bool? isConnected)
        {
            return GetClosestConnector(Connectors.GetConnectorsSortedById(connectorManager, true), coordinate, isConnected);
        }

        /// <summary>
        /// Includes Reducers.	   
        /// </summary>
        /// <param name="connectors"></param>
        /// <param name="coordinate"></param>
        /// <returns></returns>
        /// <remarks><![CDATA[ ID: 9F795871-5980-4B11-B625-6005DE258787 ]]></remarks>
        public static Connector GetClosestConnector(this List<Connector> connectors, XYZ coordinate)
        {
            // Passing null for isConnected means connection state is ignored.
            return connectors.GetClosestConnector(coordinate, null);
        }

        /// <summary>
        /// Each connector must pass the origin-and-size check. When isConnected has a value, the
        /// connector's IsConnected must also match it. The first connector that qualifies seeds the
        /// result. Each later one replaces it only when it is strictly closer to the coordinate.
        /// </summary>
        public static Connector GetClosestConnector(this List<Connector> connectors, XYZ coordinate, bool? isConnected)
        {
            Connector result = null;
            foreach (var connector in connectors)
                if (Connectors.ConnectorHasOriginAndSize(connector))
                    if (result == null)
                        if (!isConnected.HasValue)
                            result = connector;
                        else if (connector.IsConnected == isConnected.Value)
                            result = connector;
                        else
                            continue;
                    else if (!isConnected.HasValue)
                        if (coordinate.DistanceTo(connector.Origin) < coordinate.DistanceTo(result.Origin))
                            result = connector;
                        else
                            continue;
                    else if (result == null && connector.IsConnected == isConnected.Value)
                        result = connector;
                    else if (coordinate.DistanceTo(connector.Origin) < coordinate.DistanceTo(result.Origin) && connector.IsConnected == isConnected.Value)
                        result = connector;

            return result;
        }

        #endregion

        /// <summary>
        /// A null connector gives Invalid. Otherwise the shape comes from the mapping dictionary.
        /// </summary>
        internal static ConnectorShape GetConnectorShape(this Connector revitConnector)
        {
            return revitConnector != null ? connectorShapeMapping[revitConnector.Shape] : ConnectorShape.Invalid;
        }

        /// <summary>
        /// Returns three zero lengths for a null connector or for an Invalid or unlisted shape.
        /// Otherwise the values come from the round or rectangular/oval helper.
        /// </summary>
        internal static (Length diameter, Length height, Length wid) GetConnectorSizes(this Connector revitConnector)
        {
            (Length diameter, Length height, Length wid) result = (0.0.asFractionFootInchesLength(), 0.0.asFractionFootInchesLength(), 0.0.asFractionFootInchesLength());
            if (revitConnector == null)
                return result;

            // A Curve-type connector takes its shape and dimensions from the first connector it
            // references whose owner is a fabrication part, duct, pipe, conduit or cable tray.
            var workingConnector = revitConnector.ConnectorType == ConnectorType.Curve
                                   ? revitConnector.AllRefs.OfType<Connector>()
                                                   .FirstOrDefault(p => p.Owner is FabricationPart
                                                                     || p.Owner is Autodesk.Revit.DB.Mechanical.Duct
                                                                     || p.Owner is Pipe
                                                                     || p.Owner is Autodesk.Revit.DB.Electrical.Conduit
                                                                     || p.Owner is Autodesk.Revit.DB.Electrical.CableTray)
                                   : revitConnector;
            // If no such referenced connector exists, the connector's own shape and sizes are
            // used.
            if (workingConnector == null)
                workingConnector = revitConnector;

            switch (workingConnector.Shape)
            {
                case ConnectorProfileType.Round:
                    return getSizes_Round(workingConnector);

                case ConnectorProfileType.Rectangular:
                case ConnectorProfileType.Oval:
                    return getSizes_RectangurlarOval(workingConnector);

                case ConnectorProfileType.Invalid:
                default:
                    return result;
            }
        }

        /// <summary>
        /// The diameter is twice the radius, and all three slots get that same value. For example,
        /// a radius of 0.25 gives 0.5 for each.
        /// </summary>
        private static (Length diameter, Length height, Length wid) getSizes_Round(Connector _workingConnector)
        {
            var value = _workingConnector.Radius * 2;
            return (value.asFractionFootInchesLength(), value.asFractionFootInchesLength(), value.asFractionFootInchesLength());
        }
        /// <summary>
        /// The first slot gets Width, the second gets Height, and the third gets their sum. For
        /// example, a width of 1.0 and a height of 0.5 give (1.0, 0.5, 1.5).
        /// </summary>
        private static (Length diameter, Length height, Length wid) getSizes_RectangurlarOval(Connector _workingConnector)
        {
            return (_workingConnector.Width.asFractionFootInchesLength()
                  , _workingConnector.Height.asFractionFootInchesLength()
                  , (_workingConnector.Width + _workingConnector.Height).asFractionFootInchesLength());
        }

        /// <summary>
        /// Wraps the raw double as a Length in FractionalFootInches units without changing the
        /// number.
        /// </summary>
        private static Length asFractionFootInchesLength(this double value)
        {
            return new Length(value, LengthUnits.FractionalFootInches);
        }
    }
}
