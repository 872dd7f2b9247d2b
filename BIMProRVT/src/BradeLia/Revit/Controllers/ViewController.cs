/*
 * Applies and undoes temporary graphic changes on one Revit view: colour overrides for ghosting,
 * primary and secondary highlighting and selection emphasis, temporary isolation, and a section
 * box fitted to chosen elements. The constructor captures the view's starting state inside a
 * transaction and then adds the instance to a static registry keyed by the document's hash code.
 * Each colouring path records an element's prior overrides in OriginalElementGraphics the first
 * time it touches that id, and the reset paths write those recorded values back. Elements from
 * linked documents are not overridden on the view; they are drawn through a
 * LinkedOverlayController and tracked per link instance. A view template that locks overrides is
 * detached before changes and reattached by ResetAll, which Dispose calls after unregistering the
 * instance.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Common.Interfaces;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Updaters;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BradeLia.Revit.Controllers
{
    /// <summary>
    /// Manages view-level graphic overrides (ghost, highlight, isolate, section box) for a Revit document.
    /// </summary>
    internal class ViewController : IDisposable
    {
        #region Static Fields
        /// <summary>
        /// Fallback for primary highlights when the constructor gets no primary setting; being
        /// static, it is shared by every instance.
        /// </summary>
        private static BradeLia.Common.Interfaces.IColorSetting _defaultPrimaryColor = new BradeLia.Common.Interfaces.ColorSetting
        {
            SurfaceTransparencyPercent = 25,
            R = 55,
            G = 117,
            B = 247,
            ColorSurfaces = true,
            ColorLines = true,
        };
        /// <summary>
        /// Fallback for secondary highlights, used only when secondaryColor is null.
        /// </summary>
        private static BradeLia.Common.Interfaces.IColorSetting _defaultSecondaryColor = new BradeLia.Common.Interfaces.ColorSetting
        {
            SurfaceTransparencyPercent = 25,
            R = 255,
            G = 0,
            B = 0,
            ColorSurfaces = true,
            ColorLines = true,
        };
        /// <summary>
        /// Fallback for ghosting, used when ghostedColor is null; the ghost settings go onto every
        /// element captured from the view before highlights are layered on top.
        /// </summary>
        private static BradeLia.Common.Interfaces.IColorSetting _defaultGhostColor = new BradeLia.Common.Interfaces.ColorSetting
        {
            SurfaceTransparencyPercent = 50,
            R = 200,
            G = 200,
            B = 200,
            ColorSurfaces = true,
            ColorLines = true,
        };
        /// <summary>
        /// Used only by select(); selectElements reads just its R, G, B and ColorLines values, so
        /// surface colouring and transparency play no part there.
        /// </summary>
        private static BradeLia.Common.Interfaces.IColorSetting _defaultSelectColor = new BradeLia.Common.Interfaces.ColorSetting
        {
            R = 0,
            G = 60,
            B = 200,
            ColorSurfaces = false,
            ColorLines = true,
        };
        /// <summary>
        /// Name that setInitialViewState looks up and creates when absent, so repeated sessions on
        /// one document reuse a single parameter filter element.
        /// </summary>
        private static string _notMissingElementsFilterName = "m_GhostView";
        /// <summary>
        /// Category list given to ParameterFilterElement.Create; the list is private and never
        /// filled in this class, so a filter created here has no categories.
        /// </summary>
        private static List<BuiltInCategory> _notHangerCategories = new List<BuiltInCategory>();

        /// <summary>
        /// Holds references to every active ViewController instance along with the document's
        /// hash code.
        /// </summary>
        private static readonly List<(ViewController Instance, int DocumentHash)> _activeInstances =
            new List<(ViewController, int)>();
        #endregion 

        #region Properties
        public UIDocument UiDoc { get; }
        public View OriginalView { get; }
        public ElementId OriginalViewId { get; }
        /// <summary>
        /// Snapshot of the UI selection taken once at construction.
        /// </summary>
        public ICollection<ElementId> OriginalSelection { get; private set; }
        /// <summary>
        /// Ids of the non-type elements visible in the view at construction; elements added later
        /// are not in it, so VisibilityGhost and ZoomExtents only cover what existed then.
        /// </summary>
        public ICollection<ElementId> ViewElementIds { get; private set; }
        /// <summary>
        /// Set only when the starting view is a View3D; for other views it stays null, and
        /// ResetSectionBox returns early for them anyway.
        /// </summary>
        internal BoundingBoxXYZ OriginalSectionBox { get; private set; }
        /// <summary>
        /// Overrides read from the view using its own id at construction; also the fallback behind
        /// _unselectedOGS.
        /// </summary>
        public OverrideGraphicSettings OriginalGraphicOverrides { get; set; }
        public bool OriginalSectionBoxIsActive { get; private set; }
        /// <summary>
        /// Captured only for 3D starting views, alongside the section box.
        /// </summary>
        internal ViewOrientation3D OriginalViewOrientation { get; set; }
        /// <summary>
        /// Controls the overlays for linked elements.
        /// </summary>
        private LinkedOverlayController _linkedOverlayController { get; }

        /// <summary>
        /// Gives a blank OverrideGraphicSettings when no original overrides were captured; applied
        /// as the overrides of the ghost-view filter.
        /// </summary>
        private OverrideGraphicSettings _unselectedOGS => this.OriginalGraphicOverrides ?? new OverrideGraphicSettings();
        #endregion

        #region Members
        /// <summary>
        /// Pre-change overrides per host element id, written only the first time an id is coloured
        /// or selected, so repeated highlights never replace the true original; every reset method
        /// reads from here.
        /// </summary>
        private readonly Dictionary<ElementId, OverrideGraphicSettings> OriginalElementGraphics = new Dictionary<ElementId, OverrideGraphicSettings>();
        /// <summary>
        /// Linked element ids that currently carry an overlay, keyed by the RevitLinkInstance
        /// UniqueId, since element ids are only unique within their own document.
        /// </summary>
        private readonly Dictionary<string, List<ElementId>> OverridedLinkedElements = new Dictionary<string, List<ElementId>>();
        /// <summary>
        /// Template id detached by ensureOverridesAllowed; null or invalid means there is nothing
        /// for restoreViewTemplate to reattach.
        /// </summary>
        private ElementId _savedViewTemplateId;
        /// <summary>
        /// Built once in the constructor from the supplied or default colours and reused by every
        /// colouring call.
        /// </summary>
        private OverrideGraphicSettings _ghostedGraphics;
        private OverrideGraphicSettings _primaryGraphics;
        private OverrideGraphicSettings _secondaryGraphics;
        /// <summary>
        /// First solid fill pattern found in the document, passed to each colour setting when its
        /// OverrideGraphicSettings is built.
        /// </summary>
        private FillPatternElement _solidFillPattern;
        #endregion

        #region Constructor
        /// <summary>
        /// Targets whichever view is active in the UI document at construction.
        /// </summary>
        public ViewController(UIDocument activeUiDoc, IColorSetting primaryColor = null, IColorSetting secondaryColor = null, IColorSetting ghostedColor = null)
            : this(activeUiDoc, activeUiDoc.ActiveView, primaryColor, secondaryColor, ghostedColor) { }

        public ViewController(UIDocument activeUiDoc, View view, IColorSetting primaryColor = null, IColorSetting secondaryColor = null, IColorSetting ghostedColor = null)
        {
            _linkedOverlayController = new LinkedOverlayController(activeUiDoc.Document);
            UiDoc = activeUiDoc;
            OriginalView = view;
            OriginalViewId = view.Id;
            // Settings and initial state are captured in one transaction because
            // setInitialViewState may create and apply a filter, which modifies the document;
            // registration follows only after that.
            wrapInTransaction(() =>
            {
                initializeOverrideGraphicsSettings(primaryColor, secondaryColor, ghostedColor);
                setInitialViewState(activeUiDoc, view);
            }, "Initialize");
            // Stores the instance under its document's hash code so NotifyViewTemplateApplied and
            // UnregisterAllForDocument can find it.
            Register(this);
        }

        /// <summary>
        /// Builds the reusable <see cref="OverrideGraphicSettings"/> instances that drive
        /// ghost, primary and secondary colours for the session.
        /// </summary>
        private void initializeOverrideGraphicsSettings(IColorSetting primaryColor, IColorSetting secondaryColor, IColorSetting ghostedColor)
        {
            // Get a solid fill pattern for color override
            _solidFillPattern = new FilteredElementCollector(UiDoc.Document)
                .OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>()
                .Where(p => p.GetFillPattern().IsSolidFill).ToList().First();

            // Each setting falls back to its static default only when its argument is null;
            // passing only primaryColor, for example, yields that primary with the default ghost
            // and secondary settings.
            _ghostedGraphics = ghostedColor?.GetOverrideGraphicSettings(_solidFillPattern) ?? _defaultGhostColor.GetOverrideGraphicSettings(_solidFillPattern);
            _primaryGraphics = primaryColor?.GetOverrideGraphicSettings(_solidFillPattern) ?? _defaultPrimaryColor.GetOverrideGraphicSettings(_solidFillPattern);
            _secondaryGraphics = secondaryColor?.GetOverrideGraphicSettings(_solidFillPattern) ?? _defaultSecondaryColor.GetOverrideGraphicSettings(_solidFillPattern);
        }

        /// <summary>
        /// Captures the pre-session state of the view (selection, graphic overrides, section box,
        /// orientation, element ids) so <see cref="ResetSectionBox"/> / view-restore paths can put
        /// the user back exactly where they started.
        /// </summary>
        private void setInitialViewState(UIDocument activeUiDoc, View view)
        {
            // Copied into a list so later selection changes do not alter the snapshot.
            OriginalSelection = UiDoc.Selection.GetElementIds().ToList();
            OriginalGraphicOverrides = view.GetElementOverrides(view.Id);
            view.GetCategoryOverrides(view.Id);
            // If the starting point is 3D View then store the section box settings
            if (view is View3D v)
            {
                // Box, active flag and orientation are taken only for 3D views; ResetSectionBox
                // writes the box and flag back from these.
                OriginalSectionBoxIsActive = v.IsSectionBoxActive;
                OriginalSectionBox = v.GetSectionBox();
                OriginalViewOrientation = v.GetOrientation();
            }
            // The collector is scoped to the view id, so only elements visible in this view at
            // this moment are captured.
            ViewElementIds = new FilteredElementCollector(UiDoc.Document, view.Id)
                .WhereElementIsNotElementType()
                .ToElementIds();

            // Finds the filter by name; if several share the name, the first one returned is used.
            var notMissingElementsFilter = new FilteredElementCollector(UiDoc.Document).OfClass(typeof(ParameterFilterElement))
                .OfType<ParameterFilterElement>().ToList().FirstOrDefault(pfe => pfe.Name == _notMissingElementsFilterName);
            if (notMissingElementsFilter == null)
            {
                // Created with the static category list when no filter of that name exists yet.
                notMissingElementsFilter = ParameterFilterElement.Create(UiDoc.Document, _notMissingElementsFilterName, _notHangerCategories.Select(bic => new ElementId(bic)).ToList());
            }

            // AddFilter is skipped when the filter is already on the view, while
            // SetFilterOverrides runs every time so the filter always carries the captured view
            // overrides or blank settings.
            if (!OriginalView.IsFilterApplied(notMissingElementsFilter.Id))
                OriginalView.AddFilter(notMissingElementsFilter.Id);
            OriginalView.SetFilterOverrides(notMissingElementsFilter.Id, _unselectedOGS);
        }
        #endregion

        #region Public Methods

        #region Visibility
        internal void ResetSectionBox()
        {
            // Does nothing when the view no longer exists or is not 3D; the active flag is set
            // after the box, so a box that was inactive at the start ends up hidden again.
            if (!ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc.Document) || !(OriginalView is View3D view3d)) { return; }
            wrapInTransaction(() =>
            {
                view3d.SetSectionBox(this.OriginalSectionBox);
                view3d.IsSectionBoxActive = this.OriginalSectionBoxIsActive;
            }, "Reset Isolation");
        }

        public void SetSectionBox<T>(List<T> elementIds) where T : Element
        {
            // Converts the elements to ids and defers to the id overload.
            SetSectionBox(elementIds.Select(x => x.Id).ToList());
        }
        public void SetSectionBox(List<ElementId> elementIds)
        {
            // Returns for a missing or non-3D view, and for a null or empty list, before any
            // transaction is opened.
            if (!ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc.Document) || !(OriginalView is View3D view3d)) { return; }
            // check thats its valid view, this view must be 3d for this function to work
            if (!(elementIds?.Count > 0)) return;

            // box section box in a little bigger than the required geometry
            wrapInTransaction(() =>
            {
                // Detaches the view template first when it locks overrides, saving its id so
                // restoreViewTemplate can reattach it later.
                ensureOverridesAllowed(view3d);
                // Combined bounding box of all the listed elements, passed to GetEnlargedBBox with
                // 3 as the enlargement argument before it becomes the section box.
                BoundingBoxXYZ bb1 = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetEnlargedBBox(
                    ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetElementsBBox(this.UiDoc.Document, elementIds), 3);
                view3d.SetSectionBox(bb1);
            }, "Set Section Box");
        }
        /// <summary>
        /// Writes back every recorded original and drops all linked overlays and their tracking;
        /// the recorded originals stay in the dictionary, so later highlights and resets still see
        /// the first captured values.
        /// </summary>
        public void ResetGhost()
        {
            if ((UiDoc?.Document == null) || !ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document))
                return;
            wrapInTransaction(() =>
            {
                foreach (var kvp in OriginalElementGraphics)
                {
                    OriginalView.SetElementOverrides(kvp.Key, kvp.Value);
                }

                OverridedLinkedElements.Clear();
                _linkedOverlayController.ClearAllOverlays();
            }, "Reset Ghost Elements");
        }
        /// <summary>
        /// Restores only the listed host ids; each must have been coloured or selected before,
        /// since the dictionary indexer throws KeyNotFoundException for an id never recorded.
        /// </summary>
        public void ResetColorChanges(List<ElementId> elementIds)
        {
            if ((UiDoc?.Document == null) || !ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document)) { return; }
            wrapInTransaction(() =>
            {
                foreach (ElementId elementId in elementIds)
                {
                    OriginalView.SetElementOverrides(elementId, OriginalElementGraphics[elementId]);
                }
            }, "Reset Color Changes");
        }
        /// <summary>
        /// Same restore as the other id overload; here only the view's existence is checked before
        /// the transaction opens.
        /// </summary>
        public void ResetColorChangesTransWrap(List<ElementId> elementIds)
        {
            if (!ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc.Document)) { return; }
            wrapInTransaction(() =>
            {
                foreach (ElementId elementId in elementIds)
                {
                    OriginalView.SetElementOverrides(elementId, OriginalElementGraphics[elementId]);
                }
            }, "Reset Color Changes");
        }
        /// <summary>
        /// Host elements get their recorded overrides back, while a linked element is removed from
        /// the per-link tracking and loses its overlay, and only when the link instance is given
        /// and the element was tracked under it.
        /// </summary>
        public void ResetColorChanges(List<Element> elements, RevitLinkInstance revitLinkInstance = null)
        {
            if ((UiDoc?.Document == null) || !ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document)) { return; }
            wrapInTransaction(() =>
            {
                foreach (Element element in elements)
                {
                    if (element.Document.IsLinked)
                    {
                        if (revitLinkInstance != null && OverridedLinkedElements.ContainsKey(revitLinkInstance.UniqueId) && OverridedLinkedElements[revitLinkInstance.UniqueId].Contains(element.Id))
                        {
                            OverridedLinkedElements[revitLinkInstance.UniqueId].Remove(element.Id);
                            // Remove the visual overlay for this linked element so it doesn't linger
                            // once the highlight is cleared.
                            _linkedOverlayController.RemoveOverlay(revitLinkInstance, element.Id);
                        }
                        // Linked elements never reach SetElementOverrides, since their ids belong
                        // to another document.
                        continue;
                    }
                    OriginalView.SetElementOverrides(element.Id, OriginalElementGraphics[element.Id]);
                }
            }, "Reset Color Changes");
        }
        /// <summary>
        /// Colours only the given ids with the primary settings; unlike VisibilityGhost, the rest
        /// of the view is not ghosted.
        /// </summary>
        public void HighlightOnlyPrimaryElement(List<ElementId> elementIds)
        {
            wrapInTransaction(() => { color(elementIds, _primaryGraphics); }, "Highlight Elements");
        }
        /// <summary>
        /// Same transaction and colouring as HighlightOnlyPrimaryElement.
        /// </summary>
        public void HighlightOnlyPrimaryElementTransWrap(List<ElementId> elementIds)
        {
            wrapInTransaction(() => { color(elementIds, _primaryGraphics); }, "Highlight Elements");
        }
        public void HighlightOnlyPrimaryElement(ElementId elementId)
        {
            HighlightOnlyPrimaryElement(new List<ElementId>() { elementId });
        }
        public void HighlightOnlyPrimaryElementTransWrap(ElementId elementId)
        {
            HighlightOnlyPrimaryElementTransWrap(new List<ElementId>() { elementId });
        }

        /// <summary>
        /// Secondary is coloured after primary, so an id present in both lists ends up with the
        /// secondary settings.
        /// </summary>
        public void HighlightPrimaryElement(List<ElementId> primaryIds, List<ElementId> secondaryIds)
        {
            wrapInTransaction(() =>
            {
                color(primaryIds, this._primaryGraphics);
                color(secondaryIds, this._secondaryGraphics);
            }, "Highlight Elements");
        }
        /// <summary>
        /// Element-based form that can route linked elements to overlays through revitLinkInstance;
        /// the same order applies, so secondary wins for shared elements.
        /// </summary>
        public void HighlightPrimaryElement(List<Element> primary, List<Element> secondary, RevitLinkInstance revitLinkInstance = null)
        {
            wrapInTransaction(() =>
            {
                colorElements(primary, this._primaryGraphics, revitLinkInstance);
                colorElements(secondary, this._secondaryGraphics, revitLinkInstance);
            }, "Highlight Elements");
        }
        public void HighlightSecondaryElements(List<ElementId> secondaryIds)
        {
            wrapInTransaction(() =>
            {
                color(secondaryIds, this._secondaryGraphics);
            }, "Highlight Elements");
        }
        public void HighlightPrimaryElement(ElementId primaryId, List<ElementId> secondaryIds)
        {
            HighlightPrimaryElement(new List<ElementId>() { primaryId }, secondaryIds);
        }
        /// <summary>
        /// Ghosts every element captured at construction, then recolours primary and secondary over
        /// them in one transaction; a null secondaryIds is skipped by color().
        /// </summary>
        public void VisibilityGhost(List<ElementId> primaryIds, List<ElementId> secondaryIds = null)
        {
            wrapInTransaction(() =>
            {
                color(ViewElementIds.ToList(), this._ghostedGraphics);
                color(primaryIds, this._primaryGraphics);
                color(secondaryIds, this._secondaryGraphics);
            }, "Ghost Elements");
        }

        /// <summary>
        /// Ghosting uses the captured host ids, while the highlights go through colorElements so
        /// linked elements can become overlays.
        /// </summary>
        public void VisibilityGhost<T>(List<T> primaryIds, List<T> secondaryIds = null, RevitLinkInstance revitLinkInstance = null) where T : Element
        {
            wrapInTransaction(() =>
            {
                color(ViewElementIds.ToList(), this._ghostedGraphics);
                colorElements(primaryIds, this._primaryGraphics, revitLinkInstance);
                colorElements(secondaryIds, this._secondaryGraphics, revitLinkInstance);
            }, "Ghost Elements");
        }


        public void VisibilityGhostElement(List<ElementId> elementIds)
        {
            wrapInTransaction(() =>
            {
                // Ghosts only the given ids and leaves the rest of the view as it is.
                color(elementIds, this._ghostedGraphics);
            }, "Ghost Element");
        }

        /// <summary>
        /// Emphasis uses the static _defaultSelectColor, not any colour given to the constructor.
        /// </summary>
        public void VisibilitySelectedElement(List<ElementId> elementIds)
        {
            wrapInTransaction(() =>
            {
                select(elementIds);
            }, "Select Element");
        }
        public void ResetVisibilitySelectedElement(ElementId elementId)
        {
            if ((UiDoc?.Document == null) || !ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document)) { return; }
            // Finds the id's recorded original by scanning the dictionary and writes it back in
            // its own transaction.
            var item = OriginalElementGraphics.FirstOrDefault(t => t.Key == elementId);
            wrapInTransaction(() =>
            {
                OriginalView.SetElementOverrides(item.Key, item.Value);
            }, "Reset Select Element");
        }

        public void ResetVisibilityGhostElement(ElementId elementId)
        {
            if ((UiDoc?.Document == null) || !ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document)) { return; }
            // Same restore as ResetVisibilitySelectedElement, under a different transaction name.
            var item = OriginalElementGraphics.FirstOrDefault(t => t.Key == elementId);
            wrapInTransaction(() =>
            {
                OriginalView.SetElementOverrides(item.Key, item.Value);
            }, "Reset Ghost Element");
        }



        /// <summary>
        /// Drops invalid ids and ids that no longer resolve, then colours the rest; the ids are
        /// resolved in the host document, so colorElements takes its host branch for them.
        /// </summary>
        private void color(List<ElementId> elementIds, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (elementIds == null || elementIds.Count == 0) { return; }
            var elements = elementIds
                .Where(x => x != ElementId.InvalidElementId)
                .Select(p => UiDoc.Document.GetElement(p))
                .Where(p => p != null)
                .ToList();
            colorElements(elements, overrideGraphicSettings);
        }

        /// <summary>
        /// Same id filtering as color(), followed by the static select colour.
        /// </summary>
        private void select(List<ElementId> elementIds)
        {
            if (elementIds == null || elementIds.Count == 0) { return; }
            var elements = elementIds
                .Where(x => x != ElementId.InvalidElementId)
                .Select(p => UiDoc.Document.GetElement(p))
                .Where(p => p != null)
                .ToList();
            selectElements(elements, _defaultSelectColor);
        }

        /// <summary>
        /// For each element the ids are the element itself plus FamilyInstance sub-components or
        /// AssemblyInstance members, each overridden on its own; an assembly with 3 members yields
        /// 4 ids.
        /// </summary>
        private void colorElements<T>(List<T> _elements, OverrideGraphicSettings overrideGraphicSettings,
            RevitLinkInstance revitLinkInstance = null) where T : Element
        {
            if ((UiDoc?.Document == null) || !ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document)) { return; }
            if (_elements == null) { return; }

            // Drop any view template that blocks overrides before we start calling
            // SetElementOverrides.  The template is restored on close/reset via restoreViewTemplate().
            ensureOverridesAllowed(OriginalView);

            foreach (T element in _elements)
            {
                if (element == null) continue;
                // Linked elements become overlays only when the caller also passed the link
                // instance; otherwise they take the host branch below.
                bool isLinked = element.Document.IsLinked;

                var ids = new List<ElementId>();
                var ids1 = element is FamilyInstance familyInstance ? familyInstance.GetSubComponentIds() : new List<ElementId>();
                var ids2 = element is AssemblyInstance assemblyInstance ? assemblyInstance.GetMemberIds() : new List<ElementId>();
                ids.Add(element.Id);
                ids.AddRange(ids1);
                ids.AddRange(ids2);

                foreach (ElementId eid in ids)
                {
                    if (isLinked && revitLinkInstance != null)
                    {
                        // The per-link list is created on first use, and each id is added once so
                        // the list holds no duplicates.
                        if (!OverridedLinkedElements.ContainsKey(revitLinkInstance.UniqueId))
                        {
                            OverridedLinkedElements.Add(revitLinkInstance.UniqueId, new List<ElementId>());
                        }

                        Element currentElement = element.Document.GetElement(eid);
                        if (!OverridedLinkedElements[revitLinkInstance.UniqueId].Contains(currentElement.Id))
                        {
                            OverridedLinkedElements[revitLinkInstance.UniqueId].Add(currentElement.Id);
                        }

                        // Overlays are drawn with projection line weight 6, set on the result of
                        // DeepCloneWithReflection, and handed to the overlay controller with the
                        // view and link instance.
                        var clonedOGS = overrideGraphicSettings.DeepCloneWithReflection();
                        clonedOGS.SetProjectionLineWeight(6);
                        _linkedOverlayController.CreateOrUpdateOverlay(OriginalView, revitLinkInstance, currentElement, clonedOGS);
                    }
                    else
                    {
                        // The original is recorded only once per id, so highlighting an element a
                        // second time keeps the first captured value and a reset returns to the
                        // starting state.
                        if (!OriginalElementGraphics.ContainsKey(eid))
                        {
                            OriginalElementGraphics[eid] = OriginalView.GetElementOverrides(eid);
                        }

                        OriginalView.SetElementOverrides(eid, overrideGraphicSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike colorElements, this has no linked-element branch and only changes the projection
        /// line colour and weight; SetElementOverrides needs an open transaction, which select()
        /// gets from VisibilitySelectedElement.
        /// </summary>
        public void selectElements<T>(List<T> elements, IColorSetting colorSetting) where T : Element
        {
            if (elements == null || colorSetting == null) { return; }
            if ((UiDoc?.Document == null) || !ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document)) { return; }
            ensureOverridesAllowed(OriginalView);
            Autodesk.Revit.DB.Color color = new Autodesk.Revit.DB.Color((byte)colorSetting.R, (byte)colorSetting.G, (byte)colorSetting.B);

            foreach (T item in elements)
            {
                if (item == null)
                    continue;

                var ids = new List<ElementId>() { item.Id };
                if (item is FamilyInstance fi)
                {
                    ids.AddRange(fi.GetSubComponentIds());
                }
                if (item is AssemblyInstance ai)
                {
                    ids.AddRange(ai.GetMemberIds());
                }

                foreach (var eid in ids)
                {
                    if (!OriginalElementGraphics.ContainsKey(eid))
                    {
                        OriginalElementGraphics[eid] = OriginalView.GetElementOverrides(eid);
                    }

                    // Reads the current overrides again instead of the recorded original, so the
                    // line emphasis is layered on any ghost or highlight already applied.
                    var ogs = OriginalView.GetElementOverrides(eid);

                    if (colorSetting.ColorLines)
                    {
                        ogs.SetProjectionLineColor(color);
                        ogs.SetProjectionLineWeight(7);
                    }

                    OriginalView.SetElementOverrides(eid, ogs);
                }
            }
        }

        /// <summary>
        /// Isolate Currently Selected Elements Temporarily in view
        /// </summary>
        public void VisibilityIsolate(bool runningHeadless = false)
        {
            // Isolates whatever is currently selected in the UI.
            VisibilityIsolate(UiDoc?.Selection?.GetElementIds().ToList(), runningHeadless);
        }
        public void VisibilityIsolate(List<int> ids, bool runningHeadless = false)
        {
            // Converts integer ids through ElementIdUtils.New before deferring.
            VisibilityIsolate(ids?.Select(x => ElementIdUtils.New(x)).ToList(), runningHeadless);
        }
        public void VisibilityIsolate(List<ElementId> ids, bool runningHeadless = false)
        {
            // Resolves each id to its element in the host document.
            VisibilityIsolate(ids
                .Select(x => UiDoc.Document.GetElement(x)).ToList(), runningHeadless);
        }

        /// <summary>
        /// Isolate Elements Temporarily in view
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="runningHeadless"></param>
        public void VisibilityIsolate<T>(List<T> elements, bool runningHeadless = false) where T : Element
        {
            if ((UiDoc?.Document == null) || !ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document)) { return; }
            if (elements == null)
            {
                Log.Instance.Error("List cannot be null", new StackTrace());
                return;
            }
            // An empty list returns here. The dialog is shown only when runningHeadless is
            // false.
            if (elements.Count == 0)
            {
                if (!runningHeadless) TaskDialog.Show("No Items Found", "Nothing is selected to isolate.");
                return;
            }

            // Members and sub-components are appended, so isolating an assembly or a family
            // instance also keeps its parts visible.
            var elementsToIsolate = elements.Select(x => x.Id).ToList();
            var assemblies = elements.OfType<AssemblyInstance>().ToList();
            if (assemblies.Any())
            {
                assemblies.ForEach(x => elementsToIsolate.AddRange(x.GetMemberIds()));
            }
            var fis = elements.OfType<FamilyInstance>().ToList();
            if (fis.Any())
            {
                fis.ForEach(x => elementsToIsolate.AddRange(x.GetSubComponentIds()));
            }

            wrapInTransaction(() =>
            {
                // An active temporary hide/isolate mode is cleared first through ResetIsolate, so
                // only the new set ends up isolated.
                var mode = OriginalView?.TemporaryViewModes?.IsModeActive(TemporaryViewMode.TemporaryHideIsolate);
                if (mode == true) { ResetIsolate(); }
                OriginalView?.IsolateElementsTemporary(elementsToIsolate);
            }, "Isolate Elements");
        }

        public void ResetIsolate()
        {
            if ((UiDoc?.Document == null) || !ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document)) { return; }
            // Only the hide/isolate temporary mode is deactivated; other temporary view modes are
            // left untouched.
            var temporaryViewModes = this.OriginalView?.TemporaryViewModes;
            wrapInTransaction(() =>
            {
                temporaryViewModes?.DeactivateMode(TemporaryViewMode.TemporaryHideIsolate);
            }, "Clear Temporary Isolate");
        }

        public void ZoomExtents()
        {
            // Zooms to the elements captured at construction; failures from ShowElements are
            // logged, not thrown.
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
        public void ZoomSelection(List<int> ids = null)
        {
            try
            {
                // Zooms to the live UI selection and does nothing when it is empty.
                var elemIds = UiDoc.Selection.GetElementIds();
                if (elemIds.Count > 0) UiDoc.ShowElements(elemIds);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// <para>Called when any ViewController instance on the given document needs to wipe its
        /// override state because the active view's template was replaced.</para>
        /// </summary>
        public static void NotifyViewTemplateApplied(Document document)
        {
            // Instances whose UIDocument or document is no longer valid are dropped first, so the
            // loop only reaches live ones.
            _activeInstances.RemoveAll(entry => entry.Instance.UiDoc == null || !entry.Instance.UiDoc.IsValidObject || entry.Instance.UiDoc.Document == null || !entry.Instance.UiDoc.Document.IsValidObject);
            // Matches on the hash code that Register stored; an exception from one instance's
            // reset is swallowed so the others still run.
            var docHash = document.GetHashCode();
            foreach (var entry in _activeInstances.ToList())
            {
                if (entry.DocumentHash != docHash) continue;
                try { entry.Instance.resetAllOnTemplateChange(); } catch { }
            }
        }

        /// <summary>
        /// <para>Releases all active ViewController instances registered for a document.</para>
        /// </summary>
        public static void UnregisterAllForDocument(int documentHashCode)
        {
            // Instances are collected before their entries are removed; each then only has its
            // saved template id cleared, without any reset, so a later restoreViewTemplate finds
            // nothing to reattach.
            var toDispose = _activeInstances
                .Where(entry => entry.DocumentHash == documentHashCode)
                .Select(entry => entry.Instance)
                .ToList();
            _activeInstances.RemoveAll(entry => entry.DocumentHash == documentHashCode);
            foreach (var instance in toDispose)
            {
                try { instance._savedViewTemplateId = null; } catch { }
            }
        }

        
        #endregion


        public void Dispose()
        {
            // Unregister this instance so it no longer receives NotifyViewTemplateApplied calls
            // and can be garbage-collected independently of its UIDocument.
            Unregister(this);
            // Restores ghost overrides, section box, isolation and template in one transaction.
            ResetAll();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Runs the action inside a transaction on the current document, logging any failure.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="name"></param>
        private void wrapInTransaction(Action action, string name)
        {
            // Returns without action when the document is gone or invalid;
            // AccessViolationException and any other exception are logged rather than rethrown.
            try
            {
                Document document = this.UiDoc?.Document;
                if (document is null || !document.IsValidObject) return;
                TransactionUtils.WrapInTransaction(document, action, name);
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
        #endregion


        public void OnHideFrom(List<int> ids)
        {
            if ((UiDoc?.Document == null) || !ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document)) { return; }
            // Builds a Reference for each integer id and passes them, with an ISel filter and the
            // prompt, to PickObjects_Safe as the preselected references.
            var filter = new ISel();
            var refs = ids.Select(x => new Reference(OriginalView.Document.GetElement(ElementIdUtils.New(x))))
                    .ToList();
            ElementSelections.PickObjects_Safe(UiDoc.Selection,
                ObjectType.Element,
                    filter, "Temporary view of selected items from Fabrication Properties. Esc to return.", refs);
        }

        /// <summary>
        /// resets views graphics using the initial values stored when object was constructed.
        /// </summary>
        public void ResetAll()
        {
            // restoreViewTemplate runs last, after the override, section box and isolate resets,
            // and relies on this outer transaction as its summary requires.
            wrapInTransaction(() =>
            {
                ResetGhost();
                ResetSectionBox();
                ResetIsolate();
                restoreViewTemplate();
            }, "Reset Graphics");
        }

        /// <summary>
        /// Switches the active view to the original view that was active when this ViewController was
        /// constructed.
        /// </summary>
        public void GoBackToInitialView()
        {
            // Skips while a transaction is open (IsModifiable) or when the original view no longer
            // exists.
            if (UiDoc?.Document == null || UiDoc.Document.IsModifiable) return;
            if (!ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document)) return;
            // Only switch when the user has navigated away from the view we started on
            if (UiDoc.ActiveView.Id == this.OriginalViewId) return;
            UiDoc.RequestViewChange(this.OriginalView);
        }

        #region Static Instance Registry

        private static void Register(ViewController instance)
        {
            // Instances without a document are stored under hash 0.
            int docHash = (instance.UiDoc?.Document?.GetHashCode()) ?? 0;
            _activeInstances.Add((instance, docHash));
        }

        private static void Unregister(ViewController instance)
        {
            // Removes by reference, so every entry for this instance goes.
            _activeInstances.RemoveAll(entry => entry.Instance == instance);
        }
        #endregion
        #region View Template Lock Recovery

        /// <summary>
        /// Detaches the current view template from <paramref name="view"/> when the template
        /// blocks element overrides.  The original template ID is saved so restoreViewTemplate()
        /// can re-attach it when the ViewController is disposed / reset.
        /// </summary>
        private void ensureOverridesAllowed(View view)
        {
            // Nothing to do without a view or template; the id is saved only when
            // isViewTemplateBlockingOverrides says the template locks overrides.
            if (view == null || view.ViewTemplateId == ElementId.InvalidElementId)
                return;
            if (!isViewTemplateBlockingOverrides(view))
                return;
            // After the first detach the view has no template, so later calls return at the first
            // check and this saved id is not overwritten.
            _savedViewTemplateId = view.ViewTemplateId;
            // Suppress ViewTemplateChangeUpdater so it doesn't interpret our own operation
            // as an "independent view" event and close the window.
            ViewTemplateChangeUpdater.IsSuppressed = true;
            // The finally block clears the suppression flag even if the assignment throws, so the
            // updater is never left muted.
            try { view.ViewTemplateId = ElementId.InvalidElementId; }
            finally { ViewTemplateChangeUpdater.IsSuppressed = false; }
        }

        /// <summary>
        /// <para>True when the view's template controls the parameter that governs element overrides.</para>
        /// </summary>
        private bool isViewTemplateBlockingOverrides(View view)
        {
            if (view.ViewTemplateId == ElementId.InvalidElementId)
                return false;
            var template = view.Document.GetElement(view.ViewTemplateId) as View;
            if (template == null)
                return false;
            // The template blocks overrides when the built-in parameter cast from -1006961 is
            // missing from its non-controlled list, meaning the template controls it.
            var nonControlledIds = template.GetNonControlledTemplateParameterIds();
            var overridesParameterId = new ElementId((BuiltInParameter)(-1006961));
            return !nonControlledIds.Contains(overridesParameterId);
        }

        /// <summary>
        /// Puts the original ViewTemplateId back on the active view if ensureOverridesAllowed()
        /// temporarily cleared it. Must be called from within an existing transaction
        /// (the ResetAll flow calls it inside wrapInTransaction).
        /// </summary>
        private void restoreViewTemplate()
        {
            // A saved id is reattached once; it is cleared afterwards whether or not the
            // assignment succeeded.
            if (_savedViewTemplateId == null || _savedViewTemplateId == ElementId.InvalidElementId)
                return;
            if ((UiDoc?.Document == null) || !ElementIdentification.IsValidAndExists(this.OriginalViewId, UiDoc?.Document)) { return; }

            // Suppress ViewTemplateChangeUpdater so it doesn't interpret our own restoration of
            // the template as an "independent view" event and close this window.
            ViewTemplateChangeUpdater.IsSuppressed = true;
            try { this.OriginalView.ViewTemplateId = _savedViewTemplateId; }
            catch { /* best-effort */ }
            finally { ViewTemplateChangeUpdater.IsSuppressed = false; }
            _savedViewTemplateId = null;
        }

        /// <summary>
        /// <para>Called when the active view's template has been replaced externally.  Because
        /// _savedViewTemplateId refers to a template that no longer applies, we just drop our
        /// reference and re-apply our override cleanup from scratch.</para>
        /// </summary>
        private void resetAllOnTemplateChange()
        {
            // Drops the saved id before resetting, so the stale template is never reattached;
            // unlike ResetAll, restoreViewTemplate is not called.
            _savedViewTemplateId = null;
            wrapInTransaction(() =>
            {
                ResetGhost();
                ResetSectionBox();
                ResetIsolate();
            }, "Reset Graphics");
        }
        #endregion
    }
}
