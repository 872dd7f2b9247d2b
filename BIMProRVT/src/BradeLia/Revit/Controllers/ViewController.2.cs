/*
 * Captures the state of one Revit view when constructed: the selection, the view-level overrides,
 * the 3D section box and orientation, and the ids of the elements in the view. It then detaches
 * the view template and attaches a named parameter filter. Later calls recolor, ghost, outline,
 * isolate, section-box or zoom elements in that view, and each model change runs through
 * wrapInTransaction, which opens a transaction only when none is open. The first time a host
 * element's override is changed, its previous override is stored in OriginalElementGraphics, and
 * the reset methods restore from that store. Linked-document elements are drawn as overlays
 * through LinkedOverlayController and tracked per link instance UniqueId in
 * OverridedLinkedElements, so resets must use the same link instance that was used to color them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Common.Interfaces;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VisibilityControllerExtensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BradeLia.Revit.Controllers
{
    /// <summary>
    /// Private color methods open no transaction themselves; the public methods wrap each operation
    /// in one transaction, so everything done by one call commits or rolls back together.
    /// </summary>
    internal class ViewController
    {
        /// <summary>
        /// Default primary highlight, used when the constructor gets no primary color: RGB
        /// 55,117,247 on surfaces and lines at 25 percent surface transparency.
        /// </summary>
        private static BradeLia.Common.Interfaces.IColorSetting _defaultPrimaryColor = new ColorSetting()
        {
            SurfaceTransparencyPercent = 25,
            R = 55,
            G = 117,
            B = 247,
            ColorSurfaces = true,
            ColorLines = true,
        };

        /// <summary>
        /// Default secondary highlight: pure red on surfaces and lines at 25 percent surface
        /// transparency.
        /// </summary>
        private static BradeLia.Common.Interfaces.IColorSetting _defaultSecondaryColor = new ColorSetting()
        {
            SurfaceTransparencyPercent = 25,
            R = 255,
            G = 0,
            B = 0,
            ColorSurfaces = true,
            ColorLines = true,
        };

        /// <summary>
        /// Default ghost look: light grey at 50 percent surface transparency, applied to every
        /// element in the view before primary and secondary colors are laid over it.
        /// </summary>
        private static BradeLia.Common.Interfaces.IColorSetting _defaultGhostColor = new ColorSetting()
        {
            SurfaceTransparencyPercent = 50,
            R = 200,
            G = 200,
            B = 200,
            ColorSurfaces = true,
            ColorLines = true,
        };

        /// <summary>
        /// Outline color for select(); only R, G, B and ColorLines are read by selectElements, so
        /// the surface settings here have no effect on that path.
        /// </summary>
        private static BradeLia.Common.Interfaces.IColorSetting _defaultSelectColor = new ColorSetting()
        {
            R = 0,
            G = 60,
            B = 200,
            ColorSurfaces = false,
            ColorLines = true,
        };

        /// <summary>
        /// The three graphics below are built once in initializeOverrideGraphicsSettings. They stay
        /// null if the constructor's transaction was skipped.
        /// </summary>
        private OverrideGraphicSettings _ghostedGraphics;
        private OverrideGraphicSettings _primaryGraphics;
        private OverrideGraphicSettings _secondaryGraphics;
        private FillPatternElement _solidFillPattern;
        /// <summary>
        /// Host element id mapped to the override it had before this controller first changed it.
        /// Entries are added only when missing and are never removed, so the earliest override wins
        /// even after a reset.
        /// </summary>
        private Dictionary<ElementId, OverrideGraphicSettings> OriginalElementGraphics = new Dictionary<ElementId, OverrideGraphicSettings>();

        /// <summary>
        /// Link instance UniqueId mapped to the linked-document element ids that currently have an
        /// overlay. ResetColorChanges removes an id only when it is found under the matching link
        /// key.
        /// </summary>
        private Dictionary<string, List<ElementId>> OverridedLinkedElements = new Dictionary<string, List<ElementId>>();

        /// <summary>
        /// Filter name looked up before one is created, so controllers opened on the same document
        /// reuse one filter instead of adding duplicates.
        /// </summary>
        private static string _notMissingElementsFilterName = "m_GhostView";
        /// <summary>
        /// Nothing in this class adds to this list, so a filter created here gets an empty category
        /// list.
        /// </summary>
        private static List<BuiltInCategory> _notHangerCategories = new List<BuiltInCategory>();

        public UIDocument UiDoc { get; }

        public View OriginalView { get; }

        public ElementId OriginalViewId { get; }

        /// <summary>
        /// Copied into a new list at construction, so later selection changes do not alter it.
        /// </summary>
        public ICollection<ElementId> OriginalSelection { get; private set; }

        /// <summary>
        /// Snapshot of the view's non-type elements taken at construction. Ghosting and ZoomExtents
        /// use this set, so elements added later are not included.
        /// </summary>
        public ICollection<ElementId> ViewElementIds { get; private set; }

        internal BoundingBoxXYZ OriginalSectionBox { get; private set; }

        /// <summary>
        /// Publicly settable. A new value changes only later reads of _unselectedOGS; the filter
        /// override set during construction keeps the value read then.
        /// </summary>
        public OverrideGraphicSettings OriginalGraphicOverrides { get; set; }

        public bool OriginalSectionBoxIsActive { get; private set; }

        internal ViewOrientation3D OriginalViewOrientation { get; set; }

        private LinkedOverlayController _linkedOverlayController { get; }

        /// <summary>
        /// Falls back to empty settings when no view-level override was captured, so
        /// SetFilterOverrides never receives null.
        /// </summary>
        private OverrideGraphicSettings _unselectedOGS
        {
            get { return OriginalGraphicOverrides ?? new OverrideGraphicSettings(); }
        }

        /// <summary>
        /// Uses the document's active view as the controlled view.
        /// </summary>
        public ViewController
        (
            UIDocument activeUiDoc,
            IColorSetting primaryColor = null,
            IColorSetting secondaryColor = null,
            IColorSetting ghostedColor = null
        )
            : this(activeUiDoc, activeUiDoc.ActiveView, primaryColor, secondaryColor, ghostedColor)
        {

        }

        public ViewController
        (
            UIDocument activeUiDoc,
            View view,
            IColorSetting primaryColor = null,
            IColorSetting secondaryColor = null,
            IColorSetting ghostedColor = null
        )
        {
            // UiDoc must be assigned before wrapInTransaction runs, because both the transaction
            // guard and the initialization read UiDoc.Document. If the document is already
            // modifiable, the whole initialization is skipped.
            _linkedOverlayController = new LinkedOverlayController(activeUiDoc.Document);
                UiDoc = activeUiDoc;
                OriginalView = view;
                OriginalViewId = view.Id;

            wrapInTransaction(() =>
            {
                initializeOverrideGraphicsSettings(primaryColor, secondaryColor, ghostedColor);
                setInitialViewState(activeUiDoc, view);
            }, "Initialize");
        }

        /// <summary>
        /// A null color argument, or one whose GetOverrideGraphicSettings returns null, falls back
        /// to the matching static default. Every style is built against the same solid fill
        /// pattern.
        /// </summary>
        private void initializeOverrideGraphicsSettings(
            IColorSetting primaryColor,
            IColorSetting secondaryColor,
            IColorSetting ghostedColor
        )
        {
            // First() throws when the document has no solid fill pattern. No graphics are built in
            // that case.
            this._solidFillPattern = new FilteredElementCollector(UiDoc.Document)
                .OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                .Where(p => p.GetFillPattern().IsSolidFill)
                .ToList()
                .First();

            this._ghostedGraphics = ghostedColor?.GetOverrideGraphicSettings(_solidFillPattern)
                ?? _defaultGhostColor.GetOverrideGraphicSettings(_solidFillPattern);

            this._primaryGraphics = primaryColor?.GetOverrideGraphicSettings(_solidFillPattern)
                ?? _defaultPrimaryColor.GetOverrideGraphicSettings(_solidFillPattern);

            this._secondaryGraphics = secondaryColor?.GetOverrideGraphicSettings(_solidFillPattern)
                ?? _defaultSecondaryColor.GetOverrideGraphicSettings(_solidFillPattern);
        }

        private void setInitialViewState(UIDocument activeUiDoc, View view)
        {
            // The stored selection, view-level overrides and 3D settings are read before the
            // template and filter are changed below, so they hold the view's state as it was
            // before this controller touched it.
            this.OriginalSelection = UiDoc.Selection.GetElementIds().ToList();

            this.OriginalGraphicOverrides = view.GetElementOverrides(view.Id);

            var overrides = view.GetCategoryOverrides(view.Id);

            // Only 3D views carry a section box and orientation. For any other view these
            // properties stay at their defaults, and ResetSectionBox then does nothing.
            if (OriginalView is View3D view3d)
            {
                this.OriginalSectionBoxIsActive = view3d.IsSectionBoxActive;
                this.OriginalSectionBox = view3d.GetSectionBox();
                this.OriginalViewOrientation = view3d.GetOrientation();
            }

            this.ViewElementIds = new FilteredElementCollector(UiDoc.Document, view.Id)
                .WhereElementIsNotElementType()
                .ToElementIds();

            // Clearing the template id detaches the view from its template, so settings the
            // template controls, such as filters, can then be changed on the view itself.
            if (OriginalView.ViewTemplateId != ElementId.InvalidElementId)
            {
                OriginalView.ViewTemplateId = ElementId.InvalidElementId;
            }

            // Reuses a ParameterFilterElement with the fixed name if one exists; otherwise it
            // creates one in the same transaction.
            var filter =
            new FilteredElementCollector(UiDoc.Document)
                .OfClass(typeof(ParameterFilterElement))
                .OfType<ParameterFilterElement>()
                .ToList()
                .FirstOrDefault(pfe => pfe.Name == _notMissingElementsFilterName)
            ?? ParameterFilterElement.Create(
                UiDoc.Document,
                _notMissingElementsFilterName,
                _notHangerCategories.Select(bic => new ElementId(bic)).ToList()
            );

            if (!OriginalView.IsFilterApplied(filter.Id))
            {
                OriginalView.AddFilter(filter.Id);
            }

            // The filter override is set to the captured view-level override, or to empty
            // settings, each time a controller is constructed, even when the filter was already
            // applied.
            OriginalView.SetFilterOverrides(filter.Id, _unselectedOGS);
        }

        /// <summary>
        /// Puts back the box and the active flag captured at construction. It acts only for 3D
        /// views that still exist, in its own transaction.
        /// </summary>
        internal void ResetSectionBox()
        {
            if (ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document)
                && OriginalView is View3D view3d)
            {
                wrapInTransaction(() =>
                {
                    view3d.SetSectionBox(OriginalSectionBox);
                    view3d.IsSectionBoxActive = OriginalSectionBoxIsActive;
                }, "Reset Isolation");
            }
        }

        /// <summary>
        /// Converts elements to their ids and defers to the id overload.
        /// </summary>
        public void SetSectionBox<T>(List<T> elementIds) where T : Element
        {
            SetSectionBox(elementIds.Select(x => x.Id).ToList());
        }

        /// <summary>
        /// A null or empty list leaves the box unchanged, because null?.Count &gt; 0 evaluates to
        /// false. The box encloses all given elements, enlarged by passing 3 to GetEnlargedBBox,
        /// and replaces the current box.
        /// </summary>
        public void SetSectionBox(List<ElementId> elementIds)
        {
            if (ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document)
                && OriginalView is View3D view3d
                && elementIds?.Count > 0)
            {
                wrapInTransaction(() =>
                {
                    var bbox = GeometryUtils.GetEnlargedBBox(GeometryUtils.GetElementsBBox(UiDoc.Document, elementIds), 3);
                    view3d.SetSectionBox(bbox);
                }, "Set Section Box");
            }
        }

        /// <summary>
        /// Restores every recorded host override in one transaction, then forgets all
        /// linked-element tracking and removes every overlay. OriginalElementGraphics keeps its
        /// entries, so a later color call does not record the ghosted look as an original.
        /// </summary>
        public void ResetGhost()
        {
            if (UiDoc?.Document == null || !ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document))
            {
                return;
            }

            wrapInTransaction(() =>
            {
                foreach (var overrideGraphicSetting in OriginalElementGraphics)
                {
                    OriginalView.SetElementOverrides(overrideGraphicSetting.Key, overrideGraphicSetting.Value);
                }

                OverridedLinkedElements.Clear();
                _linkedOverlayController.ClearAllOverlays();
            }, "Reset Ghost Elements");
        }

        /// <summary>
        /// Each id is restored from OriginalElementGraphics. The dictionary indexer throws
        /// KeyNotFoundException for an id that was never colored by this controller.
        /// </summary>
        public void ResetColorChanges(List<ElementId> elementIds)
        {
            if (UiDoc?.Document == null || !ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document))
            {
                return;
            }

            wrapInTransaction(() =>
            {
                foreach (var id in elementIds)
                {
                    OriginalView.SetElementOverrides(id, OriginalElementGraphics[id]);
                }
            }, "Reset Color Changes");
        }


        /// <summary>
        /// Host elements are restored from their stored override. Linked elements are cleared only
        /// when revitLinkInstance is given and the element is tracked under its UniqueId, in which
        /// case the tracking entry and the overlay are removed together.
        /// </summary>
        public void ResetColorChanges(List<Element> elements, RevitLinkInstance revitLinkInstance = null)
        {
            if (UiDoc?.Document == null || !ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document))
            {
                return;
            }

            wrapInTransaction(() =>
            {
                foreach (var el in elements)
                {
                    if (el.Document.IsLinked)
                    {
                        if (revitLinkInstance != null
                            && OverridedLinkedElements.ContainsKey(revitLinkInstance.UniqueId)
                            && OverridedLinkedElements[revitLinkInstance.UniqueId].Contains(el.Id))
                        {
                            OverridedLinkedElements[revitLinkInstance.UniqueId].Remove(el.Id);

                            _linkedOverlayController.RemoveOverlay(revitLinkInstance, el.Id);
                        }
                    }
                    else
                    {
                        OriginalView.SetElementOverrides(el.Id, OriginalElementGraphics[el.Id]);
                    }
                }
            }, "Reset Color Changes");
        }

        /// <summary>
        /// Only the given elements get the primary style; every other element keeps whatever
        /// override it has.
        /// </summary>
        public void HighlightOnlyPrimaryElement(List<ElementId> elementIds)
        {
            wrapInTransaction(() =>
            {
                color(elementIds, _primaryGraphics);
            }, "Highlight Elements");
        }

        public void HighlightOnlyPrimaryElement(ElementId elementId)
        {
            HighlightOnlyPrimaryElement(new List<ElementId> { elementId });
        }

        /// <summary>
        /// Primary is applied before secondary, so an id in both lists ends with the secondary
        /// style.
        /// </summary>
        public void HighlightPrimaryElement(List<ElementId> primaryIds, List<ElementId> secondaryIds)
        {
            wrapInTransaction(() =>
            {
                color(primaryIds, _primaryGraphics);
                color(secondaryIds, _secondaryGraphics);
            }, "Highlight Elements");
        }

        /// <summary>
        /// Element-based form that also handles linked elements: with a link instance, linked
        /// elements get overlays and host elements get direct overrides.
        /// </summary>
        public void HighlightPrimaryElement(
            List<Element> primary,
            List<Element> secondary,
            RevitLinkInstance revitLinkInstance = null
        )
        {
            wrapInTransaction(() =>
            {
                colorElements(primary, _primaryGraphics, revitLinkInstance);

                colorElements(secondary, _secondaryGraphics, revitLinkInstance);
            }, "Highlight Elements");
        }

        public void HighlightSecondaryElements(List<ElementId> secondaryIds)
        {
            wrapInTransaction(() =>
            {
                color(secondaryIds, _secondaryGraphics);
            }, "Highlight Elements");
        }

        public void HighlightPrimaryElement(ElementId primaryId, List<ElementId> secondaryIds)
        {
            HighlightPrimaryElement(new List<ElementId> { primaryId }, secondaryIds);
        }

        /// <summary>
        /// The order matters. Every snapshot element is ghosted first, then primary and secondary
        /// styles are written over it. Example: with view ids A, B and C, primary [A] and secondary
        /// [B], the result is A primary, B secondary and C ghosted. A null secondary list is
        /// ignored by color().
        /// </summary>
        public void VisibilityGhost(List<ElementId> primaryIds, List<ElementId> secondaryIds = null)
        {
            wrapInTransaction(() =>
            {
                color(ViewElementIds.ToList(), _ghostedGraphics);
                color(primaryIds, _primaryGraphics);
                color(secondaryIds, _secondaryGraphics);
            }, "Ghost Elements");
        }

        /// <summary>
        /// The ghost pass covers host snapshot ids only. Linked primary and secondary elements
        /// appear as overlays over the ghosted host model.
        /// </summary>
        public void VisibilityGhost<T>(List<T> primaryIds, List<T> secondaryIds = null, RevitLinkInstance revitLinkInstance = null) where T : Element
        {
            wrapInTransaction(() =>
            {
                color(ViewElementIds.ToList(), _ghostedGraphics);
                colorElements(primaryIds, _primaryGraphics, revitLinkInstance);
                colorElements(secondaryIds, _secondaryGraphics, revitLinkInstance);
            }, "Ghost Elements");
        }

        public void VisibilityGhostElement(List<ElementId> elementIds)
        {
            wrapInTransaction(() =>
            {
                color(elementIds, _ghostedGraphics);
            }, "Ghost Element");
        }

        /// <summary>
        /// Runs select() in a transaction, because selectElements writes view overrides.
        /// </summary>
        public void VisibilitySelectedElement(List<ElementId> elementIds)
        {
            wrapInTransaction(() =>
            {
                select(elementIds);
            }, "Select Element");
        }

        /// <summary>
        /// Looks up the stored original for this id. FirstOrDefault on the dictionary yields a
        /// default pair when the id was never recorded.
        /// </summary>
        public void ResetVisibilitySelectedElement(ElementId elementId)
        {
            if (UiDoc?.Document == null || !ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document))
            {
                return;
            }

            var graphic = OriginalElementGraphics.FirstOrDefault(t => t.Key == elementId);

            wrapInTransaction(() =>
            {
                OriginalView.SetElementOverrides(graphic.Key, graphic.Value);
            }, "Reset Select Element");
        }

        /// <summary>
        /// Same lookup and restore as ResetVisibilitySelectedElement, under a different transaction
        /// name.
        /// </summary>
        public void ResetVisibilityGhostElement(ElementId elementId)
        {
            if (UiDoc?.Document == null || !ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document))
            {
                return;
            }

            var graphic = OriginalElementGraphics.FirstOrDefault(t => t.Key == elementId);

            wrapInTransaction(() =>
            {
                OriginalView.SetElementOverrides(graphic.Key, graphic.Value);
            }, "Reset Ghost Element");
        }

        /// <summary>
        /// A null or empty list is ignored. Invalid ids and ids with no element in the host
        /// document are dropped before coloring, so linked elements cannot reach the overlay path
        /// from here.
        /// </summary>
        private void color(List<ElementId> elementIds, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (elementIds == null || elementIds.Count == 0)
            {
                return;
            }
            List<Element> _elements = elementIds
                .Where(x => x != ElementId.InvalidElementId)
                .Select(p => UiDoc.Document.GetElement(p))
                .Where(p => p != null)
                .ToList();

            colorElements(_elements, overrideGraphicSettings);
        }



        /// <summary>
        /// Uses the same id filtering as color(), but outlines the elements with
        /// _defaultSelectColor.
        /// </summary>
        private void select(List<ElementId> elementIds)
        {
            if (elementIds == null || elementIds.Count == 0)
            {
                return;
            }
            var _elements = elementIds
                .Where(x => x != ElementId.InvalidElementId)
                .Select(p => UiDoc.Document.GetElement(p))
                .Where(p => p != null)
                .ToList();

            selectElements(_elements, _defaultSelectColor);
        }

        /// <summary>
        /// Each element is expanded to itself, its family subcomponents and its assembly members,
        /// so nested parts change with their parent. Null elements are skipped, and a null list or
        /// missing view ends the call.
        /// </summary>
        private void colorElements<T>(
            List<T> _elements,
            OverrideGraphicSettings overrideGraphicSettings,
            RevitLinkInstance revitLinkInstance = null
        )
            where T : Element
        {
            if (UiDoc?.Document == null || !ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document))
            {
                return;
            }

            if (_elements == null)
            {
                return;
            }

            foreach (var element in _elements)
            {
                if (element == null)
                {
                    continue;
                }

                var isLinkedDoc = element.Document.IsLinked;

                var elementsIds = new List<ElementId>();

                var subElements = (element as FamilyInstance)?.GetSubComponentIds()
                    ?? new List<ElementId>();
                var members = (element as AssemblyInstance)?.GetMemberIds()
                    ?? new List<ElementId>();

                elementsIds.Add(element.Id);
                elementsIds.AddRange(subElements);
                elementsIds.AddRange(members);

                foreach (var item in elementsIds)
                {
                    // The overlay path is used only when the element lives in a linked document
                    // and a link instance is given. In every other case the id is overridden
                    // directly in the host view.
                    if (isLinkedDoc && revitLinkInstance != null)
                    {
                        if (!OverridedLinkedElements.ContainsKey(revitLinkInstance.UniqueId))
                        {
                            OverridedLinkedElements.Add(
                                revitLinkInstance.UniqueId,
                                new List<ElementId>());
                        }

                        // Subcomponent and member ids belong to the linked document, so they are
                        // resolved there rather than in the host.
                        var ele = element.Document.GetElement(item);

                        if (!OverridedLinkedElements[revitLinkInstance.UniqueId].Contains(ele.Id))
                        {
                            OverridedLinkedElements[revitLinkInstance.UniqueId].Add(ele.Id);
                        }

                        // Works on a reflective deep clone, so raising the line weight to 6 for
                        // the overlay leaves the shared style object unchanged.
                        var ogs = overrideGraphicSettings.DeepCloneWithReflection();
                        ogs.SetProjectionLineWeight(6);

                        _linkedOverlayController.CreateOrUpdateOverlay(
                            OriginalView,
                            revitLinkInstance,
                            ele,
                            ogs);
                    }
                    else
                    {
                        // The original is recorded before the first override only. Later calls
                        // overwrite the view override but keep the recorded original.
                        if (!OriginalElementGraphics.ContainsKey(item))
                        {
                            OriginalElementGraphics[item] = OriginalView.GetElementOverrides(item);
                        }

                        OriginalView.SetElementOverrides(item, overrideGraphicSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Opens no transaction, so a caller must already be inside one. Color values are cast to
        /// byte, and an unchecked cast keeps only the low 8 bits, so 300 would become 44.
        /// </summary>
        public void selectElements<T>(List<T> elements, IColorSetting colorSetting) where T : Element
        {
            if (elements == null || colorSetting == null)
            {
                return;
            }

            if (UiDoc?.Document == null || !ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document))
            {
                return;
            }

            Color colorF = new Color((byte)colorSetting.R, (byte)colorSetting.G, (byte)colorSetting.B);

            foreach (var element in elements)
            {
                if (element == null)
                {
                    continue;
                }

                var elementsIds = new List<ElementId> { element.Id };

                if (element is FamilyInstance)
                {
                    elementsIds.AddRange((element as FamilyInstance).GetSubComponentIds());
                }
                if (element is AssemblyInstance)
                {
                    elementsIds.AddRange((element as AssemblyInstance).GetMemberIds());
                }

                foreach (var item in elementsIds)
                {
                    if (!OriginalElementGraphics.ContainsKey(item))
                    {
                        OriginalElementGraphics[item] = OriginalView.GetElementOverrides(item);
                    }

                    // Starts from the element's current override instead of blank settings, so an
                    // existing surface highlight stays and only the projection line color and
                    // weight 7 are laid on top. When ColorLines is false, the override is written
                    // back unchanged.
                    OverrideGraphicSettings p = OriginalView.GetElementOverrides(item);

                    if (colorSetting.ColorLines)
                    {
                        p.SetProjectionLineColor(colorF);
                        p.SetProjectionLineWeight(7);
                    }

                    OriginalView.SetElementOverrides(item, p);
                }
            }
        }

        /// <summary>
        /// Isolates the current selection; a null selection reaches the generic overload as null
        /// and is logged there.
        /// </summary>
        public void VisibilityIsolate(bool runningHeadless = false)
        {
            VisibilityIsolate(UiDoc?.Selection?.GetElementIds()?.ToList(), runningHeadless);
        }

        /// <summary>
        /// Integer ids are converted with ElementIdUtils.New, and a null list stays null.
        /// </summary>
        public void VisibilityIsolate(List<int> ids, bool runningHeadless = false)
        {
            VisibilityIsolate(ids?.Select(x => ElementIdUtils.New(x)).ToList(), runningHeadless);
        }

        public void VisibilityIsolate(List<ElementId> ids, bool runningHeadless = false)
        {
            var selected_elements = ids?.Select(x => UiDoc.Document.GetElement(x)).ToList();
            VisibilityIsolate(
                selected_elements,
                runningHeadless
            );
        }

        /// <summary>
        /// A null list is logged and ignored. The isolated set adds assembly members and family
        /// subcomponents to the given elements, so hidden parts of a selected parent stay visible.
        /// </summary>
        public void VisibilityIsolate<T>(List<T> elements, bool runningHeadless = false) where T : Element
        {
            if (UiDoc?.Document == null || !ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document))
            {
                return;
            }

            if (elements == null)
            {
                Log.Instance.Error($"List cannot be null", new StackTrace());
                return;
            }

            // An empty list isolates nothing; the dialog shows only when runningHeadless is
            // false.
            if (elements.Count == 0)
            {
                if (!runningHeadless)
                {
                    TaskDialog.Show("No Items Found",
                        $"Nothing is selected to isolate.");
                }
                return;
            }

            var elementsToIsolate = elements.Select(x => x.Id).ToList();

            var asms = elements.OfType<AssemblyInstance>().ToList();
            if (asms.Any())
            {
                asms.ForEach(x => elementsToIsolate.AddRange(x.GetMemberIds()));
            }
            var fabrics = elements.OfType<FamilyInstance>().ToList();
            if (fabrics.Any())
            {
                fabrics.ForEach(x => elementsToIsolate.AddRange(x.GetSubComponentIds()));
            }


            wrapInTransaction(() =>
            {
                // The active mode is deactivated directly inside this transaction, since a nested
                // wrapInTransaction would return early; the new isolation is applied afterwards.
                if (OriginalView?.TemporaryViewModes?.IsModeActive(TemporaryViewMode.TemporaryHideIsolate) == true)
                {
                    OriginalView.TemporaryViewModes.DeactivateMode(TemporaryViewMode.TemporaryHideIsolate);
                }

                OriginalView?.IsolateElementsTemporary(elementsToIsolate);
            }, "Isolate Elements");
        }

        public void ResetIsolate()
        {
            if (UiDoc?.Document == null || !ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document))
            {
                return;
            }

            // Read outside the transaction, then deactivated inside it. Null-conditional calls
            // make a missing view or mode object a no-op.
            var temporaryViewModes = OriginalView?.TemporaryViewModes;

            wrapInTransaction(() =>
            {
                temporaryViewModes?.DeactivateMode(TemporaryViewMode.TemporaryHideIsolate);
            }, "Clear Temporary Isolate");
        }

        /// <summary>
        /// Zooms to the snapshot of view elements; any exception from ShowElements is logged rather
        /// than propagated.
        /// </summary>
        public void ZoomExtents()
        {
            try
            {
                if (ViewElementIds?.Any() == true)
                {
                    UiDoc.ShowElements(ViewElementIds);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Zooms to whatever is selected at call time; an empty selection does nothing.
        /// </summary>
        public void ZoomSelection(List<int> ids = null)
        {
            try
            {
                var elementIds = UiDoc.Selection.GetElementIds();
                if (elementIds.Count > 0)
                {
                    UiDoc.ShowElements(elementIds);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void wrapInTransaction(Action action, string name)
        {
            try
            {
                var doc = UiDoc?.Document;

                // This guard returns when the document is already modifiable, so any wrapped
                // action started while another transaction is open does nothing; ResetAll
                // therefore calls ResetGhost, ResetSectionBox and ResetIsolate one after another,
                // each in its own transaction.
                if (doc == null
                    || !doc.IsValidObject || doc.IsModifiable)
                { return; }

                TransactionUtils.WrapInTransaction(doc, action, name);
            }
            catch (AccessViolationException ex)
            {
                Log.Instance.Error(ex);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Each integer id becomes a Reference to that element in the view's document. These
        /// references, together with an ISel filter, are passed to
        /// ElementSelections.PickObjects_Safe as the preset picks for the element selection.
        /// </summary>
        public void OnHideFrom(List<int> ids)
        {
            if (UiDoc?.Document == null || !ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document))
            {
                return;
            }

            ISel filter = new ISel();
            var reference = ids.Select(x => new Reference(OriginalView.Document.GetElement(ElementIdUtils.New(x)))).ToList();
            ElementSelections.PickObjects_Safe(
            UiDoc.Selection
            , ObjectType.Element
            , filter
            , "Temporary view of selected items from Fabrication Properties. Esc to return."
            , reference
            );
        }

        /// <summary>
        /// Each reset checks the view and opens its own transaction, so one reset being skipped
        /// does not stop the ones after it.
        /// </summary>
        public void ResetAll()
        {
            ResetGhost();
            ResetSectionBox();
            ResetIsolate();
        }

        /// <summary>
        /// Does nothing while a transaction is open, when the original view no longer exists, or
        /// when it is already active. Otherwise it asks Revit to switch back to the original view.
        /// </summary>
        public void GoBackToInitialView()
        {
            if (UiDoc?.Document == null || UiDoc.Document.IsModifiable) { return; }

            if (!ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document))
            {
                return;
            }

            if (UiDoc.ActiveView.Id == OriginalViewId)
            {
                return;
            }

            UiDoc.RequestViewChange(OriginalView);
        }
    }
}
