/*
 * Labels and colors the active view's elements by every combination of service, level and zone. It
 * gathers the non-type element ids visible in the active view and builds one search model over
 * them, which feeds three filter lists: two services matched on the Fabrication Service Name
 * parameter, four levels fetched by fixed element ids, and five zones taken from bounding boxes of
 * fixed elements. Inside a single transaction it walks all 2 × 4 × 5 = 40 combinations, writes a
 * joined label into each matching element's Mark and applies one random solid-fill color override
 * per combination. Any exception rolls back every change, yet the command still returns success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Parameters;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using SelectAllLike;
using SelectAllLike.Model;
using SelectAllLike_Revit;
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Data;

namespace BP.Commands.ProjectManagement
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction around the command, so RunMethod
    /// must start its own before it writes parameters or view overrides.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    internal class RunProductivityTracking : IBIMProCommand
    {
        #region Properties
        internal override bool RequireNetwork => false;

        internal override bool RequireJob => false;

        internal override bool RequirePackage => false;

        /// <summary>
        /// A new button description is built on every get, and its visibility predicate always
        /// returns false.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaButton()
                {
                    ButtonName = "(Dev) Productivity\nTracking",
                    ButtonID = Name,
                    GroupName = "Project Management",
                    SmallIcon = EmbeddedResource.PlaceHolderIcon_16.IntPtr,
                    LargeIcon = EmbeddedResource.PlaceHolderIcon.IntPtr,
                    LargeDarkIcon = EmbeddedResource.PlaceHolderIcon.IntPtr,
                    SmallDarkIcon = EmbeddedResource.PlaceHolderIcon_16.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => false
                };
            }
        }
        internal static string ToolTipDes = string.Empty;

        #endregion Properties

        private protected override Result RunMethod()
        {
            // While this is true, combinations with no matching elements are not skipped, so each
            // of the 40 combinations still draws a random color and builds an override even when
            // nothing receives it.
            bool testMode = true;

            // Joins the three label parts; service Chilled Water, level Level 2 and zone C give
            // "Chilled Water - Level 2 - C".
            string delimeter = " - ";

            //Get Active View collection and model search data
            List<ElementId> viewCollection = new FilteredElementCollector(Doc, Doc.ActiveView.Id).WhereElementIsNotElementType().ToElementIds().ToList(); ;
            // The searcher and the level and zone lookups below all run against this one instance,
            // which is seeded with the active view's ids.
            ModelSearchData? modelSearchData = new(Doc, viewCollection);
            SAL_Searcher? searcher = new(modelSearchData);


            #region Evaluations
            // One equal-to criterion lists both the return and the supply service names as its
            // values.
            Search serviceSearch_ChilledWater = new Search
            {
                SearchCriteria = new List<SearchCriteria>()
                {
                    new SearchCriteria
                    {
                        EvaluationType = EvaluationType.EqualTo,
                        FilterType = SelectionFilterType.ByParameter,
                        ItemProperty = new ItemProperty_Settings
                        {
                            Key = "#NoKeyProperty#",
                            PropertyName = "Fabrication Service Name"
                        },
                        BindableValues = new List<object>()
                        {
                            "Chilled Water Return (GrvxCu)",
                            "Chilled Water Supply (GrvxCu)"
                        }
                    },
                }
            };

            Search serviceSearch_HotWater = new Search
            {
                SearchCriteria = new List<SearchCriteria>()
                {
                    new SearchCriteria
                    {
                        EvaluationType = EvaluationType.EqualTo,
                        FilterType = SelectionFilterType.ByParameter,
                        ItemProperty = new ItemProperty_Settings
                        {
                            Key = "#NoKeyProperty#",
                            PropertyName = "Fabrication Service Name"
                        },
                        BindableValues = new List<object>()
                        {
                            "Hot Water Return (GrvxCu)",
                            "Hot Water Supply (GrvxCu)"
                        }
                    },
                }
            };

            // Each entry pairs the text used in the Mark with the ids from one search. This order
            // sets the outer loop and so the order in which random colors are drawn.
            List<(string serviceName, List<ElementId> serviceElements)> serviceElementFilters = new()
            {
                ("Chilled Water", searcher.GetSearchCriteriaElementIds(serviceSearch_ChilledWater)),
                ("Hot Water", searcher.GetSearchCriteriaElementIds(serviceSearch_HotWater))
            };
            #endregion

            #region

            // Each level is chosen only by its fixed element id and cast with as. The label string
            // is separate from the element that is found.
            List<Tuple<string, List<ElementId>>> levelFilters = new()
            {
                new Tuple<string, List<ElementId>>(
                    "Level 1",
                    modelSearchData.GetElementsAbove(Doc.GetElement(ElementIdUtils.New(355)) as Level, SelectionType.SpecificElements).Select(p => p.Id).ToList()
                    ),
                new Tuple<string, List<ElementId>>(
                    "Level 2",
                    modelSearchData.GetElementsAbove(Doc.GetElement(ElementIdUtils.New(2794)) as Level, SelectionType.SpecificElements).Select(p => p.Id).ToList()
                    ),
                new Tuple<string, List<ElementId>>(
                    "Level 3",
                    modelSearchData.GetElementsAbove(Doc.GetElement(ElementIdUtils.New(285569)) as Level, SelectionType.SpecificElements).Select(p => p.Id).ToList()
                    ),
                new Tuple<string, List<ElementId>>(
                    "Level 4",
                    modelSearchData.GetElementsAbove(Doc.GetElement(ElementIdUtils.New(285587)) as Level, SelectionType.SpecificElements).Select(p => p.Id).ToList()
                    )
            };

            #endregion

            // get_BoundingBox(null) gives each zone element's model-space box. The
            // null-conditional passes null on when the id finds no element.
            List<Tuple<string, List<ElementId>>> zoneFilters = new()
            {
                new Tuple<string, List<ElementId>>(
                    "A",
                    modelSearchData.GetElements(Doc.GetElement(ElementIdUtils.New(403447))?.get_BoundingBox(null), SelectionType.SpecificElements).Select(p => p.Id).ToList()
                    ),
                new Tuple<string, List<ElementId>>(
                    "B",
                    modelSearchData.GetElements(Doc.GetElement(ElementIdUtils.New(403467))?.get_BoundingBox(null), SelectionType.SpecificElements).Select(p => p.Id).ToList()
                    ),
                new Tuple<string, List<ElementId>>(
                    "C",
                    modelSearchData.GetElements(Doc.GetElement(ElementIdUtils.New(403474))?.get_BoundingBox(null), SelectionType.SpecificElements).Select(p => p.Id).ToList()
                    ),
                new Tuple<string, List<ElementId>>(
                    "D",
                    modelSearchData.GetElements(Doc.GetElement(ElementIdUtils.New(403492))?.get_BoundingBox(null), SelectionType.SpecificElements).Select(p => p.Id).ToList()
                    ),
                new Tuple<string, List<ElementId>>(
                    "E",
                    modelSearchData.GetElements(Doc.GetElement(ElementIdUtils.New(403507))?.get_BoundingBox(null), SelectionType.SpecificElements).Select(p => p.Id).ToList()
                    )
            };

            // The first solid-fill pattern found supplies the surface pattern for every override.
            // First throws if there is none, and this happens before the transaction starts.
            FillPatternElement? fillPatternElement = new FilteredElementCollector(Doc)
                .OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                .Where(p => p.GetFillPattern().IsSolidFill)
                .ToList()
                .First();

            // One unseeded generator serves all combinations. Next(0, 255) returns 0 to 254, so no
            // channel reaches 255.
            System.Random colorPicker = new();

            using (Transaction t = new Transaction(Doc, "Productivity Tracking"))
            {
                t.Start();

                try
                {
                    foreach (var service in serviceElementFilters)
                    {
                        foreach (var level in levelFilters)
                        {
                            foreach (var zone in zoneFilters)
                            {
                                // Keeps ids found in all three lists. An element above both Level
                                // 1 and Level 2 appears in more than one combination, so its Mark
                                // and color come from the last combination that contains it.
                                List<ElementId> filteredElementIds = service.serviceElements.Intersect(level.Item2).Intersect(zone.Item2).Distinct().ToList();

                                if (!testMode && filteredElementIds.Count == 0)
                                    continue;

                                foreach (var eid in filteredElementIds)
                                {
                                    // Each id is fetched again and checked for validity before its
                                    // Mark is written.
                                    Element? element = Doc.GetElement(eid);

                                    if (element != null && element.IsValidObject)
                                    {
                                        string parameterValue = $"{service.serviceName}{delimeter}{level.Item1}{delimeter}{zone.Item1}";
                                        // The Mark receives the joined text, for example "Hot
                                        // Water - Level 1 - A".
                                        element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).SetParameterValue(parameterValue, parameterValue, true);
                                    }
                                }

                                // Lines and surfaces share one random color per combination, and
                                // surfaces are fully opaque with the solid pattern.
                                OverrideGraphicSettings overrideGraphicSetting = new BradeLia.Common.Interfaces.ColorSetting
                                {
                                    R = colorPicker.Next(0, 255),
                                    G = colorPicker.Next(0, 255),
                                    B = colorPicker.Next(0, 255),
                                    ColorLines = true,
                                    ColorSurfaces = true,
                                    SurfaceTransparencyPercent = 0
                                }.GetOverrideGraphicSettings(fillPatternElement);

                                // A second pass applies the override after all Marks for this
                                // combination are set. If the view disallows graphic overrides, no
                                // override is applied, but the Marks are still written.
                                foreach (ElementId eid in filteredElementIds)
                                {
                                    Element? element = Doc.GetElement(eid);

                                    if (element != null && element.IsValidObject && ActiveView.AreGraphicsOverridesAllowed())
                                    {
                                        ActiveView.SetElementOverrides(eid, overrideGraphicSetting);
                                    }
                                }
                            }
                        }
                    }

                    // Commits only after every combination finishes, so all Marks and overrides
                    // land together.
                    t.Commit();
                }
                catch (Exception)
                {
                    // The exception is swallowed after rollback, which undoes every Mark and
                    // override made so far.
                    t.RollBack();
                }
            }

            // Returned after both the commit and the rollback path.
            return Result.Succeeded;
        }
    }
}
