/*
 * Extension helpers that turn Revit elements into sizes, insulation data, vertical groups and
 * picked sets. Every size and insulation call builds a fresh MepSystem through
 * MepSystem.GetMepSystem, so nothing is cached, and an unsupported element throws there. Picking
 * runs Revit's selection UI with an option bar that lets the user switch between host and linked
 * models. Picked elements are grouped per source document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Model;
using DirectShapeControl.UI.Bars;
using RibbonController = DirectShapeControl.Ribbon.RibbonController;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using Galrinix.Revit.Filters;
using Galrinix.Revit.Systems;
using Rules;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;

namespace Galrinix.Revit
{
    internal static class MepUtils
    {
        /// <summary>
        /// considerOrientation defaults to true here and is passed to the system unchanged.
        /// </summary>
        internal static MepSize GetOuterMepSize(this Element mep, bool includeInsulation, bool considerOrientation = true)
        {
            return MepSystem.GetMepSystem(mep).GetOuterMepSize(includeInsulation, considerOrientation);
        }

        internal static MepSize GetInnerMepSize(this Element mep, bool includeInsulation)
        {
            return MepSystem.GetMepSystem(mep).GetInnerMepSize(includeInsulation);
        }

        internal static MepSize GetMainPrimaryMepSize(this Element mep)
        {
            return MepSystem.GetMepSystem(mep).GetMainPrimaryMepSize();
        }

        internal static double GetMepInsulationThickness(this Element mep, bool includeInsulation)
        {
            // Returns 0 before any MepSystem is built, so an unsupported element does not throw
            // when insulation is excluded.
            if (!includeInsulation)
                return 0;

            return MepSystem.GetMepSystem(mep).GetInsulationThickness();
        }

        internal static InsulationSpecification GetMepInsulationSpecification(this Element mep, bool includeInsulation)
        {
            // A null element or excluded insulation gives an empty specification: empty strings
            // and zero thickness.
            if (mep == null || !includeInsulation) return new InsulationSpecification();

            IMepSystem mepSystem = MepSystem.GetMepSystem(mep);
            return new InsulationSpecification()
            {
                Name = mepSystem.GetInsulationSpecification(),
                Thickness = mepSystem.GetInsulationThickness(),
                OveralSize = mepSystem.GetOverallSize()
            };
        }

        internal static InsulationSpecification GetGalrinixInsulationSpecification(this IEnumerable<Element> galrinix, bool includeInsulation)
        {
            if (galrinix == null || !galrinix.Any() || !includeInsulation) return new InsulationSpecification();

            // This Select is lazy, so each of the three Distinct queries below re-reads every
            // element's parameters.
            IEnumerable<InsulationSpecification> insulationSpecifications = galrinix.Select(mep => mep.GetMepInsulationSpecification(includeInsulation));
            IEnumerable<string> names = insulationSpecifications.Select(isp => isp.Name).Distinct();
            IEnumerable<double> thicknesses = insulationSpecifications.Select(isp => isp.Thickness).Distinct();
            IEnumerable<string> oveallSizes = insulationSpecifications.Select(isp => isp.OveralSize).Distinct();
            // Names and sizes are joined with commas after duplicates are removed, and an empty
            // string stays as its own entry. Thickness keeps the single shared value, or
            // VARIES_VALUE when the values differ. For example, thicknesses 0.5, 0.5 and 1 give
            // VARIES_VALUE, while names A, A and B give "A, B".
            return new InsulationSpecification() { Name = string.Join(", ", names), Thickness = thicknesses.Count() > 1 ? Static.Constants.VARIES_VALUE : thicknesses.FirstOrDefault(), OveralSize = string.Join(", ", oveallSizes) };
        }

        internal static Element GetMep(this Document doc, string uniqueId)
        {
            // A direct lookup by unique id is tried first. When it finds nothing, every non-type
            // element in the supported categories is scanned for a matching UniqueId, and null is
            // returned if none matches.
            Element mep = doc.GetElement(uniqueId);
            if (mep == null)
            {
                ElementFilter filter = new LogicalOrFilter(MepFilter.SUPPORTED_GALRINIX.Select(cat => (ElementFilter)new ElementCategoryFilter(cat)).ToList());
                mep = new FilteredElementCollector(doc).WhereElementIsNotElementType().WherePasses(filter).ToElements()
                    .FirstOrDefault(element => element.UniqueId.Equals(uniqueId));
            }
            return mep;
        }

        internal static bool AreGalrinix(this IEnumerable<Element> elements)
        {
            return AreGalrinix(elements, MepSystemShape.ANY);
        }

        internal static bool AreGalrinix(this IEnumerable<Element> elements, MepSystemShape type)
        {
            // True when no element is null and all pass the filter for the given shape. An empty
            // sequence gives true.
            return !elements.Any(p => p == null || !MepFilter.GetInstance(type).AllowElement(p));
        }

        internal static List<Element> PickGalrinix(this UIDocument uIDocument, HangerRuleAssignment hangerRuleAssignment = HangerRuleAssignment.ANY, bool withFittings = false)
        {
            List<Element> elements = new List<Element>();
            try
            {
                // References whose element no longer resolves are dropped. A cancelled pick or any
                // other exception is logged and leaves the list empty.
                elements = uIDocument.Selection.PickObjects(ObjectType.Element, MepFilter.GetInstance(hangerRuleAssignment, withFittings))
                    .Select(reference => uIDocument.Document.GetElement(reference.ElementId))
                    .Where(e => e != null)
                    .ToList();
            }
            catch (System.Exception e)
            {
                Log.Instance.Error(e);
            }

            return elements;
        }

        internal static List<SelectedGroup> PickGalrinixLinked(this UIDocument uIDocument, HangerRuleAssignment hangerRuleAssignment = HangerRuleAssignment.ANY, bool withFittings = false)
        {
            Dictionary<string, SelectedGroup> references = new Dictionary<string, SelectedGroup>();
            PlacementOptionBar placementOptionBar = null;
            try
            {
                IList<Reference> selections = null;
                MepFilter galrinix = MepFilter.GetInstance(hangerRuleAssignment, withFittings);
                // Picking starts in the host model.
                galrinix.AllowLinkedModels = false;
                // The pick is repeated after each interruption so the user can toggle linked-model
                // selection on the option bar; an interruption that is not a switch on the bar (a
                // cancelled pick) ends the loop without a selection.
                while (true)
                {
                    try
                    {
                        // A new option bar is built on each pass from the current linked flag, so
                        // the bar shows the mode that the next pick uses.
                        placementOptionBar = new PlacementOptionBar(galrinix.AllowLinkedModels);
                        RibbonController.ShowOptionsBar(placementOptionBar, false);
                        selections = uIDocument.Selection.PickObjects(
                            galrinix.AllowLinkedModels ? ObjectType.LinkedElement : ObjectType.Element,
                            galrinix);
                        break;
                    }
                    catch (System.Exception e)
                    {
                        // The linked flag is read back from the bar before the state check, so a
                        // switch takes effect on the next pass.
                        galrinix.AllowLinkedModels = placementOptionBar.IsLinked;
                        if (placementOptionBar.State != PlacementOptionBarState.SWITCH)
                        {
                            Log.Instance.Error(e);
                            break;
                        }
                        else
                        {
                            // The old bar is removed before the loop builds the next one.
                            RibbonController.HideOptionsBar();
                            RibbonController.RemoveOptionsBar();
                        }
                    }
                }

                if (selections != null)
                {
                    foreach (Reference selection in selections)
                    {
                        Element element = uIDocument.Document.GetElement(selection);
                        // Host elements are keyed by the project information's UniqueId and linked
                        // ones by the link instance's UniqueId, so each source document gets one
                        // SelectedGroup.
                        string linkedDocHash = uIDocument.Document.ProjectInformation.UniqueId;
                        Document doc = uIDocument.Document;
                        RevitLinkInstance revitLinkInstance = null;
                        if (selection.LinkedElementId != null)
                        {
                            // For a linked pick, GetElement returns the link instance. The element
                            // itself is then fetched from the linked document by LinkedElementId.
                            if (element is RevitLinkInstance link)
                            {
                                revitLinkInstance = link;
                                doc = link.GetLinkDocument();
                                element = doc.GetElement(selection.LinkedElementId);
                                linkedDocHash = link.UniqueId;
                            }
                        }

                        if (!references.ContainsKey(linkedDocHash))
                        {
                            references.Add(linkedDocHash, new SelectedGroup(doc, revitLinkInstance, new List<ElementId>()));
                        }

                        references[linkedDocHash].ElementIds.Add(element.Id);
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Instance.Error(e);
            }
            finally
            {
                // The bar is hidden and removed on every exit path, including errors.
                if (placementOptionBar != null)
                {
                    RibbonController.HideOptionsBar();
                    RibbonController.RemoveOptionsBar();
                }
            }
            // An empty list results when nothing was picked or the pick failed.
            return references.Values.ToList();
        }

        internal static Level GetMepLevel(this Element mep)
        {
            // When LevelId does not resolve to a Level, an MEP curve falls back to its reference
            // level. Any other element then gets null.
            bool isLevel = mep.Document.GetElement(mep.LevelId) is Level;

            if (!isLevel && mep is MEPCurve mepCurve)
                return mepCurve.ReferenceLevel;

            return isLevel ? mep.Document.GetElement(mep.LevelId) as Level : null;
        }

        internal static List<List<Element>> GroupGalrinixBySpacing(this IEnumerable<Element> galrinix, bool includeInsulation, double tolerance = 1e-05)
        {
            // Throws on a null or empty sequence, and null entries are skipped after that. A
            // duplicate element makes ToDictionary throw.
            galrinix.ThrowIfNullOrEmpty(nameof(galrinix));

            Dictionary<Element, double> galrinixOffsets = galrinix.Where(mep => mep != null).ToDictionary(mep => mep, mep =>
            {
                Line mepLine = mep.GetLocationCurveLine();
                // An element without a location line gets offset 0.
                return mepLine == null ? 0 : mepLine.GetCenter().Z;
            });

            // Elements are sorted by the Z of their line's centre, from bottom to top.
            List<Element> orderedGalrinix = galrinixOffsets.Keys.OrderBy(mep => galrinixOffsets[mep]).ToList();
            var groupedGalrinix = new List<List<Element>>();
            Element firstMep = orderedGalrinix.First();
            // prevMidPoint holds the upper edge of the current group: the centre plus half the
            // outer height. It is updated only when a group starts, so within a group it stays the
            // first element's upper edge.
            double prevMidPoint = galrinixOffsets[firstMep] + firstMep.GetOuterMepSize(includeInsulation).Height / 2;
            var group = new List<Element>();
            foreach (Element mep in orderedGalrinix)
            {
                double radius = mep.GetOuterMepSize(includeInsulation).Height / 2;
                double midPoint = galrinixOffsets[mep];
                double top = midPoint - radius;
                // top holds the centre minus half the height, which is the element's lower edge. A
                // new group starts when that edge is above the group's upper edge by more than
                // tolerance. For example, with an upper edge of 10.5, an element with centre 11.2
                // and height 0.4 has a lower edge of 11.0, which is 0.5 higher. A new group
                // starts, and its upper edge becomes 11.4.
                if (ScalarMath.IsGreaterThan(top, prevMidPoint) && ScalarMath.IsGreaterThan(top - prevMidPoint, tolerance))
                {
                    groupedGalrinix.Add(group);
                    prevMidPoint = midPoint + radius;
                    group = new List<Element>();
                }

                group.Add(mep);
            }

            // The last open group is added after the loop. The first element always lands in the
            // first group, because its lower edge is never above its own upper edge.
            groupedGalrinix.Add(group);

            return groupedGalrinix;
        }

        internal static Line GetMepLocationLine(this Element mep)
        {
            Line locationLine = mep.GetLocationCurveLine();
            // Without a location curve line, a line is taken from the geometry, and only for
            // elements with exactly two end connectors.
            if (locationLine == null)
            {
                var connectors = mep.GetConnectorsByType(ConnectorType.End);
                if (connectors?.Count() == 2)
                {
                    GeometryInstance geometryInstance = GeometryUtils.ExtractGeometryInstance(mep);
                    if (geometryInstance != null)
                    {
                        // The line nearest the instance origin is found in instance coordinates
                        // with an identity translation, then moved into model space by the
                        // instance transform. A result that is not a Line gives null.
                        locationLine = GeometryUtils.ExtractNearestLine(geometryInstance, geometryInstance.Transform.Origin,
                            Transform.CreateTranslation(XYZ.Zero), HangerFittingRotation.NONE)?.CreateTransformed(geometryInstance.Transform) as Line;
                    }
                }
            }

            return locationLine;
        }
    }
}
