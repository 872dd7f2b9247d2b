/*
 * Temporarily recolours, ghosts, isolates, section-boxes and selects elements in Revit views, then
 * puts those views back. Each public call runs in a named document transaction and gets its views
 * from GetTargetViews, which yields one view or, in model mode, every open view that accepts
 * graphic overrides. Before an element's override is first changed in a view, the existing one is
 * stored in _originalGraphicsByView, and section box state goes into two parallel dictionaries, so
 * the reset methods can write back what was there before. Elements from linked models are drawn
 * through the linked overlay controller and tracked per link in OverridedLinkedElements. The
 * constructor records the starting state, adds a shared parameter filter and lifts view templates;
 * Dispose resets graphics across the model and puts the templates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Common.Interfaces;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;

namespace BradeLia.Revit.Controllers
{
    /// <summary>
    /// Keeps the override bookkeeping for one document in per-view dictionaries keyed by view id.
    /// Changes and their resets must go through the same instance, because a new instance has no
    /// record of overrides applied by an earlier one and cannot restore them.
    /// </summary>
    internal class ViewsController: IDisposable
    {
        #region Static fields

        /// <summary>
        /// These are the fallback colours for InitializeOverrideGraphicsSettings when the caller
        /// passes null for primary, secondary or ghost. Each is turned into OverrideGraphicSettings
        /// with the document's solid fill pattern. The ghost setting is grey, more transparent and
        /// halftone, so ghosted elements recede behind the highlighted ones.
        /// </summary>
        private static IColorSetting _defaultPrimaryColor = new ColorSetting { SurfaceTransparencyPercent = 25, R = 55, G = 117, B = 247, ColorSurfaces = true, ColorLines = true };
        private static IColorSetting _defaultSecondaryColor = new ColorSetting { SurfaceTransparencyPercent = 25, R = 255, G = 0, B = 0, ColorSurfaces = true, ColorLines = true };
        private static IColorSetting _defaultGhostColor = new ColorSetting { SurfaceTransparencyPercent = 50, R = 200, G = 200, B = 200, ColorSurfaces = true, ColorLines = true, Halftone = true };
        /// <summary>
        /// Used only by Select, and SelectElements reads just R, G, B and ColorLines from it. It
        /// lays a line colour and weight 7 over each element's current override, so surface options
        /// set here have no effect.
        /// </summary>
        private static IColorSetting _defaultSelectColor = new ColorSetting { R = 0, G = 60, B = 200, ColorSurfaces = false, ColorLines = true };

        /// <summary>
        /// Categories handed to ParameterFilterElement.Create when no filter with the name below
        /// exists yet. The list starts empty, and nothing in this class adds to it.
        /// </summary>
        private static IEnumerable<BuiltInCategory> _notHangerCategories = new List<BuiltInCategory>();

        /// <summary>
        /// Used both to look up the ParameterFilterElement, in SetInitialViewState and
        /// AddNewViewToTracking, and to create it. Later lookups therefore find and reuse the
        /// filter made by the first construction in a document.
        /// </summary>
        private const string NotMissingElementsFilterName = "m_GhostView";
        private const string IsolateModeFilterName = "m_IsolateView";

        #endregion Static fields


        #region Interface Methods

        internal UIDocument UiDoc { get; private set; }
        internal View OriginalView { get; private set; }
        internal ElementId OriginalViewId { get; private set; }
        internal ICollection<ElementId> OriginalSelection { get; private set; }
        /// <summary>
        /// Rebuilt by a new collector on each read. It gives the original view's elements, or the
        /// active view's elements when _useActiveViewAlways is set, or every non-type element in
        /// the document in model mode. ZoomExtents reads it twice, so the collector runs twice. The
        /// multi-view VisibilityGhost ghosts this set in every target view, not each view's own
        /// elements.
        /// </summary>
        internal ICollection<ElementId> ViewElementIds => !_shouldWorkForModel 
            ? !_useActiveViewAlways
                ? new FilteredElementCollector(UiDoc.Document, OriginalView!.Id).WhereElementIsNotElementType().ToElementIds() 
                : new FilteredElementCollector(UiDoc.Document, UiDoc.Document.ActiveView.Id).WhereElementIsNotElementType().ToElementIds() 
            : new FilteredElementCollector(UiDoc.Document).WhereElementIsNotElementType().ToElementIds();
        /// <summary>
        /// Section box state and orientation are captured only when the initial view is a View3D;
        /// for other views these stay false and null.
        /// </summary>
        internal bool OriginalSectionBoxIsActive { get; private set; }
        /// <summary>
        /// This is the override read for the initial view's own id at construction. UnselectedOGS
        /// falls back to it for elements that have no recorded original, and SetInitialViewState
        /// applies it as the filter override on the original view.
        /// </summary>
        internal OverrideGraphicSettings? OriginalGraphicOverrides { get; private set; }
        internal BoundingBoxXYZ? OriginalSectionBox { get; private set; }
        internal ViewOrientation3D? OriginalViewOrientation { get; private set; }

        /// <summary>
        /// Targets the view that is active when the controller is built. With useActiveViewAlways
        /// the active view is instead read again on each call.
        /// </summary>
        public ViewsController(UIDocument activeUiDoc, IColorSetting? primaryColor = null, IColorSetting? secondaryColor = null, IColorSetting? ghostedColor = null, bool shouldWorkForModel = false, bool useActiveViewAlways = false)
            : this(activeUiDoc, activeUiDoc.ActiveView, primaryColor, secondaryColor, ghostedColor, shouldWorkForModel, useActiveViewAlways) { }

        /// <summary>
        /// Maps each view id to the override each element had before this controller first changed
        /// it there. Entries are added only when missing, so repeated highlighting keeps the
        /// earliest state as the restore target. The reset methods write these values back.
        /// </summary>
        Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> _originalGraphicsByView = new Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>>();
        /// <summary>
        /// Holds the section box and its on/off flag per 3D view in two separate dictionaries.
        /// ResetSectionBoxForViews restores a view only when both dictionaries hold its id.
        /// </summary>
        Dictionary<ElementId, BoundingBoxXYZ?> _originalSectionBoxesByView = new Dictionary<ElementId, BoundingBoxXYZ?>();
        Dictionary<ElementId, bool> _originalSectionBoxIsActiveByView = new Dictionary<ElementId, bool>();
        // View id to the template taken off it at construction; Dispose puts each back.
        Dictionary<ElementId, ElementId> _savedViewTemplatesByView = new Dictionary<ElementId, ElementId>();

        /// <summary>
        /// Maps a link instance's UniqueId to the linked-document element ids that received an
        /// overlay. ResetColorChangesForLinkedViews uses it to remove only overlays that were
        /// actually created. The private VisibilityGhost clears it together with all overlays
        /// before it ghosts.
        /// </summary>
        Dictionary<string, List<ElementId>> OverridedLinkedElements = new Dictionary<string, List<ElementId>>();

        /// <summary>
        /// Fields are assigned before the transaction because the initialisation inside reads
        /// UiDoc, OriginalViewId and both mode flags. SetInitialViewState reads the view's own
        /// overrides, so the view must not be null even though the Id read tolerates it. The
        /// overlay controller exists before the first call, so linked highlighting works from the
        /// start.
        /// </summary>
        public ViewsController(UIDocument activeUiDoc, View view, IColorSetting? primaryColor = null, IColorSetting? secondaryColor = null, IColorSetting? ghostedColor = null, bool shouldWorkForModel = false, bool useActiveViewAlways = false)
        {
            UiDoc = activeUiDoc;
            OriginalView = view;
            OriginalViewId = view?.Id;
            _shouldWorkForModel = shouldWorkForModel;
            _useActiveViewAlways = useActiveViewAlways;
            _linkedOverlayController = new LinkedOverlayController(activeUiDoc.Document);
            WrapInTransaction(() =>
            {
                // Initialize override graphics settings
                InitializeOverrideGraphicsSettings(primaryColor, secondaryColor, ghostedColor);
                // Store initial view state
                SetInitialViewState(activeUiDoc, view);
            }, "Initialize");
        }

        /// <summary>
        /// Restores the recorded section box and its on/off state on every 3D view among the target
        /// views. Non-3D views and views never recorded are left as they are.
        /// </summary>
        public void ResetSectionBox()
        {
            WrapInTransaction(() =>
            {
                ResetSectionBoxForViews(GetTargetViews().OfType<View3D>());
            }, "Reset Section Box");
        }

        /// <summary>
        /// Views that are not View3D are ignored without opening a transaction.
        /// </summary>
        public void ResetSectionBox(View targetView)
        {
            // Only apply to View3D views
            if (targetView is View3D view3d)
            {
                WrapInTransaction(() =>
                {
                    ResetSectionBoxForViews(new[] { view3d });
                }, "Reset Section Box For View");
            }
        }

        /// <summary>
        /// The Element and int overloads only convert to ElementId and forward; int ids go through
        /// ElementIdUtils.New.
        /// </summary>
        public void SetSectionBox<T>(IEnumerable<T> elements) where T : Element => SetSectionBox(elements.Select(x => x.Id));
        public void SetSectionBox<T>(View targetView, IEnumerable<T> elements) where T : Element => SetSectionBox(targetView, elements.Select(x => x.Id));
        public void SetSectionBox(IEnumerable<int> elementIds) => SetSectionBox(elementIds.Select(x => ElementIdUtils.New(x)));
        public void SetSectionBox(View targetView, IEnumerable<int> elementIds) => SetSectionBox(targetView, elementIds.Select(x => ElementIdUtils.New(x)));

        /// <summary>
        /// Fits a section box around the given elements in each targeted 3D view where at least one
        /// of them is visible. Views that show none of them keep their current box.
        /// </summary>
        public void SetSectionBox(IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                SetSectionBoxForViews(GetTargetViews().OfType<View3D>(), elementIds);
            }, "Set Section Box");
        }

        /// <summary>
        /// For this overload, host elements are measured per view after a visibility test. Linked
        /// elements are measured in their link and moved through the link transform. All boxes for
        /// a view are merged into one.
        /// </summary>
        public void SetSectionBox(IEnumerable<(Element Element, RevitLinkInstance linkInstance)> elementInfos)
        {
            WrapInTransaction(() =>
            {
                SetSectionBoxForViews(GetTargetViews().OfType<View3D>(), elementInfos);
            }, "Set Section Box");
        }

        public void SetSectionBox(View targetView, IEnumerable<ElementId> elementIds)
        {
            if (targetView is View3D view3d)
            {
                WrapInTransaction(() =>
                {
                    SetSectionBoxForViews(new[] { view3d }, elementIds);
                }, "Set Section Box For View");
            }
        }

        public void SetSectionBox(View targetView, IEnumerable<(Element Element, RevitLinkInstance linkInstance)> elementInfos)
        {
            if (targetView is View3D view3d)
            {
                WrapInTransaction(() =>
                {
                    SetSectionBoxForViews(new[] { view3d }, elementInfos);
                }, "Set Section Box For View");
            }
        }

        /// <summary>
        /// Restores every recorded override on the target views. With includeLinkedModels it also
        /// drops the tracking for those views and removes every linked overlay, and resetSelection
        /// then clears the whole selection. Without it, the recorded originals stay, overlays
        /// remain, and resetSelection removes only the restored ids from the selection.
        /// </summary>
        public void ResetGhost(bool resetSelection = false, bool includeLinkedModels = false)
        {
            WrapInTransaction(() =>
            {
                var allViews = GetTargetViews();
                if (includeLinkedModels)
                {
                    ResetColorChangesForLinkedViews(allViews, null, resetSelection);
                }
                else
                {
                    ResetColorChangesForViews(allViews, null, resetSelection);
                }
            }, "Reset Ghost Elements");
        }

        /// <summary>
        /// A null view is ignored. Only host-element overrides in this one view are restored, and
        /// the selection is left alone.
        /// </summary>
        public void ResetGhost(View targetView)
        {
            if (targetView == null) return;

            WrapInTransaction(() =>
            {
                ResetColorChangesForViews(new[] { targetView }, null, false);
            }, "Reset Ghost For View");
        }

        /// <summary>
        /// Only the given ids are restored. In a view that has a record, an id with no stored
        /// original gets UnselectedOGS, so an element never touched there is still rewritten.
        /// </summary>
        public void ResetColorChanges(IEnumerable<int> elementIds, bool resetSelection = false)
            => ResetColorChanges(elementIds.Select(x => ElementIdUtils.New(x)), resetSelection);

        public void ResetColorChanges(IEnumerable<ElementId> elementIds, bool resetSelection = false)
        {
            WrapInTransaction(() =>
            {
                ResetColorChangesForViews(GetTargetViews(), elementIds, resetSelection);
            }, "Reset Color Changes");
        }

        /// <summary>
        /// Only the host ids listed in the tuples are restored, and the view records are kept.
        /// Linked elements lose their overlay only if OverridedLinkedElements lists them under
        /// their link. Family sub-components and assembly members that were coloured with an
        /// element are restored only if they are passed too.
        /// </summary>
        public void ResetColorChanges(IEnumerable<(Element Element, RevitLinkInstance linkInstance)> elementInfos, bool resetSelection = false)
        {
            WrapInTransaction(() =>
            {
                ResetColorChangesForLinkedViews(GetTargetViews(), elementInfos, resetSelection);
            }, "Reset Color Changes");
        }

        public void ResetColorChanges(View targetView, IEnumerable<ElementId> elementIds)
        {
            if (targetView == null) return;
            WrapInTransaction(() =>
            {
                ResetColorChangesForViews(new[] { targetView }, elementIds);
            }, "Reset Color Changes For View");

        }

        /// <summary>
        /// Applies the primary override to the given elements and their components in each target
        /// view that shows them. The other elements keep their graphics.
        /// </summary>
        public void HighlightOnlyPrimaryElement(IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                Color(GetTargetViews(), elementIds, _primaryGraphics);
            }, "Highlight Elements");
        }

        public void HighlightOnlyPrimaryElement(View targetView, IEnumerable<ElementId> elementIds) 
        {
            WrapInTransaction(() =>
            {
                Color([targetView], elementIds, _primaryGraphics);
            }, "Highlight Elements For View");
        }

        public void HighlightOnlyPrimaryElement(ElementId elementId) => HighlightOnlyPrimaryElement([elementId]);

        public void HighlightPrimaryElement(IEnumerable<int> primaryIds, IEnumerable<int> secondaryIds)
            => HighlightPrimaryElement(primaryIds.Select(x => ElementIdUtils.New(x)), secondaryIds.Select(x => ElementIdUtils.New(x)));

        public void HighlightPrimaryElement(View targetView, IEnumerable<int> primaryIds, IEnumerable<int> secondaryIds)
            => HighlightPrimaryElement(targetView, primaryIds.Select(x => ElementIdUtils.New(x)), secondaryIds.Select(x => ElementIdUtils.New(x)));

        /// <summary>
        /// Primary is applied before secondary, so an id in both lists ends with the secondary
        /// override. Originals are recorded only when missing, so the override held before the
        /// primary pass is what a reset restores.
        /// </summary>
        public void HighlightPrimaryElement(IEnumerable<ElementId> primaryIds, IEnumerable<ElementId> secondaryIds)
        {
            WrapInTransaction(() =>
            {
                var targetViews = GetTargetViews().ToList();
                Color(targetViews, primaryIds, _primaryGraphics);
                Color(targetViews, secondaryIds, _secondaryGraphics);
            }, "Highlight Elements");
        }

        /// <summary>
        /// Host elements get view overrides and linked elements get overlays. Unlike the ElementId
        /// overloads, no per-view visibility test is made, so every target view is processed.
        /// </summary>
        public void HighlightPrimaryElement(IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> primaryElementInfos, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> secondaryElementInfos)
        {
            WrapInTransaction(() =>
            {
                var targetViews = GetTargetViews().ToList();
                Color(targetViews, primaryElementInfos, _primaryGraphics);
                Color(targetViews, secondaryElementInfos, _secondaryGraphics);
            }, "Highlight Elements");
        }

        public void HighlightPrimaryElement(View view, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> primaryElementInfos, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> secondaryElementInfos)
        {
            WrapInTransaction(() =>
            {
                var targetView = new[] { view };
                Color(targetView, primaryElementInfos, _primaryGraphics);
                Color(targetView, secondaryElementInfos, _secondaryGraphics);
            }, "Highlight Elements In View");
        }

        public void HighlightPrimaryElement(View targetView, IEnumerable<ElementId> primaryIds, IEnumerable<ElementId> secondaryIds)
        {
            WrapInTransaction(() =>
            {
                Color([targetView], primaryIds, _primaryGraphics);
                Color([targetView], secondaryIds, _secondaryGraphics);
            }, "Highlight Elements For View");
        }

        public void HighlightSecondaryElements(IEnumerable<ElementId> secondaryIds)
        {
            WrapInTransaction(() =>
            {
                Color(GetTargetViews(), secondaryIds, _secondaryGraphics);
            }, "Highlight Elements");
        }

        public void HighlightSecondaryElements(View targetView, IEnumerable<ElementId> secondaryIds)
        {
            WrapInTransaction(() =>
            {
                Color([targetView], secondaryIds, _secondaryGraphics);
            }, "Highlight Elements For View");
        }

        public void HighlightPrimaryElement(ElementId primaryId, IEnumerable<ElementId> secondaryIds) => HighlightPrimaryElement([primaryId], secondaryIds);

        /// <summary>
        /// A null secondary list becomes an empty sequence before forwarding.
        /// </summary>
        public void VisibilityGhost(IEnumerable<int> primaryIds, IEnumerable<int> secondaryIds = null)
            => VisibilityGhost(primaryIds.Select(x => ElementIdUtils.New(x)), secondaryIds?.Select(x => ElementIdUtils.New(x)) ?? []);

        public void VisibilityGhost(View targetView, IEnumerable<int> primaryIds, IEnumerable<int> secondaryIds = null)
            => VisibilityGhost(targetView, primaryIds.Select(x => ElementIdUtils.New(x)), secondaryIds?.Select(x => ElementIdUtils.New(x)) ?? []);

        /// <summary>
        /// Only views that show at least one primary or secondary id are changed. In each,
        /// ViewElementIds is ghosted first and the highlights are laid on top; done the other way
        /// round, the highlighted elements would end up ghosted. Example: with views A and B open
        /// in model mode and the ids visible only in A, B keeps its graphics.
        /// </summary>
        public void VisibilityGhost(IEnumerable<ElementId> primaryIds, IEnumerable<ElementId> secondaryIds = null)
        {
            WrapInTransaction(() =>
            {
                var targetViews = GetTargetViews().ToList().Where(v => IsAnyElementVisibleInView(v, primaryIds) || IsAnyElementVisibleInView(v, secondaryIds)).ToList();

                // Ghost all elements in the view
                Color(targetViews, ViewElementIds, _ghostedGraphics);

                // Highlight primary and secondary elements
                Color(targetViews, primaryIds, _primaryGraphics);
                if (secondaryIds != null)
                {
                    Color(targetViews, secondaryIds, _secondaryGraphics);
                }
            }, "Ghost Elements");
        }

        /// <summary>
        /// The work is done by the private VisibilityGhost, which first removes every linked
        /// overlay and clears its tracking.
        /// </summary>
        public void VisibilityGhost(IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> primaryInfos, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> secondaryInfos = null) {

            WrapInTransaction(() =>
            {
                var targetViews = GetTargetViews().ToList();
                VisibilityGhost(targetViews, primaryInfos, secondaryInfos);
            }, "");
        }

        /// <summary>
        /// The visibility test runs before any transaction, so a view that shows none of the ids is
        /// left untouched. Unlike the multi-view overload, this collects and ghosts exactly the
        /// elements the given view shows.
        /// </summary>
        public void VisibilityGhost(View targetView, IEnumerable<ElementId> primaryIds, IEnumerable<ElementId> secondaryIds = null)
        {

            if (!IsAnyElementVisibleInView(targetView, primaryIds) && !IsAnyElementVisibleInView(targetView, secondaryIds))
            {
                return;
            }

            WrapInTransaction(() =>
            {
                var targetViews = new[] { targetView };

                // Ghost all elements in the view
                var viewElementIds = new FilteredElementCollector(UiDoc.Document, targetView.Id).WhereElementIsNotElementType().ToElementIds().ToList();
                Color(targetViews, viewElementIds, _ghostedGraphics);

                // Highlight primary and secondary elements
                Color(targetViews, primaryIds, _primaryGraphics);
                if (secondaryIds != null)
                {
                    Color(targetViews, secondaryIds, _secondaryGraphics);
                }
            }, "Ghost Elements For View");
        }

        public void VisibilityGhost(View targetView, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> primaryInfos, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> secondaryInfos = null) {
            WrapInTransaction(() =>
            {
                var targetViews = new[] { targetView };
                VisibilityGhost(targetViews, primaryInfos, secondaryInfos);
            }, "");
        }

        /// <summary>
        /// Element ids are taken only for the view test. The highlights go straight to
        /// ColorElements, which again keeps only the elements each view shows.
        /// </summary>
        public void VisibilityGhost<T>(IEnumerable<T> primaryIds, IEnumerable<T> secondaryIds = null) where T : Element
        {
            WrapInTransaction(() =>
            {
                var targetViews = GetTargetViews().ToList().Where(v => IsAnyElementVisibleInView(v, primaryIds?.Select(e => e.Id).ToList()) || IsAnyElementVisibleInView(v, secondaryIds?.Select(e => e.Id).ToList())).ToList();

                // Ghost all elements in the view
                Color(targetViews, ViewElementIds, _ghostedGraphics);

                // Highlight primary and secondary elements
                ColorElements(targetViews, primaryIds, _primaryGraphics);
                if (secondaryIds != null)
                {
                    ColorElements(targetViews, secondaryIds, _secondaryGraphics);
                }
            }, "Ghost Elements");
        }

        /// <summary>
        /// Ghosts only the given elements and their components. Nothing is highlighted and nothing
        /// else is ghosted.
        /// </summary>
        public void VisibilityGhostElement(IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                Color(GetTargetViews(), elementIds, _ghostedGraphics);
            }, "Ghost Element");
        }

        public void VisibilityGhostElement(View targetView, IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                Color([targetView], elementIds, _ghostedGraphics);
            }, "Ghost Element For View");
        }

        /// <summary>
        /// Adds a thick coloured outline on top of each element's existing override instead of
        /// replacing it. The original is recorded first, so ResetVisibilitySelectedElement restores
        /// the state from before the outline.
        /// </summary>
        public void VisibilitySelectedElement(IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                Select(GetTargetViews(), elementIds);
            }, "Select Element");
        }

        public void VisibilitySelectedElement(View targetView, IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                Select([targetView], elementIds);
            }, "Select Element For View");
        }

        /// <summary>
        /// Both helpers restore only the recorded original of that one id across the target views.
        /// </summary>
        public void ResetVisibilitySelectedElement(ElementId elementId) => ResetColorChanges([elementId]);
        public void ResetVisibilityGhostElement(ElementId elementId) => ResetColorChanges([elementId]);

        /// <summary>
        /// When Selection is null or nothing is selected, an empty list is passed on, and
        /// IsolateForViews returns without changing any view.
        /// </summary>
        public void VisibilityIsolate(bool runningHeadless = false)
        {
            // Get the selected element IDs
            var selectedElementIds = UiDoc.Selection?.GetElementIds();

            // Call the overloaded VisibilityIsolate method with an empty IEnumerable<int> if no elements are selected
            VisibilityIsolate(selectedElementIds ?? Enumerable.Empty<ElementId>(), runningHeadless);
        }

        public void VisibilityIsolate(IEnumerable<int> ids, bool runningHeadless = false)
            => VisibilityIsolate(ids.Select(x => ElementIdUtils.New(x)), runningHeadless);

        public void VisibilityIsolate(View targetView, IEnumerable<int> ids, bool runningHeadless = false)
            => VisibilityIsolate(targetView, ids.Select(x => ElementIdUtils.New(x)), runningHeadless);

        /// <summary>
        /// Ids are resolved in the host document before isolating, so ids from a linked model do
        /// not refer to their linked elements here.
        /// </summary>
        public void VisibilityIsolate(IEnumerable<ElementId> ids, bool runningHeadless = false)
            => VisibilityIsolate(ids.Select(x => UiDoc.Document.GetElement(x)).ToList(), runningHeadless);

        public void VisibilityIsolate(View targetView, IEnumerable<ElementId> ids, bool runningHeadless = false)
            => VisibilityIsolate(targetView, ids.Select(x => UiDoc.Document.GetElement(x)).ToList(), runningHeadless);

        public void VisibilityIsolate<T>(IEnumerable<T> elements, bool runningHeadless = false) where T : Element
        {
            WrapInTransaction(() =>
            {
                IsolateForViews(GetTargetViews(), elements, runningHeadless);
            }, "Isolate Elements");
        }

        /// <summary>
        /// For each linked element, the whole link instance is isolated together with the host
        /// elements.
        /// </summary>
        public void VisibilityIsolate(IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos)
        {
            WrapInTransaction(() =>
            {
                IsolateForViews(GetTargetViews(), elementInfos);
            }, "Isolate Elements");
        }

        public void VisibilityIsolate<T>(View targetView, IEnumerable<T> elements, bool runningHeadless = false) where T : Element
        {
            WrapInTransaction(() =>
            {
                IsolateForViews(new[] { targetView }, elements, runningHeadless);
            }, "Isolate Elements For View");
        }

        public void VisibilityIsolate(View targetView, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos)
        {
            WrapInTransaction(() =>
            {
                IsolateForViews(new[] { targetView }, elementInfos);
            }, "Isolate Elements For View");
        }

        /// <summary>
        /// Turns off temporary hide/isolate on each target view; failures on single views are
        /// swallowed.
        /// </summary>
        public void ResetIsolate(bool includeLinkedModels = false)
        {
            WrapInTransaction(() =>
            {
                ResetIsolateForViews(GetTargetViews());
            }, "Clear Temporary Isolate");
        }

        public void ResetIsolate(View targetView)
        {
            if (targetView == null) return;

            WrapInTransaction(() =>
            {
                ResetIsolateForViews([targetView]);
            }, "Clear Temporary Isolate For View");
        }

        /// <summary>
        /// ShowElements is called with the scope's element ids, which in model mode is every
        /// element in the document. Exceptions are swallowed, so a failure leaves the zoom as it
        /// was.
        /// </summary>
        public void ZoomExtents()
        {
            try
            {
                if (ViewElementIds.Count > 0)
                {
                    this.UiDoc.ShowElements(ViewElementIds);
                }
            }
            catch { }
        }

        /// <summary>
        /// Zooms to the current UI selection. It does nothing when nothing is selected, and errors
        /// are swallowed.
        /// </summary>
        public void ZoomSelection(IEnumerable<int> ids = null)
        {
            try
            {
                var selectedElements = this.UiDoc.Selection.GetElementIds();
                if (selectedElements != null && selectedElements.Count > 0)
                {
                    this.UiDoc.ShowElements(selectedElements);
                }
            }
            catch { }
        }

        public void SelectElementsInModel(IEnumerable<int> selectedElementIds, bool selectElements = true)
            => SelectElementsInModel(selectedElementIds.Select(id => ElementIdUtils.New(id)), selectElements);

        public void SelectElementsInModel(View targetView, IEnumerable<int> selectedElementIds, bool selectElements = true)
            => SelectElementsInModel(targetView, selectedElementIds.Select(id => ElementIdUtils.New(id)), selectElements);

        /// <summary>
        /// Empty input changes nothing. The selection is emptied and then set to the list. The
        /// assembly-view check reads the active view, so the zoom is skipped whenever an assembly
        /// view is active.
        /// </summary>
        public void SelectElementsInModel(IEnumerable<ElementId> selectedElementIds, bool selectElements = true)
        {
            var elementIds = selectedElementIds.ToList();
            if (elementIds.Count > 0)
            {
                if (selectElements)
                {
                    // Set the selection to empty
                    UiDoc.Selection.SetElementIds(new List<ElementId>());
                    // Set the selection to the given elements
                    UiDoc.Selection.SetElementIds(elementIds);
                }

                if (UiDoc.ActiveView.IsAssemblyView) return;

                // Zoom into the selected elements
                UiDoc.ShowElements(elementIds);
            }
        }

        /// <summary>
        /// Here the assembly check uses targetView. Only ids the view actually shows are handed to
        /// ShowElements, so nothing is zoomed when none of them is visible there.
        /// </summary>
        public void SelectElementsInModel(View targetView, IEnumerable<ElementId> selectedElementIds, bool selectElements = true)
        {
            var elementIds = selectedElementIds.ToList();
            if (elementIds.Count > 0)
            {
                if (selectElements)
                {
                    // Set the selection to empty
                    UiDoc.Selection.SetElementIds(new List<ElementId>());
                    // Set the selection to the given elements
                    UiDoc.Selection.SetElementIds(elementIds);
                }

                if (targetView.IsAssemblyView) return;

                var visibleIds = GetVisibleElementsInView(targetView, targetView.Document, elementIds);

                // Zoom into the selected elements
                if (visibleIds.Count > 0)
                {
                    UiDoc.ShowElements(visibleIds);
                }
            }
        }

        /// <summary>
        /// Pairs each target view with its open UIView. In model mode, views not open in the UI are
        /// dropped; in single-view mode they come paired with null.
        /// </summary>
        public void SelectElementsInModel(IEnumerable<(Element Element, RevitLinkInstance linkInstance)> selectedElementInfos, bool selectElements = true)
        => SelectElementsInModel(GetTargetUiViews(), selectedElementInfos, selectElements);

        /// <summary>
        /// A view not open in the UI pairs with null. The private overload then sets the selection
        /// but skips the zoom for that view.
        /// </summary>
        public void SelectElementsInModel(View targetView, IEnumerable<(Element Element, RevitLinkInstance linkInstance)> selectedElementInfos, bool selectElements = true)
        {
            var uiView = UiDoc.GetOpenUIViews().FirstOrDefault(v => v.ViewId == targetView.Id);
            (View, UIView)[] viewInfos = [(targetView, uiView)];
            SelectElementsInModel(viewInfos, selectedElementInfos, selectElements);
        }

        /// <summary>
        /// Returns early when the original view no longer exists. Otherwise it turns the ids into
        /// references in the original view's document and passes them to PickObjects_Safe as
        /// pre-picked references, with a filter that accepts every element and reference.
        /// </summary>
        public void OnHideFrom(IEnumerable<int> ids)
        {
            if (!ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document)) return;

            var filter = new SelectionFilter();
            var refs = ids.Select(x => new Reference(OriginalView.Document.GetElement(ElementIdUtils.New(x))))
                .ToList();

            var selections = this.UiDoc.Selection;

            ElementSelections.PickObjects_Safe(
                selections,
                ObjectType.Element,
                filter,
                "Temporary view of selected items from Fabrication Properties. Esc to return.",
                refs);
        }

        /// <summary>
        /// Runs the ghost, section box and isolate resets inside one outer transaction named Reset
        /// Graphics; each reset also calls WrapInTransaction itself. includeLinkedModels decides
        /// whether linked tracking and overlays are dropped too.
        /// </summary>
        public void ResetAll(bool resetSelection = false, bool includeLinkedModels = false)
        {
            WrapInTransaction(() =>
            {
                ResetGhost(resetSelection, includeLinkedModels);
                ResetSectionBox();
                ResetIsolate(includeLinkedModels);
            }, "Reset Graphics");
        }

        /// <summary>
        /// Does nothing while the document is modifiable, that is while a transaction is open. It
        /// also stops when the original view is gone or already active. Otherwise it asks the UI
        /// document to switch back.
        /// </summary>
        public void GoBackToInitialView()
        {
            if (UiDoc.Document.IsModifiable)
            {
                // Committing transactions when required in other methods parts
                return;
            }

            if (!ElementIdentification.IsValidAndExists(OriginalViewId, UiDoc.Document)) return;

            if (UiDoc.ActiveView.Id == OriginalViewId) return;
            UiDoc.RequestViewChange(OriginalView);
        }

        /// <summary>
        /// Acts only in model mode, and only for view kinds that GetTargetViews would accept. It
        /// records the new view's current overrides as originals and gives it the shared filter, so
        /// resets treat it like the views tracked at construction.
        /// </summary>
        public void AddNewViewToTracking(View newView)
        {
            // Only track if we're in track all mode and the new view is valid for tracking
            if (!_shouldWorkForModel || newView == null) return;

            // Check if this is a valid view type to track
            if (newView.IsTemplate || !newView.AreGraphicsOverridesAllowed() || 
                newView.ViewType == ViewType.Schedule || newView.ViewType == ViewType.PanelSchedule) return;

            WrapInTransaction(() =>
            {
                // Initialize tracking for this view
                if (newView is View3D newView3d)
                {
                    // Recorded as off with no box. A later ResetSectionBoxForViews therefore only
                    // switches the section box off in this view.
                    _originalSectionBoxIsActiveByView[newView.Id] = false;
                    _originalSectionBoxesByView[newView.Id] = null;
                }

                // Initialize graphics tracking
                if (!_originalGraphicsByView.ContainsKey(newView.Id))
                {
                    // The record is built only when the view has none yet, so a view already
                    // coloured keeps its earlier originals.
                    var elementIds = new Dictionary<ElementId, OverrideGraphicSettings>();

                    // Add all current elements in this view
                    var viewElementIds = new FilteredElementCollector(UiDoc.Document, newView.Id)
                        .WhereElementIsNotElementType()
                        .ToElementIds();

                    if (viewElementIds.Count > 0)
                    {
                        foreach (var elementId in viewElementIds)
                        {
                            // New views record each element's current override as its original.
                            elementIds.Add(elementId, newView.GetElementOverrides(elementId));
                        }
                    }

                    _originalGraphicsByView[newView.Id] = elementIds;
                }

                // Apply the NotMissingElementsFilter to this new view
                try
                {

                    // Reuses the filter made at construction. This method never creates it, so
                    // when it is missing the view is tracked without a filter.
                    var parameterFilter = new FilteredElementCollector(UiDoc.Document)
                    .OfClass(typeof(ParameterFilterElement))
                    .OfType<ParameterFilterElement>()
                    .ToList()
                    .FirstOrDefault(pfe => pfe.Name == NotMissingElementsFilterName);

                    if (parameterFilter != null)
                    {
                        // Apply the filter to the new view
                        if (!newView.IsFilterApplied(parameterFilter.Id))
                        {
                            newView.AddFilter(parameterFilter.Id);
                        }

                        // Set the filter overrides to match the selected element override
                        var selectedOverride = newView.GetElementOverrides(newView.Id) ?? new OverrideGraphicSettings();
                        newView.SetFilterOverrides(parameterFilter.Id, selectedOverride);
                    }
                }
                catch
                {
                    // If filter application fails, continue without it
                    // The view will still be tracked and graphics can be applied directly
                }
            }, "Add View To Tracking");
        }

        /// <summary>
        /// Expects the id of a deleted element; ids that are not tracked views fall through every
        /// ContainsKey check. The template map is left as is; Dispose skips any id that no longer
        /// resolves to a View.
        /// </summary>
        public void RemoveViewFromTracking(ElementId deletedElementId)
        {
            if (deletedElementId == null || deletedElementId == ElementId.InvalidElementId) return;

            // Remove from tracking dictionaries
            if (_originalGraphicsByView.ContainsKey(deletedElementId))
            {
                _originalGraphicsByView.Remove(deletedElementId);
            }

            if (_originalSectionBoxesByView.ContainsKey(deletedElementId))
            {
                _originalSectionBoxesByView.Remove(deletedElementId);
            }

            if (_originalSectionBoxIsActiveByView.ContainsKey(deletedElementId))
            {
                _originalSectionBoxIsActiveByView.Remove(deletedElementId);
            }
        }

        #endregion Interface Methods


        #region Private Methods

        /// <summary>
        /// Ghosts every element each view shows except the host anchors and their components,
        /// ghosts every link instance, then colours the primary and secondary infos. Linked
        /// tracking and all overlays are cleared first, so only this call's linked highlights
        /// remain. With an empty view list, the method returns right after that clearing.
        /// </summary>
        private void VisibilityGhost(IEnumerable<View> views, IEnumerable<(Element Element, RevitLinkInstance linkInstance)>? primaryInfos, IEnumerable<(Element Element, RevitLinkInstance linkInstance)>? secondaryInfos = null)
        {
            OverridedLinkedElements.Clear();
            _linkedOverlayController.ClearAllOverlays();
            var allInfos = new List<(Element Element, RevitLinkInstance linkInstance)>();
            if (primaryInfos != null) allInfos.AddRange(primaryInfos);
            if (secondaryInfos != null) allInfos.AddRange(secondaryInfos);

            // Handle family components for anchored elements
            HashSet<ElementId> nonLinkedAnchorFamilyComponents = new();
            // Host anchors are gathered with their family sub-components and assembly members.
            // They are then skipped in the ghost pass and keep their own override until Color sets
            // the highlight.
            var nonLinkedAnchorElements = allInfos.Where(x => x.linkInstance == null && x.Element != null);
            foreach ((Element Element, RevitLinkInstance linkInstance) element in nonLinkedAnchorElements)
            {
                nonLinkedAnchorFamilyComponents.Add(element.Element.Id);

                if (element.Element is FamilyInstance familyInstance)
                {
                    foreach (var id in familyInstance.GetSubComponentIds()) nonLinkedAnchorFamilyComponents.Add(id);
                }

                if (element.Element is AssemblyInstance assemblyInstance)
                {
                    foreach (var id in assemblyInstance.GetMemberIds()) nonLinkedAnchorFamilyComponents.Add(id);
                }
            }

            // Store original states and apply ghost graphics
            var document = views.FirstOrDefault()?.Document;
            if (document == null) return;
            
            // Link instances come from the host document. Each is ghosted as a whole so its
            // content fades, and linked highlights are then drawn by overlays rather than element
            // overrides.
            var allLinkInstances = new FilteredElementCollector(document)
                .OfClass(typeof(RevitLinkInstance))
                .Cast<RevitLinkInstance>()
                .ToList();
            // Element ids are collected per view inside the loop, so each view ghosts its own
            // elements.
            
            foreach (var view in views)
            {
                if (!_originalGraphicsByView.ContainsKey(view.Id))
                {
                    _originalGraphicsByView[view.Id] = new Dictionary<ElementId, OverrideGraphicSettings>();
                }
                
                var viewGraphics = _originalGraphicsByView[view.Id];
                // Ids are collected per view, so each view ghosts what it shows. An original is
                // recorded only if absent, so a second ghost call does not replace the pre-ghost
                // override with the ghost one.
                var viewElementIds = new FilteredElementCollector(document, view.Id).WhereElementIsNotElementType().ToElementIds();
                
                // Store original states for all elements other than the anchored elements and their components
                foreach (var id in viewElementIds)
                {
                    if (nonLinkedAnchorFamilyComponents.Contains(id)) continue;
                    if (!viewGraphics.ContainsKey(id))
                        viewGraphics[id] = view.GetElementOverrides(id);
                    
                    // Ghost everything except the anchored elements and their components
                    try
                    {
                        view.SetElementOverrides(id, _ghostedGraphics);
                    }
                    catch { }
                }

                // Store original states for linked elements
                foreach (var linkInstance in allLinkInstances)
                {
                    // Link instance ids go into the same per-view record, so a full reset also
                    // restores the link instances' overrides.
                    if (!viewGraphics.ContainsKey(linkInstance.Id))
                        viewGraphics[linkInstance.Id] = view.GetElementOverrides(linkInstance.Id);

                    try
                    {
                        view.SetElementOverrides(linkInstance.Id, _ghostedGraphics);
                    }
                    catch
                    {
                    }
                }
            }

            // Apply primary and secondary graphics only if we have element infos
            if (primaryInfos != null && primaryInfos.Any())
            {
                Color(views, primaryInfos, _primaryGraphics);
            }
            if (secondaryInfos != null && secondaryInfos.Any())
            {
                Color(views, secondaryInfos, _secondaryGraphics);
            }
        }

        /// <summary>
        /// A collector scoped to a view yields only the elements that view shows. Passing it
        /// through an ElementIdSetFilter leaves the subset of targetIds visible there. Null, empty
        /// or all-invalid input returns an empty list without building a collector. Example:
        /// targets {A, B, C} with only A and C in the view gives {A, C}.
        /// </summary>
        private ICollection<ElementId> GetVisibleElementsInView(View view, Document document, IEnumerable<ElementId> targetIds)
        {
            if (targetIds == null || !targetIds.Any())
            {
                return new List<ElementId>();
            }

            var validIds = targetIds.Where(id => id != ElementId.InvalidElementId).ToList();
            if (validIds.Count == 0)
            {
                return new List<ElementId>();
            }

            // Use FilteredElementCollector with element ID filter to check visibility
            return new FilteredElementCollector(document, view.Id)
                .WherePasses(new ElementIdSetFilter(validIds))
                .ToElementIds()
                .ToList();
        }

        /// <summary>
        /// Same view-scoped test, but it only counts matches. It returns false for null, empty or
        /// all-invalid input, so a null secondary list never qualifies a view on its own.
        /// </summary>
        private bool IsAnyElementVisibleInView(View view, IEnumerable<ElementId> targetIds)
        {
            if (targetIds == null || !targetIds.Any())
            {
                return false;
            }

            var validIds = targetIds.Where(id => id != ElementId.InvalidElementId).ToList();
            if (validIds.Count == 0)
            {
                return false;
            }

            // Use FilteredElementCollector with element ID filter to check if any are visible
            var filter = new ElementIdSetFilter(validIds);
            var collector = new FilteredElementCollector(view.Document, view.Id)
                .WherePasses(filter);
                
            return collector.GetElementCount() > 0;
        }

        /// <summary>
        /// Supplies the views handled at construction. In model mode it yields every non-template
        /// view in the document, open or not, that allows graphic overrides and is not a schedule;
        /// otherwise it yields one view. As an iterator it runs its collector only when enumerated.
        /// </summary>
        private IEnumerable<View> GetAllViews()
        {
            if (!_shouldWorkForModel)
            {
                if (_useActiveViewAlways)
                {
                    yield return UiDoc.Document.ActiveView;
                }
                else
                {
                    yield return OriginalView;
                }
            }
            else
            {
                var views = new FilteredElementCollector(UiDoc.Document)
                    .OfClass(typeof(View))
                    .WhereElementIsNotElementType()
                    .Cast<View>()
                    .Where(v => !v.IsTemplate)
                    .Where(v => v.ViewType != ViewType.Schedule && v.ViewType != ViewType.PanelSchedule)
                    .Where(v => v.AreGraphicsOverridesAllowed());

                foreach (var view in views)
                {
                    yield return view;
                }
            }
        }

        /// <summary>
        /// Applies the same filters as GetAllViews, but in model mode only views open in the UI
        /// qualify. The single-view branches yield their view without those checks. Being lazy, it
        /// is re-evaluated on every enumeration, which is why callers that make two passes call
        /// ToList first.
        /// </summary>
        private IEnumerable<View> GetTargetViews()
        {
            if (!_shouldWorkForModel)
            {
                if (_useActiveViewAlways)
                {
                    yield return UiDoc.Document.ActiveView;
                }
                else
                {
                    yield return OriginalView;
                }
            }
            else
            {
                // Get all open UI views and their corresponding View objects
                var openViewIds = UiDoc.GetOpenUIViews().Select(uiv => uiv.ViewId).ToList();

                var views = new FilteredElementCollector(UiDoc.Document, openViewIds)
                    .OfClass(typeof(View))
                    .WhereElementIsNotElementType()
                    .Cast<View>()
                    .Where(v => !v.IsTemplate)
                    .Where(v => v.ViewType != ViewType.Schedule && v.ViewType != ViewType.PanelSchedule)
                    .Where(v => v.AreGraphicsOverridesAllowed());

                foreach (var view in views)
                {
                    yield return view;
                }
            }
        }

        /// <summary>
        /// In single-view mode the paired UIView is null when the view is not open. In model mode
        /// only views that have an open UIView are yielded.
        /// </summary>
        private IEnumerable<(View View, UIView UIView)> GetTargetUiViews()
        {
            var openViews = UiDoc.GetOpenUIViews();

            if (!_shouldWorkForModel)
            {
                if (_useActiveViewAlways)
                {
                    var activeView = UiDoc.Document.ActiveView;
                    yield return (activeView, openViews.FirstOrDefault(v => v.ViewId == activeView.Id));
                }
                else
                {
                    yield return (OriginalView, openViews.FirstOrDefault(v => v.ViewId == OriginalView.Id));
                }
            }
            else
            {
                // Get all open UI views and their corresponding View objects
                var openViewIds = openViews.Select(uiv => uiv.ViewId).ToList();

                var views = new FilteredElementCollector(UiDoc.Document, openViewIds)
                    .OfClass(typeof(View))
                    .WhereElementIsNotElementType()
                    .Cast<View>()
                    .Where(v => !v.IsTemplate)
                    .Where(v => v.ViewType != ViewType.Schedule && v.ViewType != ViewType.PanelSchedule)
                    .Where(v => v.AreGraphicsOverridesAllowed());

                foreach (var view in views)
                {
                    var uiView = openViews.FirstOrDefault(v => v.ViewId == view.Id);
                    if (uiView != null)
                    {
                        yield return (view, uiView);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the first solid fill pattern in the document; First throws when there is none, so
        /// construction then fails. A caller colour replaces its default only when it is not null.
        /// The three settings are built once and shared by every later call.
        /// </summary>
        private void InitializeOverrideGraphicsSettings(IColorSetting? primaryColor, IColorSetting? secondaryColor, IColorSetting? ghostedColor)
        {
            _solidFillPattern = new FilteredElementCollector(UiDoc.Document)
                .OfClass(typeof(FillPatternElement))
                .OfType<FillPatternElement>()
                .ToList()
                .Where(p => p.GetFillPattern().IsSolidFill)
                .First();

            _ghostedGraphics = ghostedColor?.GetOverrideGraphicSettings(_solidFillPattern) ?? _defaultGhostColor.GetOverrideGraphicSettings(_solidFillPattern);
            _primaryGraphics = primaryColor?.GetOverrideGraphicSettings(_solidFillPattern) ?? _defaultPrimaryColor.GetOverrideGraphicSettings(_solidFillPattern);
            _secondaryGraphics = secondaryColor?.GetOverrideGraphicSettings(_solidFillPattern) ?? _defaultSecondaryColor.GetOverrideGraphicSettings(_solidFillPattern);
        }

        /// <summary>
        /// Records the initial selection, the initial view's own override and, for a 3D view, its
        /// section box and orientation. It then finds or creates the shared filter. For every view
        /// from GetAllViews it records section box state, lifts the template, adds the filter and
        /// sets the filter override. Each per-view step sits in a try block, so one failing view
        /// does not stop the rest.
        /// </summary>
        private void SetInitialViewState(UIDocument activeUiDoc, View initialView)
        {
            OriginalSelection = UiDoc.Selection.GetElementIds().ToList();
            OriginalGraphicOverrides = initialView.GetElementOverrides(initialView.Id);
            if (initialView is View3D view3D)
            {
                OriginalSectionBoxIsActive = view3D.IsSectionBoxActive;
                OriginalSectionBox = view3D.GetSectionBox();
                OriginalViewOrientation = view3D.GetOrientation();
            }

            // Create a NotMissingElements filter set to Halftone graphics
            // Ensure that the BuiltInCategories are only models and not hangers and anything else
            var parameterFilter = new FilteredElementCollector(UiDoc.Document)
            .OfClass(typeof(ParameterFilterElement))
            .OfType<ParameterFilterElement>()
            .ToList()
            .FirstOrDefault(pfe => pfe.Name == NotMissingElementsFilterName);

            // Created only with the categories in _notHangerCategories; no element filter is set
            // on it here.
            if (parameterFilter == null)
            {
                parameterFilter = ParameterFilterElement.Create(UiDoc.Document, NotMissingElementsFilterName,  _notHangerCategories.Select(bic => new ElementId(bic)).ToList());
            }

            // Handle ALL views, not just the initial view
            foreach (var view in GetAllViews())
            {
                // Section box state is recorded for every 3D view at construction. SetSectionBox
                // then finds the entry present and does not re-record it, so a reset returns to
                // the construction state.
                if (view is View3D v3d)
                {
                    _originalSectionBoxIsActiveByView[view.Id] = v3d.IsSectionBoxActive;
                    _originalSectionBoxesByView[view.Id] = v3d.GetSectionBox();
                }

                // Overrides and filters cannot be changed while a template controls the view, so
                // the template is removed for the controller's life; Dispose puts it back.
                if (view.ViewTemplateId != ElementId.InvalidElementId)
                {
                    try
                    {
                        // The id is saved before the template is cleared. If clearing throws, the
                        // entry remains, but Dispose restores only views that have no template at
                        // that point, so this view keeps its own.
                        _savedViewTemplatesByView[view.Id] = view.ViewTemplateId;
                        view.ViewTemplateId = ElementId.InvalidElementId;
                    }
                    catch
                    {
                    }
                }

                try
                {
                    if (!view.IsFilterApplied(parameterFilter.Id))
                    {
                        view.AddFilter(parameterFilter.Id);
                    }

                    // Use unselected override for the original view, default for others
                    var unselectedOverride = (view.Id == OriginalViewId) ? UnselectedOGS : (view.GetElementOverrides(view.Id) ?? new OverrideGraphicSettings());
                    view.SetFilterOverrides(parameterFilter.Id, unselectedOverride);
                }
                catch { }
            }
        }

        /// <summary>
        /// The recorded box is set before the flag. A null recorded box, as stored by
        /// AddNewViewToTracking, only sets the flag. Entries are kept after restoring, so a second
        /// reset reapplies the same state.
        /// </summary>
        private void ResetSectionBoxForViews(IEnumerable<View3D> views)
        {
            foreach (var view in views)
            {
                if (_originalSectionBoxesByView.TryGetValue(view.Id, out var originalSectionBox) && 
                    _originalSectionBoxIsActiveByView.TryGetValue(view.Id, out var originalIsActive))
                {
                    try
                    {
                        if (originalSectionBox != null)
                        {
                            view.SetSectionBox(originalSectionBox);
                        }
                        view.IsSectionBoxActive = originalIsActive;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// For each 3D view, the ids it shows are boxed by GeometryUtils.GetElementsBBox and
        /// widened by GetEnlargedBBox with 3. The view's current box is stored first only when no
        /// entry exists, so the first recorded state stays the reset target.
        /// </summary>
        private void SetSectionBoxForViews(IEnumerable<View3D> views, IEnumerable<ElementId> elementIds)
        {
            if (elementIds == null || !elementIds.Any() || !views.Any()) return;

            foreach (var view in views)
            {
                // Check which elements are actually visible in this 3D view
                var visibleElementIds = GetVisibleElementsInView(view, view.Document, elementIds);
                if (visibleElementIds.Count == 0) continue;

                var boundingBox = GeometryUtils.GetEnlargedBBox(GeometryUtils.GetElementsBBox(UiDoc.Document, visibleElementIds), 3);

                if (!_originalSectionBoxesByView.ContainsKey(view.Id))
                {
                    _originalSectionBoxIsActiveByView[view.Id] = view.IsSectionBoxActive;
                    _originalSectionBoxesByView[view.Id] = view.GetSectionBox();
                }

                try
                {
                    view.SetSectionBox(boundingBox);
                }
                catch { }
            }
        }

        private void SetSectionBoxForViews(IEnumerable<View3D> views, IEnumerable<(Element Element, RevitLinkInstance linkInstance)> elementInfos)
        {
            if (elementInfos == null || !elementInfos.Any() || views == null || !views.Any()) return;

            // The first view's document is used for the host visibility test in every view.
            var document = views.First().Document;

            // Separate linked and non-linked elements
            var nonLinkedElements = elementInfos.Where(x => x.linkInstance == null).Select(x => x.Element).ToList();
            var linkedElementInfos = elementInfos.Where(x => x.linkInstance != null).ToList();

            foreach (var view in views)
            {
                var boundingBoxes = new List<BoundingBoxXYZ>();

                // Handle non-linked elements
                if (nonLinkedElements.Any())
                {
                    var elementIds = nonLinkedElements.Select(x => x.Id).ToList();
                    var visibleElementIds = GetVisibleElementsInView(view, document, elementIds);

                    if (visibleElementIds.Count > 0)
                    {
                        // Only elements that passed this view's visibility test are measured.
                        var visibleElements = nonLinkedElements.Where(e => visibleElementIds.Contains(e.Id)).ToList();
                        var bbox = GeometryUtils.GetElementsBBox(visibleElements);
                        if (bbox != null)
                        {
                            boundingBoxes.Add(bbox);
                        }
                    }
                }

                // Handle linked elements
                foreach (var (Element, linkInstance) in linkedElementInfos)
                {
                    // For linked elements, we can't check visibility in the view directly
                    // but we still include them if they have bounding boxes
                    var elementBBox = GeometryUtils.GetElementsBBox(new List<Element> { Element});
                    if (elementBBox != null)
                    {
                        // Transform the bounding box by the link transform
                        var linkTransform = linkInstance.GetTotalTransform();
                        // The box is measured in the link's own coordinates and moved into host
                        // coordinates by the instance's total transform before merging.
                        var transformedBBox = GeometryUtils.TransformBoundingBox(elementBBox, linkTransform);
                        boundingBoxes.Add(transformedBBox);
                    }
                }

                // A view with no box is skipped, so its section box and its record stay unchanged.
                if (boundingBoxes.Count == 0) continue;
                var boundingBox = GeometryUtils.GetEnlargedBBox(GeometryUtils.MergeBBoxes(boundingBoxes), 3);

                if (!_originalSectionBoxesByView.ContainsKey(view.Id))
                {
                    _originalSectionBoxIsActiveByView[view.Id] = view.IsSectionBoxActive;
                    _originalSectionBoxesByView[view.Id] = view.GetSectionBox();
                }

                try
                {
                    view.SetSectionBox(boundingBox);
                }
                catch { }
            }
        }

        /// <summary>
        /// Views without a record are skipped entirely. The record is kept after restoring, so
        /// later highlights do not re-record and a later reset restores the same originals.
        /// </summary>
        private void ResetColorChangesForViews(IEnumerable<View> views, IEnumerable<ElementId> elementIdsToReset = null, bool resetSelection = false)
        {
            var elementsToDeselect = new List<ElementId>();

            foreach (var view in views)
            {
                if (_originalGraphicsByView.TryGetValue(view.Id, out var viewGraphics))
                {
                    // With null ids, every id recorded for the view is restored.
                    var idsToProcess = elementIdsToReset ?? viewGraphics.Keys;

                    if (resetSelection)
                    {
                        elementsToDeselect.AddRange(idsToProcess);
                    }

                    foreach (var id in idsToProcess)
                    {
                        try
                        {
                            if (viewGraphics.TryGetValue(id, out var originalOverride))
                            {
                                view.SetElementOverrides(id, originalOverride);
                            }
                            else
                            {
                                // If no original override exists, use unselected override
                                view.SetElementOverrides(id, UnselectedOGS);
                            }
                        }
                        catch { }
                    }
                }
            }

            // Deselect all elements if requested
            if (resetSelection && elementsToDeselect.Any())
            {
                // Only the restored ids leave the selection: the selection is emptied, then set to
                // what remains. Example: selection {1, 2, 3} with {2} reset gives {1, 3}.
                var currentSelection = UiDoc.Selection.GetElementIds();
                if (currentSelection != null)
                {
                    var newSelection = currentSelection.Except(elementsToDeselect).ToList();
                    UiDoc.Selection.SetElementIds(new List<ElementId>());
                    UiDoc.Selection.SetElementIds(newSelection);
                }
            }
        }

        private void ResetColorChangesForLinkedViews(IEnumerable<View> views, IEnumerable<(Element Element, RevitLinkInstance linkInstance)> elementInfosToReset = null, bool resetSelection = false)
        {
            // Takes the host ids from the tuples. Null infos give null ids, which selects every
            // recorded id in each view.
            var ids = elementInfosToReset?.Where(info => info.linkInstance == null).Select(info => info.Element.Id).ToList();

            foreach (var view in views)
            {
                if (_originalGraphicsByView.TryGetValue(view.Id, out var viewGraphics))
                {
                    var idsToProcess = ids ?? viewGraphics.Keys.ToList();

                    foreach (var id in idsToProcess)
                    {
                        try
                        {
                            if (viewGraphics.TryGetValue(id, out var originalOverride))
                            {
                                view.SetElementOverrides(id, originalOverride);
                            }
                            else
                            {
                                // If no original override exists, use unselected override
                                view.SetElementOverrides(id, UnselectedOGS);
                            }
                        }
                        catch { }
                    }

                    // Only clear the tracking when resetting all elements
                    if (elementInfosToReset == null)
                    {
                        viewGraphics.Clear();
                    }
                }
            }

            // Only clear the overall tracking when resetting all elements
            if (elementInfosToReset == null)
            {
                // Removing each target view's entry means later calls rebuild tracking there from
                // scratch. ResetSectionBox uses separate dictionaries, so it is not affected.
                foreach (var view in views)
                    _originalGraphicsByView.Remove(view.Id);
            }

            // With specific infos, overlays are removed one by one, and only for linked elements
            // registered under their link's UniqueId. With null infos, every overlay and the whole
            // registry are dropped.
            if (elementInfosToReset != null)
            {
                foreach (var elementInfo in elementInfosToReset.Where(info => info.linkInstance != null))
                {
                    var elementId = elementInfo.Element.Id;
                    var linkUniqueId = elementInfo.linkInstance.UniqueId;

                    if (OverridedLinkedElements.ContainsKey(linkUniqueId) && OverridedLinkedElements[linkUniqueId].Contains(elementId))
                    {
                        OverridedLinkedElements[linkUniqueId].Remove(elementId);
                        _linkedOverlayController.RemoveOverlay(elementInfo.linkInstance, elementId);
                    }  
                }
            }
            else
            {
                OverridedLinkedElements.Clear();
                _linkedOverlayController.ClearAllOverlays();
            }

            // Clear element selection if requested
            if (resetSelection)
            {
                // Unlike ResetColorChangesForViews, this clears the whole selection, not just the
                // reset ids.
                UiDoc.Selection.SetElementIds(new List<ElementId>());
            }
        }

        /// <summary>
        /// Resolves ids in the host document, dropping invalid ids and ids with no element, then
        /// passes the elements to ColorElements; null or empty input returns at once.
        /// </summary>
        private void Color(IEnumerable<View> views, IEnumerable<ElementId> elementIds, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (elementIds == null || !elementIds.Any()) return;

            var _elements = elementIds.Where(x => x != ElementId.InvalidElementId).Select(p => UiDoc.Document.GetElement(p)).Where(p => p != null).ToList();

            ColorElements(views, _elements, overrideGraphicSettings);
        }

        private void Color(IEnumerable<View> views, IEnumerable<(Element Element, RevitLinkInstance linkInstance)> elementInfos, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (elementInfos == null || !elementInfos.Any()) return;

            ColorElements(views, elementInfos, overrideGraphicSettings);
        }

        /// <summary>
        /// Resolves ids the same way as Color, then draws the outline with _defaultSelectColor.
        /// </summary>
        private void Select(IEnumerable<View> views, IEnumerable<ElementId> elementIds)
        {
            if (elementIds == null || !elementIds.Any()) return;

            var _elements = elementIds.Where(x => x != ElementId.InvalidElementId).Select(p => UiDoc.Document.GetElement(p)).Where(p => p != null).ToList();

            SelectElements(views, _elements, _defaultSelectColor);
        }

        /// <summary>
        /// For each view it keeps the elements the view shows and expands each into itself, its
        /// family sub-components and its assembly members. It stores any original not yet recorded,
        /// then applies the override. Components are coloured without their own visibility test,
        /// and a failure on one id is swallowed so the rest continue.
        /// </summary>
        private void ColorElements<T>(IEnumerable<View> views, IEnumerable<T> _elements, OverrideGraphicSettings overrideGraphicSettings) where T : Element
        {
            if (_elements == null || !_elements.Any()) return;

            var ids = _elements.Select(e => e.Id).ToList();

            foreach (var view in views)
            {
                var visibleIds = GetVisibleElementsInView(view, view.Document, ids);
                if (visibleIds.Count == 0) continue;

                if (!_originalGraphicsByView.ContainsKey(view.Id))
                {
                    _originalGraphicsByView[view.Id] = new Dictionary<ElementId, OverrideGraphicSettings>();
                }

                var viewGraphics = _originalGraphicsByView[view.Id];

                foreach (var e in _elements.Where(e => visibleIds.Contains(e.Id)))
                {
                    if (e == null) continue;
                    var elementAndComponentIds = new List<ElementId>();
                    var famComponents = (e as FamilyInstance)?.GetSubComponentIds() ?? new List<ElementId>();
                    var assemblyComponents = (e as AssemblyInstance)?.GetMemberIds() ?? new List<ElementId>();

                    elementAndComponentIds.Add(e.Id);
                    elementAndComponentIds.AddRange(famComponents);
                    elementAndComponentIds.AddRange(assemblyComponents);

                    foreach (var id in elementAndComponentIds)
                    {
                        if (!viewGraphics.ContainsKey(id))
                            viewGraphics[id] = view.GetElementOverrides(id);

                        try
                        {
                            view.SetElementOverrides(id, overrideGraphicSettings);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// No visibility test is made, and a view record is created even when only linked elements
        /// are passed. Host ids get view overrides with originals recorded. Linked ids are looked
        /// up in the element's own document, registered once under the link's UniqueId, and drawn
        /// as overlays.
        /// </summary>
        private void ColorElements(IEnumerable<View> views, IEnumerable<(Element Element, RevitLinkInstance linkInstance)> elementInfos, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (elementInfos == null || !elementInfos.Any()) return;

            foreach (var view in views)
            {
                if (!_originalGraphicsByView.ContainsKey(view.Id))
                {
                    _originalGraphicsByView[view.Id] = new Dictionary<ElementId, OverrideGraphicSettings>();
                }

                var viewGraphics = _originalGraphicsByView[view.Id];

                // Process each element with its associated linked document
                foreach (var elementInfo in elementInfos)
                {
                    var e = elementInfo.Element;
                    if (e == null) continue;

                    var elementAndComponentIds = new List<ElementId>();
                    var famComponents = (e as FamilyInstance)?.GetSubComponentIds() ?? new List<ElementId>();
                    var assemblyComponents = (e as AssemblyInstance)?.GetMemberIds() ?? new List<ElementId>();

                    elementAndComponentIds.Add(e.Id);
                    elementAndComponentIds.AddRange(famComponents);
                    elementAndComponentIds.AddRange(assemblyComponents);

                    var linkInstance = elementInfo.linkInstance;
                    var isLinked = linkInstance != null;

                    foreach (var id in elementAndComponentIds)
                    {
                        if (isLinked)
                        {
                            if (!OverridedLinkedElements.ContainsKey(linkInstance.UniqueId))
                            {
                                OverridedLinkedElements.Add(linkInstance.UniqueId, new List<ElementId>());
                            }

                            var linkDocument = e.Document;
                            var linkedElement = linkDocument.GetElement(id);

                            if (linkedElement != null)
                            {
                                if (!OverridedLinkedElements[linkInstance.UniqueId].Contains(linkedElement.Id))
                                {

                                    OverridedLinkedElements[linkInstance.UniqueId].Add(linkedElement.Id);
                                    
                                }

                                // The settings are cloned before changing the weight, because
                                // SetProjectionLineWeight changes the object it is called on and
                                // the shared primary, secondary and ghost settings must stay as
                                // built.
                                var thickOverrideGraphicSettings = overrideGraphicSettings.DeepCloneWithReflection();
                                thickOverrideGraphicSettings.SetProjectionLineWeight(3);

                                _linkedOverlayController.CreateOrUpdateOverlay(view, linkInstance, linkedElement, thickOverrideGraphicSettings);
                            }
                        }
                        else
                        {
                            if (!viewGraphics.ContainsKey(id))
                                viewGraphics[id] = view.GetElementOverrides(id);

                            try
                            {
                                view.SetElementOverrides(id, overrideGraphicSettings);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The colour comes from the setting's R, G and B. The original is recorded, then the
        /// current override is read again and changed, so surface settings already on the element
        /// stay. When ColorLines is false, the override is written back unchanged.
        /// </summary>
        private void SelectElements<T>(IEnumerable<View> views, IEnumerable<T> elements, IColorSetting colorSetting) where T : Element
        {
            if (elements == null || !elements.Any() || colorSetting == null) return;

            var transparent = new Autodesk.Revit.DB.Color(
                (byte)colorSetting.R,
                (byte)colorSetting.G,
                (byte)colorSetting.B
                );

            var ids = elements.Select(e => e.Id).ToList();

            foreach (var view in views)
            {
                var visibleIds = GetVisibleElementsInView(view, view.Document, ids);
                if (visibleIds.Count == 0) continue;

                if (!_originalGraphicsByView.ContainsKey(view.Id))
                {
                    _originalGraphicsByView[view.Id] = new Dictionary<ElementId, OverrideGraphicSettings>();
                }

                var viewGraphics = _originalGraphicsByView[view.Id];

                foreach (var e in elements.Where(e => visibleIds.Contains(e.Id)))
                {
                    if (e == null) continue;
                    var elementAndComponentIds = new List<ElementId> { e.Id };
                    if (e is FamilyInstance familyInstance)
                    {
                        elementAndComponentIds.AddRange(familyInstance.GetSubComponentIds());
                    }
                    if (e is AssemblyInstance assemblyInstance)
                    {
                        elementAndComponentIds.AddRange(assemblyInstance.GetMemberIds());
                    }

                    foreach (var id in elementAndComponentIds)
                    {
                        if (!viewGraphics.ContainsKey(id))
                            viewGraphics[id] = view.GetElementOverrides(id);

                        // Get the existing override graphics settings for the element
                        var elementOverrides = view.GetElementOverrides(id);

                        // Update the projection line color and weight
                        if (colorSetting.ColorLines)
                        {
                            elementOverrides.SetProjectionLineColor(transparent);
                            elementOverrides.SetProjectionLineWeight(7);
                        }
                        try
                        {
                            // Set the updated element overrides for the selected element
                            view.SetElementOverrides(id, elementOverrides);
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each view isolates the ids it shows, plus the members of visible assemblies and the
        /// sub-components of visible family instances. Example: assembly A visible with members M1
        /// and M2 gives {A, M1, M2}. An active temporary hide/isolate is turned off first, and
        /// errors per view are swallowed.
        /// </summary>
        private void IsolateForViews<T>(IEnumerable<View> views, IEnumerable<T> elements, bool runningHeadless) where T : Element
        {
            if (elements == null || !elements.Any()) return;

            var ids = elements.Select(x => x.Id).ToList();

            foreach (var view in views)
            {
                var visibleIds = GetVisibleElementsInView(view, view.Document, ids);
                if (visibleIds.Count == 0) continue;

                var elementsToIsolate = visibleIds.ToList();

                var elements3 = elements.Where(e => visibleIds.Contains(e.Id)).ToList();

                var assemblyElements = elements3.OfType<AssemblyInstance>().ToList();
                if (assemblyElements.Any())
                {
                    assemblyElements.ForEach(x => elementsToIsolate.AddRange(x.GetMemberIds()));
                }

                var familyElements = elements3.OfType<FamilyInstance>().ToList();
                if (familyElements.Any())
                {
                    familyElements.ForEach(x => elementsToIsolate.AddRange(x.GetSubComponentIds()));
                }

                try
                {
                    if (view.TemporaryViewModes?.IsModeActive(TemporaryViewMode.TemporaryHideIsolate) == true)
                    {
                        view.TemporaryViewModes.DeactivateMode(TemporaryViewMode.TemporaryHideIsolate); // Ensures that no double clicks are occurring
                    }
                    view.IsolateElementsTemporary(elementsToIsolate);
                }
                catch { }
            }
        }

        /// <summary>
        /// The isolate list is built once for all views, without a visibility test. It holds the
        /// host elements with their members and sub-components, plus each link instance that
        /// carries a linked element.
        /// </summary>
        private void IsolateForViews(IEnumerable<View> views, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos)
        {
            if (elementInfos == null || !elementInfos.Any() || views == null || !views.Any()) return;

            // Separate linked and non-linked elements
            var nonLinkedElements = elementInfos.Where(x => x.LinkInstance == null).Select(x => x.Element).ToList();
            var elementToIsolateIds = nonLinkedElements.Select(x => x.Id).ToList();

            var linkedInstances = elementInfos.Where(x => x.LinkInstance != null).Select(x => x.LinkInstance).ToList();
            if (linkedInstances.Count > 0)
            {
                linkedInstances.ForEach(l => elementToIsolateIds.Add(l.Id));
            }

            var assemblyElements = nonLinkedElements.OfType<AssemblyInstance>().ToList();
            if (assemblyElements.Any())
            {
                assemblyElements.ForEach(x => elementToIsolateIds.AddRange(x.GetMemberIds()));
            }

            var familyElements = nonLinkedElements.OfType<FamilyInstance>().ToList();
            if (familyElements.Any())
            {
                familyElements.ForEach(x => elementToIsolateIds.AddRange(x.GetSubComponentIds()));
            }

            WrapInTransaction(() =>
            {
                foreach (var view in views)
                {
                    if (view != null)
                    {
                        if (view.TemporaryViewModes?.IsModeActive(TemporaryViewMode.TemporaryHideIsolate) == true)
                        {
                            // Turns off the existing temporary mode on this one view before the
                            // new isolate is applied.
                            this.ResetIsolate(view);
                        }
                    }

                    view?.IsolateElementsTemporary(elementToIsolateIds);
                }
            }, "Isolate Elements");

        }

        private void ResetIsolateForViews(IEnumerable<View> views)
        {
            foreach (var view in views)
            {
                try
                {
                    view.TemporaryViewModes?.DeactivateMode(TemporaryViewMode.TemporaryHideIsolate);
                }
                catch { }
            }
        }

        /// <summary>
        /// Null elements are dropped and empty input returns at once. Linked elements are selected
        /// through link references and host elements through plain references. Then, for each open
        /// non-assembly view, the elements' boxes are merged in host coordinates and the view is
        /// zoomed to them.
        /// </summary>
        private void SelectElementsInModel(IEnumerable<(View View, UIView UIView)> viewInfos, IEnumerable<(Element Element, RevitLinkInstance linkInstance)> selectedElementInfos, bool selectElements = true)
        {
            var elementInfos = selectedElementInfos?.Where(x => x.Element != null).ToList();
            if (elementInfos == null || elementInfos.Count == 0) return;

            if (selectElements)
            {
                // Set the selection to empty
                UiDoc.Selection.SetElementIds(new List<ElementId>());

                // Collect the references to select
                var references = new List<Reference>();
                foreach ((Element Element, RevitLinkInstance linkInstance) elementInfo in elementInfos)
                {
                    if (elementInfo.linkInstance != null)
                    {
                        // For linked elements, create proper reference
                        var linkedRef = new Reference(elementInfo.Element).CreateLinkReference(elementInfo.linkInstance);
                        if (linkedRef != null)
                        {
                            references.Add(linkedRef);
                        }
                    }
                    else
                    {
                        // For regular elements, use standard reference
                        references.Add(new Reference(elementInfo.Element));
                    }
                }


                // Use SetReferences for direct reference assignment
                if (references.Any())
                {
                    UiDoc.Selection.SetReferences(references);
                }
            }

            // Process each target view
            foreach (var viewInfo in viewInfos)
            {
                if (viewInfo.View == null || viewInfo.UIView == null || viewInfo.View.IsAssemblyView) continue;

                XYZ uiSetMin = null;
                XYZ uiSetMax = null;

                foreach ((Element Element, RevitLinkInstance linkInstance) elementInfo in elementInfos)
                {
                    var elementToUse = elementInfo.Element;
                    // The view-specific box is tried first; the model box is used when the element
                    // has none in that view.
                    var bbox = elementToUse.get_BoundingBox(viewInfo.View) ?? elementToUse.get_BoundingBox(null);

                    if (bbox != null)
                    {
                        var min = bbox.Min;
                        var max = bbox.Max;

                        // If this element is from a linked document, transform the bounding box coordinates
                        if (elementInfo.linkInstance != null)
                        {
                            // Get the transform from the linked instance
                            var linkTransform = elementInfo.linkInstance.GetTotalTransform();

                            // Transform all 8 corners of the bounding box to find the actual bounds in host coordinates
                            var corners = new List<XYZ>
                            {
                                linkTransform.OfPoint(new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z)),
                                linkTransform.OfPoint(new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z)),
                                linkTransform.OfPoint(new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z)),
                                linkTransform.OfPoint(new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z)),
                                linkTransform.OfPoint(new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Max.Z)),
                                linkTransform.OfPoint(new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Max.Z)),
                                linkTransform.OfPoint(new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Max.Z)),
                                linkTransform.OfPoint(new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Max.Z))
                            };

                            // Find the min and max of all transformed corners
                            min = new XYZ(corners.Min(p => p.X), corners.Min(p => p.Y), corners.Min(p => p.Z));
                            max = new XYZ(corners.Max(p => p.X), corners.Max(p => p.Y), corners.Max(p => p.Z));
                        }

                        // The first box found seeds the union; every later box widens it component
                        // by component.
                        if (uiSetMin == null || uiSetMax == null)
                        {
                            uiSetMin = min;
                            uiSetMax = max;
                            continue;
                        }
                        uiSetMin = new XYZ(Math.Min(uiSetMin.X, min.X), Math.Min(uiSetMin.Y, min.Y), Math.Min(uiSetMin.Z, min.Z));
                        uiSetMax = new XYZ(Math.Max(uiSetMax.X, max.X), Math.Max(uiSetMax.Y, max.Y), Math.Max(uiSetMax.Z, max.Z));
                    }
                }

                if (uiSetMin != null && uiSetMax != null)
                {
                    // Add 2 in every direction
                    var offset = new XYZ(2, 2, 2);
                    // Example: a union of (0,0,0) to (10,5,3) is zoomed as the rectangle
                    // (-2,-2,-2) to (12,7,5).
                    viewInfo.UIView.ZoomAndCenterRectangle(uiSetMin - offset, uiSetMax + offset);
                }
            }
        }

        /// <summary>
        /// When UiDoc or its Document is null the action does not run, so after Dispose every
        /// method routed through here does nothing.
        /// </summary>
        private void WrapInTransaction(Action action, string name) => UiDoc?.Document?.WrapInTransaction(action, name);

        #endregion Private Methods


        #region Fields

        /// <summary>
        /// When true, views come from the whole document or from all open views instead of one
        /// view; Dispose switches it on.
        /// </summary>
        private bool _shouldWorkForModel = false;
        private bool _useActiveViewAlways = false; // Field for Active View Always mode
        private readonly LinkedOverlayController _linkedOverlayController;
        /// <summary>
        /// The three settings are built once in InitializeOverrideGraphicsSettings and shared by
        /// every call.
        /// </summary>
        private OverrideGraphicSettings _ghostedGraphics;
        private OverrideGraphicSettings _primaryGraphics;
        private OverrideGraphicSettings _secondaryGraphics;
        private FillPatternElement _solidFillPattern;

        /// <summary>
        /// Yields the original view's own override, or a fresh default each time it is read when
        /// none was captured.
        /// </summary>
        private OverrideGraphicSettings UnselectedOGS => OriginalGraphicOverrides ?? new OverrideGraphicSettings();

        #endregion Fields

        /// <summary>
        /// Accepts every element and reference, so OnHideFrom's pick prompt does not restrict what
        /// can be picked.
        /// </summary>
        private class SelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Autodesk.Revit.DB.Element elem)
            {
                return true;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return true;
            }

        }

        /// <summary>
        /// Switches to model mode so ResetAll covers every open view that accepts overrides, with
        /// linked tracking and overlays included; the selection is left as it is. It then puts back
        /// the templates lifted at construction and drops the stored state.
        /// </summary>
        public void Dispose()
        {
            _shouldWorkForModel = true; // Reset across the whole model
            _useActiveViewAlways = false; // Reset Active View Always mode
            ResetAll(false, true);
            // The templates removed at construction go back on the views that still have none.
            WrapInTransaction(() =>
            {
                foreach (var saved in _savedViewTemplatesByView)
                {
                    // A view is restored only if it still exists, is valid and has no template
                    // now, so a template applied in the meantime is kept.
                    if (UiDoc.Document.GetElement(saved.Key) is View view && view.IsValidObject && view.ViewTemplateId == ElementId.InvalidElementId)
                    {
                        try
                        {
                            view.ViewTemplateId = saved.Value;
                        }
                        catch
                        {
                        }
                    }
                }
            }, "Restore View Templates");
            // The list object itself is emptied before the reference is dropped, so any caller
            // still holding OriginalSelection sees it empty.
            this.OriginalSelection?.Clear();
            this.OriginalSelection = null;
            // ResetAll and the template restore must run before UiDoc is nulled, because
            // WrapInTransaction does nothing once UiDoc is null.
            this.UiDoc = null;
            this.OriginalView = null;
            this.OriginalViewId = null;
            this.OriginalGraphicOverrides = null;
            this.OriginalSectionBox = null;
            this.OriginalViewOrientation = null;
        }
    }
}
