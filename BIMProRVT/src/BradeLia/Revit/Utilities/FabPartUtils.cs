/*
 * Static helpers that read Revit fabrication parts. They classify a part by matching keywords in
 * its family name or descriptions, and they estimate its length, endpoints and diameter from its
 * centerline or from its piping connectors. They also list a fabrication service's buttons palette
 * by palette and collect the duct, pipe and hanger fabrication parts of a document. The methods
 * share no state and need no call order. GetLength, GetFabPipeEndpoints and GetDiameter fall back
 * on the part's ConnectorManager when direct geometry gives no answer, and they use only
 * piping-domain connectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Logging;
using BradeLia.Revit.Data;
using BradeLia.Revit.FabricationParts;
using BradeLia.Revit.ElementDistillation;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using ConnectorSet = Autodesk.Revit.DB.ConnectorSet;
using Transaction = Autodesk.Revit.DB.Transaction;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace BradeLia.Revit.Utilities
{
    internal class FabPartUtils
    {
        /// <summary>
        /// Determine type of the FabPart
        /// </summary>
        /// <param name="fabPart"></param>
        /// <returns>FpFabricationPartType</returns>
        public static FpFabricationPartType GetFabPartType(FabricationPart fabPart)
        {
            var famType = Data.FabricationParts.GetFabPartFamilyName(fabPart).ToLower();
            var retVal = FpFabricationPartType.Invalid;
            // A family name of "default" is treated as carrying no type keyword and is replaced by
            // the part's long description.
            if (famType == "default")
            {
                famType = fabPart.ProductLongDescription.ToLower();
            }

            // If the text is still empty, the short description is tried, and after that the
            // alias.
            if (string.IsNullOrEmpty(famType))
            {
                famType = fabPart.ProductShortDescription.ToLower();
            }

            if (string.IsNullOrEmpty(famType))
            {
                famType = fabPart.Alias.ToLower();
            }

            // Keywords are tested in this fixed order and the first match decides the type. A text
            // holding both "90" and "tee" gives Elbow_90, because the bare angle tests come first.
            // "pipe" is tested before "valve", so "pipe valve" gives Pipe.
            if (famType.Contains("coupling") || famType.Contains("coup"))
            {
                retVal = FpFabricationPartType.Coupling;
            }
            else if (famType.Contains("cross"))
            {
                retVal = FpFabricationPartType.Cross;
            }
            else if (famType.Contains("elbow"))
            {
                // Inside the elbow branch "45" is checked before "90", and an elbow with neither
                // angle gets the generic Elbow type.
                if (famType.Contains("45"))
                {
                    retVal = FpFabricationPartType.Elbow_45;
                }
                else if (famType.Contains("90"))
                {
                    retVal = FpFabricationPartType.Elbow_90;
                }
                else
                {
                    retVal = FpFabricationPartType.Elbow;
                }
            }
            else if (famType.Contains("90"))
            {
                retVal = FpFabricationPartType.Elbow_90;
            }
            else if (famType.Contains("45"))
            {
                retVal = FpFabricationPartType.Elbow_45;
            }
            else if (famType.Contains("flange"))
            {
                retVal = FpFabricationPartType.Flange;
            }
            else if (famType.Contains("tee"))
            {
                // "reduc" also matches "reducing", so "tee reducing" gives Tee_Reducing and any
                // other tee gives Tee.
                if (famType.Contains("reducing") || famType.Contains("reduc"))
                {
                    retVal = FpFabricationPartType.Tee_Reducing;
                }
                else
                {
                    retVal = FpFabricationPartType.Tee;
                }
            }
            else if (famType.Contains("o-let"))
            {
                // An o-let with "thread" in its text is threaded, and every other o-let, including
                // one naming neither kind, is classed as weld.
                if (famType.Contains("thread"))
                {
                    retVal = FpFabricationPartType.Thread_O_Let;
                }
                else
                {
                    retVal = FpFabricationPartType.Weld_O_Let;
                }
            }
            else if (famType.Contains("saddle"))
            {
                retVal = FpFabricationPartType.Saddle;
            }
            else if (famType.Contains("strain"))
            {
                retVal = FpFabricationPartType.Strainer;
            }
            else if (famType.Contains("hose"))
            {
                retVal = FpFabricationPartType.Hose;
            }
            else if (famType.Contains("pipe"))
            {
                retVal = FpFabricationPartType.Pipe;
            }
            else if (famType.Contains("valve"))
            {
                // Valve subtypes are also tried in order, with the first hit winning. Short stems
                // such as "butt", "need" and "pist" match parts of words, and "red" is tried near
                // the end. For example "gate valve" gives Valve_Gate, "pressure reducing valve"
                // gives Valve_Pressure_Reducing, and a valve matching no stem gives plain Valve.
                if (famType.Contains("ball"))
                {
                    retVal = FpFabricationPartType.Valve_Ball;
                }
                else if (famType.Contains("butt") || famType.Contains("fly"))
                {
                    retVal = FpFabricationPartType.Valve_Butterfly;
                }
                else if (famType.Contains("check"))
                {
                    retVal = FpFabricationPartType.Valve_Check;
                }
                else if (famType.Contains("choke"))
                {
                    retVal = FpFabricationPartType.Valve_Choke;
                }
                else if (famType.Contains("clap"))
                {
                    retVal = FpFabricationPartType.Valve_Clapper;
                }
                else if (famType.Contains("diap"))
                {
                    retVal = FpFabricationPartType.Valve_Diaphragm;
                }
                else if (famType.Contains("disc"))
                {
                    retVal = FpFabricationPartType.Valve_Disc;
                }
                else if (famType.Contains("gate"))
                {
                    retVal = FpFabricationPartType.Valve_Gate;
                }
                else if (famType.Contains("globe"))
                {
                    retVal = FpFabricationPartType.Valve_Globe;
                }
                else if (famType.Contains("knife"))
                {
                    retVal = FpFabricationPartType.Valve_Knife;
                }
                else if (famType.Contains("need"))
                {
                    retVal = FpFabricationPartType.Valve_Needle;
                }
                else if (famType.Contains("plug"))
                {
                    retVal = FpFabricationPartType.Valve_Plug;
                }
                else if (famType.Contains("pinch"))
                {
                    retVal = FpFabricationPartType.Valve_Pinch;
                }
                else if (famType.Contains("pist"))
                {
                    retVal = FpFabricationPartType.Valve_Piston;
                }
                else if (famType.Contains("pop"))
                {
                    retVal = FpFabricationPartType.Valve_Poppet;
                }
                else if (famType.Contains("spool"))
                {
                    retVal = FpFabricationPartType.Valve_Spool;
                }
                else if (famType.Contains("therm") || famType.Contains("expan"))
                {
                    retVal = FpFabricationPartType.Valve_Thermal_Expansion;
                }
                else if (famType.Contains("press") || famType.Contains("red"))
                {
                    retVal = FpFabricationPartType.Valve_Pressure_Reducing;
                }
                else
                {
                    retVal = FpFabricationPartType.Valve;
                }
            }
            else if (famType.Contains("pump"))
            {
                retVal = FpFabricationPartType.Pump;
            }
            else if (famType.Contains("hyd"))
            {
                retVal = FpFabricationPartType.Hydrant;
            }
            else if (famType.Contains("fdc"))
            {
                retVal = FpFabricationPartType.FDC;
            }
            else if (famType.Contains("gauge"))
            {
                retVal = BradeLia.Revit.FabricationParts.FpFabricationPartType.Gauge;
            }
            else if (famType.Contains("meter"))
            {
                retVal = BradeLia.Revit.FabricationParts.FpFabricationPartType.Meter;
            }
            // Invalid comes back when no keyword matched, for example for a text like "support".
            return retVal;
        }

        internal static List<FabricationServiceButton> GetServiceButtons(FabricationService service)
        {
            var list = new List<FabricationServiceButton>();

            // A null service yields an empty list rather than null.
            if (service==null) return list;

            // Each palette index is used as a group index, and buttons are concatenated in palette
            // order, then button order.
            for (var groupIndex = 0;groupIndex<service.PaletteCount;groupIndex++)
            {
                list.AddRange(GetServiceGroupButtons(service,groupIndex));
            }
            return list;
        }

        internal static List<FabricationServiceButton> GetServiceGroupButtons(FabricationService service, int groupIndex)
        {
            var list = new List<FabricationServiceButton>();
            // The service is not null-checked here, so callers must pass a non-null service, as
            // GetServiceButtons does.
            var buttonCount = service.GetButtonCount(groupIndex);
            for (var buttonIndex = 0;buttonIndex<buttonCount;buttonIndex++)
            {
                var button = service.GetButton(groupIndex,buttonIndex);
                // Null buttons are skipped, so the list can hold fewer entries than buttonCount.
                if (button != null) list.Add(button);
            }
            return list;
        }

        /// <summary>
        /// For a given Fabrication Part, uses the centerline length if > 0, then
        /// uses locations from the fabrication connectors, if present.There's no
        /// guarantee that the largest distance found is the actual length of the part.
        /// </summary>
        /// <param name="fabPart"></param>
        /// <returns></returns>
        public static double GetLength(FabricationPart fabPart)
        {
            if (fabPart==null) return 0;
            var retVal = 0.0;

            // near as I can tell, this is the easiest method.
            retVal = fabPart.CenterlineLength;
            // A positive centerline length is returned directly, and connectors are consulted only
            // when it is zero or less.
            if (retVal > 0.0) return retVal;

            var connectors = fabPart.ConnectorManager.Connectors;
            if (connectors==null) return 0;
            Connector connector1 = null;
            Connector connector2 = null;
            Connector connector3 = null;
            Connector connector4 = null;
            foreach (Connector connector in connectors)
            {
                // Only piping connectors that have an origin and size count, and only the first
                // four in enumeration order are kept. Any further connectors are ignored.
                if (!Connectors.ConnectorHasOriginAndSize(connector) || connector.Domain != Domain.DomainPiping)
                    continue;
                if (connector1 == null)
                    connector1 = connector;
                else if (connector2 == null)
                    connector2 = connector;
                else if (connector3 == null)
                    connector3 = connector;
                else if (connector4 == null)
                    connector4 = connector;
            }

            var connector1Origin = connector1?.Origin;
            var connector2Origin = connector2?.Origin;
            var connector3Origin = connector3?.Origin;
            var connector4Origin = connector4?.Origin;
            // The six slots hold the six pairwise distances among up to four connectors. A pair
            // with a missing connector leaves its slot at 0.
            var distances = new double[6];
            if (connector1Origin!=null&&connector2Origin!=null) distances[0] = connector1Origin.DistanceTo(connector2Origin);
            if (connector1Origin!=null&&connector3Origin!=null) distances[1] = connector1Origin.DistanceTo(connector3Origin);
            if (connector1Origin!=null&&connector4Origin!=null) distances[2] = connector1Origin.DistanceTo(connector4Origin);
            if (connector2Origin!=null&&connector3Origin!=null) distances[3] = connector2Origin.DistanceTo(connector3Origin);
            if (connector2Origin!=null&&connector4Origin!=null) distances[4] = connector2Origin.DistanceTo(connector4Origin);
            if (connector3Origin!=null&&connector4Origin!=null) distances[5] = connector3Origin.DistanceTo(connector4Origin);
            // The result is the largest pairwise distance, compared against the non-positive
            // centerline value still in retVal. For example, origins (0,0,0), (3,4,0) and (3,0,0)
            // give distances 5, 3 and 4, so 5 is returned. With fewer than two qualifying
            // connectors no distance is filled.
            foreach (var distance in distances)
            {
                if (distance > retVal) retVal = distance;
            }
            return retVal;
        }

        public static void GetFabPipeEndpoints(FabricationPart fabPart, out XYZ start, out XYZ end)
        {
            // Both outputs start as null, so a caller sees null for any endpoint that could not be
            // found.
            start = end = null;

            // A location curve supplies both ends at once; a null Curve leaves both null.
            if (fabPart.Location is LocationCurve locationCurve)
            {
                start = locationCurve.Curve?.GetEndPoint(0);
                end = locationCurve.Curve?.GetEndPoint(1);
            }
            // The fallback takes the first qualifying piping connector's origin as start and the
            // next as end. With fewer than two such connectors, end, or both outputs, stay null.
            // fabPart itself is not null-checked.
            if (start == null || end == null)
            {
                var connectors = fabPart.ConnectorManager.Connectors;
                foreach (Connector connector in connectors)
                {
                    if (connector.Domain != Domain.DomainPiping) continue;
                    if (start == null)
                    {
                        if (Connectors.ConnectorHasOriginAndSize(connector) && connector.Origin != null)
                            start = connector.Origin;
                    }
                    else if (end == null && Connectors.ConnectorHasOriginAndSize(connector) && connector.Origin != null)
                        end = connector.Origin;
                }
            }
        }

        /// <summary>
        /// For a given Fabrication Part, returns twice the radius of the first piping connector with a nonzero radius
        /// </summary>
        /// <param name="fabPart"></param>
        /// <returns></returns>
        public static double GetDiameter(FabricationPart fabPart)
        {
            if(fabPart==null) return 0;
            var retVal = 0.0;
            var connectors = fabPart.ConnectorManager.Connectors;
            foreach (Connector connector in connectors)
            {
                if (connector.Domain != Domain.DomainPiping) continue;
                // The check runs before the next connector is read, so the first nonzero radius
                // wins and connectors reporting radius 0 are passed over.
                if (retVal > 0.0) break;
                try
                {
                    retVal = connector.Radius * 2;
                }
                catch (Exception exception)
                {
                    // A failure to read Radius is logged and the loop moves on to the next
                    // connector. If no connector yields a radius, 0 is returned.
                    Log.Instance.Error(exception);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns all the Connectors for a given Fabrication Part
        /// </summary>
        /// <param name="fabPart"></param>
        /// <returns></returns>
        public static ConnectorSet GetConnectors(FabricationPart fabPart)
        {
            return fabPart.ConnectorManager.Connectors;
        }
        
        /// <summary>
        /// Retrieves all the fabrication ductwork, pipework and hanger parts in a document
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static IEnumerable<FabricationPart> GetITMParts(Document doc)
        {
            // Ductwork, pipework and hanger fabrication categories are combined into one filter,
            // so a single collector pass returns all three.
            var filter = new ElementMulticategoryFilter(new List<BuiltInCategory>()
            {
                BuiltInCategory.OST_FabricationDuctwork,
                BuiltInCategory.OST_FabricationPipework,
                BuiltInCategory.OST_FabricationHangers
            });
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.WherePasses(filter);
            var elements = collector.ToElements();
            // OfType drops any collected element that is not a FabricationPart, and it runs lazily
            // over the list already gathered by ToElements.
            return elements.OfType<FabricationPart>();
        }

    }
}
