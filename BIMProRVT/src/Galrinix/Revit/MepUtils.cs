/*
 * Extension helpers used around MEP elements: size and insulation queries, lookup by unique id,
 * interactive picking in the host or linked models, level lookup, grouping by vertical spacing,
 * and location-line recovery. Every size and insulation query builds a fresh wrapper through
 * MepSystem.GetMepSystem, so unsupported elements throw ArgumentException there. The id lookups
 * try Document.GetElement first and only then scan non-type elements in the supported categories.
 * PickGalrinixLinked controls the placement options bar and must remove it on every exit path.
 */
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.UI.Bars;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Net.Collections.Generic_Classes;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Reflection;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Parameters;
using BradeLia.Revit.Urid;
using Autodesk.Revit.DB;
using Galrinix.Revit.Filters;
using Galrinix.Static;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrinix.Revit
{
    internal static class MepUtils
    {
        /// <summary>
        /// The orientation default here is true, while the abstract method defaults to false. The
        /// value given here is passed through explicitly, so this default is the one that applies.
        /// </summary>
        internal static MepSize GetOuterMepSize(this Element mep, bool includeInsulation, bool considerOrientation = true)
            => MepSystem.GetMepSystem(mep).GetOuterMepSize(includeInsulation, considerOrientation);

        internal static MepSize GetInnerMepSize(this Element mep, bool includeInsulation)
            => MepSystem.GetMepSystem(mep).GetInnerMepSize(includeInsulation);

        internal static MepSize GetMainPrimaryMepSize(this Element mep, bool includeInsulation = false, bool considerOrientation = true)
            => MepSystem.GetMepSystem(mep).GetMainPrimaryMepSize(includeInsulation, considerOrientation);

        /// <summary>
        /// When includeInsulation is false, 0 is returned before GetMepSystem runs, so an
        /// unsupported element does not throw in that case.
        /// </summary>
        internal static double GetMepInsulationThickness(this Element mep, bool includeInsulation)
        {
            if (!includeInsulation)
            {
                return 0.0;
            }

            return MepSystem.GetMepSystem(mep).GetInsulationThickness();
        }

        /// <summary>
        /// A null element or includeInsulation false yields a default spec: empty name, thickness 0
        /// and empty overall size.
        /// </summary>
        internal static InsulationSpecification GetMepInsulationSpecification(this Element mep, bool includeInsulation)
        {
            if (mep is not null && includeInsulation)
            {
                IMepSystem mepSystem = MepSystem.GetMepSystem(mep);
                return new InsulationSpecification
                {
                    Name = mepSystem.GetInsulationSpecification(),
                    Thickness = mepSystem.GetInsulationThickness(),
                    OveralSize = mepSystem.GetOverallSize()
                };
            }

            return new InsulationSpecification();
        }

        /// <summary>
        /// Merges the specs of several elements. Distinct names and overall sizes are joined with
        /// ", "; for example, names "A", "", "A" give "A, ". Thickness becomes VARIES_VALUE when
        /// more than one distinct value exists; thicknesses 0.1, 0.1, 0.2 give VARIES_VALUE, and
        /// 0.1, 0.1 give 0.1. An empty or null input returns a default spec.
        /// </summary>
        internal static InsulationSpecification GetGalrinixInsulationSpecification(this IEnumerable<Element> galrinix, bool includeInsulation)
        {
            if (galrinix is null || !galrinix.Any() || !includeInsulation)
            {
                return new InsulationSpecification();
            }

            // insulationSpecs is a lazy query, so each Distinct, Count and FirstOrDefault below
            // enumerates it again and re-reads each element's parameters.
            IEnumerable<InsulationSpecification> insulationSpecs = galrinix.Select(mep => mep.GetMepInsulationSpecification(includeInsulation));

            IEnumerable<string> uniqueNames = insulationSpecs.Select(isp => isp.Name).Distinct();
            IEnumerable<double> uniqueThicknesses = insulationSpecs.Select(isp => isp.Thickness).Distinct();
            IEnumerable<string> uniqueOverallSizes = insulationSpecs.Select(isp => isp.OveralSize).Distinct();

            return new InsulationSpecification
            {
                Name = String.Join(", ", uniqueNames),
                Thickness = uniqueThicknesses.Count() > 1 ? Constants.VARIES_VALUE : uniqueThicknesses.FirstOrDefault(),
                OveralSize = String.Join(", ", uniqueOverallSizes)
            };
        }

        /// <summary>
        /// Returns null when the id matches neither the direct lookup nor any non-type element in
        /// the supported categories.
        /// </summary>
        internal static Element GetMep(this Document doc, string uniqueId)
        {
            Element mep = doc.GetElement(uniqueId);
            if (mep is null)
            {
                ElementFilter iConsFilter = new LogicalOrFilter(MepFilter.SUPPORTED_GALRINIX.Select(cat => (ElementFilter)new ElementCategoryFilter(cat)).ToList());
                mep = new FilteredElementCollector(doc).WhereElementIsNotElementType().WherePasses(iConsFilter).ToElements().FirstOrDefault(mep => mep.UniqueId.Equals(uniqueId));
            }

            return mep;
        }

        /// <summary>
        /// Keyed by unique id, so repeated ids in the input yield one element, and ids that resolve
        /// nowhere are silently left out. The category scan runs only when direct lookup missed
        /// some ids.
        /// </summary>
        internal static IEnumerable<Element> GetGalrinix(this Document doc, IEnumerable<string> uniqueIds)
        {
            Dictionary<string, Element> galrinix = new Dictionary<string, Element>();
            HashSet<string> remainingUids = new HashSet<string>(uniqueIds);

            foreach (string uid in uniqueIds)
            {
                Element mep = doc.GetElement(uid);

                if (mep != null)
                {
                    galrinix[uid] = mep;
                    remainingUids.Remove(uid);
                }
            }

            if (remainingUids.Count > 0)
            {
                ElementFilter iConsFilter = new LogicalOrFilter(MepFilter.SUPPORTED_GALRINIX.Select(cat => (ElementFilter)new ElementCategoryFilter(cat)).ToList());

                foreach (Element mep in new FilteredElementCollector(doc).WhereElementIsNotElementType().WherePasses(iConsFilter).ToElements())
                {
                    if (remainingUids.Contains(mep.UniqueId))
                    {
                        galrinix[mep.UniqueId] = mep;
                        remainingUids.Remove(mep.UniqueId);

                        // Stops the collector scan as soon as every missing id has been resolved.
                        if (remainingUids.Count == 0)
                        {
                            break;
                        }
                    }
                }
            }

            return galrinix.Values;
        }

        /// <summary>
        /// True when no element is null and each passes the filter for the given shape. An empty
        /// sequence therefore returns true.
        /// </summary>
        internal static bool AreGalrinix(this IEnumerable<Element> elements) => AreGalrinix(elements, MepSystemShape.ANY);
        internal static bool AreGalrinix(this IEnumerable<Element> elements, MepSystemShape type)
        {
            return !elements.Any(p => p == null || !MepFilter.GetInstance(type).AllowElement(p));
        }

        /// <summary>
        /// Any exception thrown during picking, including the one Revit raises when the user
        /// cancels, is logged and leaves the returned list empty.
        /// </summary>
        internal static List<Element> PickGalrinix(this UIDocument uIDocument, Rules.HangerRuleAssignment hangerRuleAssignment = Rules.HangerRuleAssignment.ANY, bool withFittings = false)
        {
            List<Element> elements = new List<Element>();

            try
            {
                elements = uIDocument.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, MepFilter.GetInstance(hangerRuleAssignment, withFittings)).Select(reference => { return uIDocument.Document.GetElement(reference.ElementId); }).Where(e => e != null).ToList();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            return elements;
        }

        /// <summary>
        /// Groups picked elements by the document they live in. Picking starts in host mode and
        /// loops: after each exception the linked flag is taken from the options bar, the bar is
        /// removed, and picking is retried with a new bar. The loop ends when picking succeeds, or
        /// when the bar's state is NEW, in which case the exception is logged.
        /// </summary>
        internal static List<SelectedGroup> PickGalrinixLinked(this UIDocument uIDocument, Rules.HangerRuleAssignment hangerRuleAssignment = Rules.HangerRuleAssignment.ANY, bool withFittings = false)
        {
            Dictionary<string, SelectedGroup> selectedGroups = new Dictionary<string, SelectedGroup>();

            PlacementOptionBar placementOptions = null;

            try
            {
                // Configs
                IList<Reference>? pickedReferences = null;
                MepFilter hangerFilter = MepFilter.GetInstance(hangerRuleAssignment, withFittings);
                // Set after GetInstance, so the first pick is always in host mode whatever the
                // filter held before.
                hangerFilter.AllowLinkedModels = false;

                while (true)
                {
                    try
                    {
                        placementOptions = new PlacementOptionBar(hangerFilter.AllowLinkedModels);

                        RibbonController.ShowOptionsBar(placementOptions, false);

                        pickedReferences = uIDocument.Selection.PickObjects(hangerFilter.AllowLinkedModels ? ObjectType.LinkedElement : ObjectType.Element, hangerFilter);

                        break;
                    }
                    catch (Exception ex)
                    {
                        hangerFilter.AllowLinkedModels = placementOptions.IsLinked;

                        if (placementOptions.State == RigPlacementMode.NEW)
                        {
                            Log.Instance.Error(ex);
                            break;
                        }

                        RibbonController.HideOptionsBar();
                        RibbonController.RemoveOptionsBar();
                    }
                }

                // Host elements are grouped under the project information UniqueId, and linked
                // elements under their link instance's UniqueId, each group keeping the document
                // that owns its element ids.
                if (pickedReferences != null)
                {
                    foreach (Reference reference in pickedReferences)
                    {
                        Element element = uIDocument.Document.GetElement(reference);
                        string groupId = uIDocument.Document.ProjectInformation.UniqueId;
                        Document document = uIDocument.Document;
                        RevitLinkInstance? linkInstance = null;

                        if (reference.LinkedElementId != null)
                        {
                            // For a link pick, GetElement on the host document returns the link
                            // instance; the actual element is then resolved in the link document.
                            if (element is RevitLinkInstance linkedRvtModel)
                            {
                                linkInstance = linkedRvtModel;
                                document = linkedRvtModel.GetLinkDocument();

                                element = document.GetElement(reference.LinkedElementId);
                                groupId = linkedRvtModel.UniqueId;
                            }
                        }

                        if (!selectedGroups.ContainsKey(groupId))
                        {
                            selectedGroups.Add(groupId, new SelectedGroup(document, linkInstance, new List<ElementId>()));
                        }

                        selectedGroups[groupId].ElementIds.Add(element.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            finally
            {
                // Runs on every exit path, so a bar created by any loop pass is removed even after
                // an error.
                if (placementOptions != null)
                {
                    RibbonController.HideOptionsBar();
                    RibbonController.RemoveOptionsBar();
                }
            }

            return selectedGroups.Values.ToList();
        }

        /// <summary>
        /// Falls back to MEPCurve.ReferenceLevel when LevelId does not resolve to a Level. Other
        /// elements then return null.
        /// </summary>
        internal static Level GetMepLevel(this Element mep)
        {
            Level level = mep.Document.GetElement(mep.LevelId) as Level;

            if (level is null)
            {
                if (mep is MEPCurve mepCurve)
                {
                    return mepCurve.ReferenceLevel;
                }
            }

            return level;
        }

        /// <summary>
        /// Sorts elements by the Z of their location-line center (0 without a line) and sweeps
        /// upward. A new column starts when an element's bottom lies above maxBoundary by more than
        /// tolerance. maxBoundary moves only when a column starts. Example: A at z 0, height 1 sets
        /// 0.5. B at z 1, height 0.8 has bottom 0.6, so it starts a new column with boundary 1.4. C
        /// at z 1.5, height 0.4 has bottom 1.3 and joins B.
        /// </summary>
        internal static List<List<Element>> GroupGalrinixBySpacing(this IEnumerable<Element> galrinix, bool includeInsulation, double tolerance = 1e-5)
        {
            // First would throw on an empty list; this check turns that case into a clear argument
            // error. Null entries are dropped below, but an input of only nulls still reaches
            // First and throws.
            galrinix.ThrowIfNullOrEmpty(nameof(galrinix));

            // ToDictionary throws if the same element key appears twice.
            Dictionary<Element, double> galrinixOffsets = galrinix.Where(mep => mep != null).ToDictionary(mep => mep, mep =>
            {
                Line line = mep.GetLocationCurveLine();
                return line == null ? 0.0 : GeometryUtils.GetCenter(line).Z;
            });

            List<Element> sortedGalrinix = galrinixOffsets.Keys.OrderBy(mep => galrinixOffsets[mep]).ToList();
            List<List<Element>> columns = new List<List<Element>>();

            Element firstElem = sortedGalrinix.First();
            double maxBoundary = galrinixOffsets[firstElem] + (firstElem.GetOuterMepSize(includeInsulation).Height / 2.0);
            List<Element> currentColumn = new List<Element>();

            foreach (Element mep in sortedGalrinix)
            {
                double halfHeight = mep.GetOuterMepSize(includeInsulation).Height / 2.0;
                double offset = galrinixOffsets[mep];
                double islandDiff = offset - halfHeight;

                // The first check keeps an element with its column when its bottom equals the
                // boundary within 1e-6. The second does the same when the gap does not exceed
                // tolerance.
                if (islandDiff.IsGreaterThan(maxBoundary, 1e-6) && (islandDiff - maxBoundary).IsGreaterThan(tolerance, 1e-6))
                {
                    // Element is in new column
                    columns.Add(currentColumn);
                    maxBoundary = offset + halfHeight;
                    currentColumn = new List<Element>();
                }

                currentColumn.Add(mep);
            }

            // Adds the last open column, which the loop never closes.
            columns.Add(currentColumn);

            return columns;
        }

        /// <summary>
        /// Uses the location curve line when present. Otherwise it tries only elements with exactly
        /// two End connectors: the nearest line from the element's geometry instance, transformed
        /// into model coordinates, or else a bound line between the two connector origins. Any
        /// other element returns null.
        /// </summary>
        internal static Line GetMepLocationLine(this Element mep)
        {
            Line curveLine = mep.GetLocationCurveLine();

            if (curveLine == null)
            {
                List<Connector> connectors = mep.GetConnectorsByType(ConnectorType.End).ToList();

                if (connectors != null && connectors.Count() == 2)
                {
                    GeometryInstance geomInstance = mep.ExtractGeometryInstance();

                    if(geomInstance != null)
                    {
                        curveLine = geomInstance.ExtractNearestLine(geomInstance.Transform.Origin, Transform.CreateTranslation(XYZ.Zero), HangerFittingRotation.NONE)?.CreateTransformed(geomInstance.Transform) as Line;
                    }

                    if (curveLine == null)
                    {
                        curveLine = Line.CreateBound(connectors[0].Origin, connectors[1].Origin);
                    }
                }
            }

            return curveLine;
        }
    }
}
