/*
 * Collects the MEP connectors of Revit elements: it finds an element's connector manager by the
 * element's kind, then filters the connectors (open, by type, by origin and size) and sorts them
 * by Id. The element overloads of GetConnectorsSortedById resolve the manager through
 * GetConnectorManager and hand it to the manager overloads, which pass its ConnectorSet to the set
 * overload that does the filtering and ordering. The filtering uses ConnectorHasOriginAndSize and
 * ConnectorHasOrigin. Failures are logged through Log.Instance and turned into an empty list,
 * false or null, so callers never see the exception. The methods keep no shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Revit.Extensions;

namespace BradeLia.Revit.ElementDistillation
{
    internal static class Connectors
    {
        /// <summary>
        /// Connectors whose IsConnected throws are left out quietly; a null manager throws here.
        /// </summary>
        public static List<Connector> GetOpenConnectors(this Element element)
        {
            ConnectorManager manager = element.GetConnectorManager();
            List<Connector> openConnectors = [];

            foreach (Connector connector in manager.Connectors)
            {
                // Each connector gets its own try, so one connector that throws does not stop the
                // others from being checked.
                try
                {
                    if (!connector.IsConnected)
                    {
                        openConnectors.Add(connector);
                    }
                }
                catch
                {

                }
            }
            // Connectors come back in the manager's enumeration order, unsorted, unlike the
            // GetConnectorsSortedById overloads.
            return openConnectors;
        }

        /// <summary>
        /// Returns null for null, deleted or unsupported elements and when lookup throws, so
        /// callers must check.
        /// </summary>
        public static ConnectorManager GetConnectorManager(this Element element)
        {
            try
            {
                // Validity is checked before any type test, so a deleted element gives null before
                // any of its properties is read.
                if (element == null || !element.IsValidObject)
                {
                    return null;
                }
                else if (element is MEPCurve mepCurve)
                {
                    return mepCurve?.ConnectorManager;
                }
                else if (element is FabricationPart fabPart)
                {
                    return fabPart?.ConnectorManager;
                }
                else if (element is MEPSystem mepSystem)
                {
                    return mepSystem?.ConnectorManager;
                }
                else if (element is FamilyInstance familyInstance)
                {
                    // A family instance without an MEP model yields null through the conditional
                    // chain rather than throwing.
                    return familyInstance?.MEPModel?.ConnectorManager;
                }
            }
            catch (Exception caughtException)
            {
                Log.Instance.Error(caughtException);
            }
            // Reached for element kinds outside the four tested above and after a logged
            // exception.
            return null;
        }

        internal static List<Connector> GetConnectorsSortedById(this Element element, bool mustHaveOrigin = true)
        {
            try
            {
                ConnectorManager connectorManager = element.GetConnectorManager();

                // No manager means no connectors, so the result is an empty list rather than null.
                if (connectorManager == null)
                    return [];

                // This category is listed without requiring size; other elements require origin
                // only, with no size check.
                if (element.Category != null && element.Category.Id.GetValue_Integer() == -2008203)
                {
                    return connectorManager.GetConnectorsSortedById(mustHaveOrigin, false);
                }
                else
                {
                    // This goes through the single-flag manager overload. That overload checks the
                    // owner's category again and, for other categories, passes mustHaveSize as
                    // true. So with the default mustHaveOrigin of true, a connector is kept only
                    // if it has both origin and size.
                    return connectorManager.GetConnectorsSortedById(mustHaveOrigin);
                }
            }
            catch (Exception caughtException)
            {
                Log.Instance.Error(caughtException);
            }
            return [];
        }

        /// <summary>
        /// Unlike the overload above, this one does no category check: both flags reach the set
        /// overload unchanged.
        /// </summary>
        internal static List<Connector> GetConnectorsSortedById(this Element element, bool mustHaveOrigin, bool mustHaveSize)
        {
            try
            {
                ConnectorManager connectorManager = element.GetConnectorManager();

                if (connectorManager == null)
                    return [];

                return connectorManager.GetConnectorsSortedById(mustHaveOrigin, mustHaveSize);
            }
            catch (Exception caughtException)
            {
                Log.Instance.Error(caughtException);
            }
            return [];
        }

        internal static List<Connector> GetConnectorsSortedById(this ConnectorManager connectorManager, bool mustHaveOrigin)
        {
            try
            {
                if (connectorManager != null)
                {
                    // Unlike the element overload, the default here requires both origin and size
                    // except for this category.
                    if (connectorManager.Owner.Category != null && connectorManager.Owner.Category.Id.GetValue_Integer() == -2008203)
                    {
                        return connectorManager.GetConnectorsSortedById(mustHaveOrigin, false);
                    }
                    else
                    {
                        // This skips the two-flag manager overload and filters the manager's
                        // ConnectorSet directly, with the size check forced on.
                        return connectorManager.Connectors.GetConnectorsSortedById(mustHaveOrigin, true);
                    }
                }
            }
            catch (Exception caughtException)
            {
                Log.Instance.Error(caughtException);
            }

            return [];
        }

        internal static List<Connector> GetConnectorsSortedById(this ConnectorManager connectorManager, bool mustHaveOrigin, bool mustHaveSize)
        {
            try
            {
                if (connectorManager != null)
                {
                    // The set overload does the real work; this layer only guards against a null
                    // manager and logs failures.
                    return connectorManager.Connectors.GetConnectorsSortedById(mustHaveOrigin, mustHaveSize);
                }
            }
            catch (Exception caughtException)
            {
                Log.Instance.Error(caughtException);
            }
            return [];
        }

        /// <summary>
        /// Results are ordered by connector Id; on a failure midway the partly filled, unsorted
        /// list is returned.
        /// </summary>
        internal static List<Connector> GetConnectorsSortedById(this ConnectorSet connectorSet, bool mustHaveOrigin, bool mustHaveSize)
        {
            List<Connector> connectors = [];

            try
            {
                if (connectorSet == null)
                {
                    return connectors;
                }

                foreach (Connector conn in connectorSet)
                {
                    // mustHaveSize matters only when mustHaveOrigin is true. With mustHaveOrigin
                    // false, the last branch keeps every connector, whatever mustHaveSize says.
                    if (mustHaveOrigin && mustHaveSize)
                    {
                        if (conn.ConnectorHasOriginAndSize())
                        {
                            connectors.Add(conn);
                        }
                    }
                    else if (mustHaveOrigin)
                    {
                        if (conn.ConnectorHasOrigin())
                        {
                            connectors.Add(conn);
                        }
                    }
                    else
                    {
                        connectors.Add(conn);
                    }
                }

                // The sort is ascending by Id; for example, connectors with Ids 2, 0 and 1 come
                // back as 0, 1, 2. It runs only after the loop finishes, which is why an exception
                // inside the loop leaves the list unsorted.
                connectors = connectors.OrderBy(conn => conn.Id).ToList();
            }
            catch (Exception caughtException)
            {
                Log.Instance.Error(caughtException);
            }

            return connectors;
        }

        public static bool ConnectorHasOriginAndSize(this Connector connector)
        {
            // A connector that is no longer valid gives false without reading any of its
            // properties. Because && short-circuits, Domain is read only after the origin test
            // passes.
            if (connector.IsValidObject)
            {
                try
                {
                    // Electrical connectors and those with a zero domain value count as having no
                    // size.
                    return ConnectorHasOrigin(connector) && (connector.Domain != Domain.DomainElectrical) && (uint)connector.Domain != 0;
                }
                catch (Exception caughtException)
                {
                    Log.Instance.Error(caughtException);
                }
            }

            return false;
        }

        public static bool ConnectorHasOrigin(this Connector connector)
        {
            // This is the same validity guard as above; ConnectorHasOriginAndSize relies on this
            // method for its origin part.
            if (connector.IsValidObject)
            {
                try
                {
                    // The listed connector types, plus the raw value 128, have no usable origin;
                    // invalid or failing connectors also return false.
                    return (int)connector.ConnectorType != 128
                        && connector.ConnectorType != ConnectorType.Undefined
                        && connector.ConnectorType != ConnectorType.Logical
                        && connector.ConnectorType != ConnectorType.Reference
                        && connector.ConnectorType != ConnectorType.MasterSurface;
                }
                catch (Exception caughtException)
                {
                    Log.Instance.Error(caughtException);
                }
            }

            return false;
        }

        internal static IEnumerable<Connector> GetConnectorsByType(this Element element, ConnectorType type)
        {
            // Returns null, not empty, when the element has no connector manager.
            ConnectorManager connCol = element.GetConnectorManager();
            if (connCol == null)
            {
                return null;
            }

            List<Connector> connectors = new();

            // The type must match exactly, so asking for End leaves out every other type. A
            // manager with no matching connectors gives an empty list, not null.
            foreach (Connector connector in connCol.Connectors)
            {
                if (connector.ConnectorType == type)
                {
                    connectors.Add(connector);
                }
            }

            return connectors;
        }

        internal static bool HasRoundConnectors(Element element)
        {
            IEnumerable<Connector> connectors = element.GetConnectorsByType(ConnectorType.End);
            // Without a connector manager the answer is false. So such an element is neither round
            // nor rectangular, while an element with a manager but no End connectors is both.
            if (connectors == null)
            {
                return false;
            }

            // An element with no End connectors counts as all round, since All is true on an empty
            // list; the same holds for the rectangular check below.
            return connectors.All(c => c.Shape == ConnectorProfileType.Round);
        }

        internal static bool HasRectConnector(Element element)
        {
            // Only End connectors are looked at; connectors of every other type do not affect the
            // shape result.
            IEnumerable<Connector> connectors = element.GetConnectorsByType(ConnectorType.End);
            if (connectors == null)
            {
                return false;
            }

            // Oval counts as rectangular here. An element with one Round and one Rectangular End
            // connector gets false from both this method and HasRoundConnectors.
            return connectors.All(c => c.Shape == ConnectorProfileType.Rectangular || c.Shape == ConnectorProfileType.Oval);
        }
    }
}
