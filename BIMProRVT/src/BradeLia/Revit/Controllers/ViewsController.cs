/*
 * Temporarily changes how a Revit document is displayed and later puts it back. It can colour
 * elements with primary, secondary, ghost and selection overrides, fit section boxes, isolate
 * elements, select elements and zoom to them. It works on one view (the given view or the active
 * view) or, in model mode, on every open graphical view. Before the first change to an element,
 * section box or view template, the existing state is recorded per view in dictionaries, and the
 * reset methods replay and forget those records. Elements from linked models are drawn through a
 * separate overlay controller. A static registry keyed by document hash code lets a
 * template-change notification reset every live instance for that document.
 */
using System.Collections.Generic;
using BradeLia.Revit.ElementDistillation;
using System.Linq;
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using BradeLia.Common.Interfaces;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.Updaters;

namespace BradeLia.Revit.Controllers
{
    /// <summary>
    /// Every public mutator runs its work through WrapInTransaction and then sets one of the
    /// IsHighlighted, IsGhosted, IsIsolated or IsSectionBoxActive flags; ResetAll reads those flags
    /// to decide which resets to run. Dispose resets everything, so callers are expected to dispose
    /// an instance once they finish with it.
    /// </summary>
    internal class ViewsController : IDisposable
    {
        /// <summary>
        /// Shared by all instances. Each entry pairs a live controller with the hash code of its
        /// document at construction (0 when there was none). NotifyViewTemplateApplied and
        /// UnregisterAllForDocument match entries by that hash, so two instances on the same
        /// document are both reached.
        /// </summary>
        private static readonly List<(ViewsController Instance, int DocumentHashCode)> _activeInstances = new();

        /// <summary>
        /// Used when no primary colour is passed: colours both surfaces and lines with R 55, G 117,
        /// B 247 and 25 percent surface transparency. It is turned into OverrideGraphicSettings
        /// once, in InitializeOverrideGraphicsSettings.
        /// </summary>
        private static IColorSetting _defaultPrimaryColor = new ColorSetting
        {
            SurfaceTransparencyPercent = 25,
            R = 55,
            G = 117,
            B = 247,
            ColorSurfaces = true,
            ColorLines = true
        };

        /// <summary>
        /// Used when no secondary colour is passed: pure red (255, 0, 0) on surfaces and lines with
        /// 25 percent surface transparency. Secondary colouring is always applied after primary, so
        /// it wins for any id in both sets.
        /// </summary>
        private static IColorSetting _defaultSecondaryColor = new ColorSetting
        {
            SurfaceTransparencyPercent = 25,
            R = 255,
            G = 0,
            B = 0,
            ColorSurfaces = true,
            ColorLines = true
        };

        /// <summary>
        /// Used when no ghost colour is passed: light grey (200, 200, 200) at 50 percent
        /// transparency with halftone on, so the elements behind the highlighted ones recede.
        /// </summary>
        private static IColorSetting _defaultGhostColor = new ColorSetting
        {
            SurfaceTransparencyPercent = 50,
            R = 200,
            G = 200,
            B = 200,
            ColorSurfaces = true,
            ColorLines = true,
            Halftone = true
        };

        /// <summary>
        /// Never converted to OverrideGraphicSettings. SelectElements reads only its R, G, B and
        /// ColorLines values and changes the projection line colour on top of an element's current
        /// override, so surfaces are left as they are.
        /// </summary>
        private static IColorSetting _defaultSelectColor = new ColorSetting
        {
            R = 0,
            G = 60,
            B = 200,
            ColorSurfaces = false,
            ColorLines = true
        };

        /// <summary>
        /// Supplies the category list for the parameter filter that SetInitialViewState creates
        /// when none with NotMissingElementsFilterName exists yet.
        /// </summary>
        private static IEnumerable<BuiltInCategory> _notHangerCategories = new List<BuiltInCategory>();

        /// <summary>
        /// The filter is looked up by exact name, so every instance and every document reuses one
        /// ParameterFilterElement with this name instead of creating duplicates.
        /// </summary>
        private const string NotMissingElementsFilterName = "m_GhostView";
        private const string IsolateModeFilterName = "m_IsolateView";

        /// <summary>
        /// When false, only one view is targeted; when true, GetTargetViews returns every open
        /// graphical view and ViewElementIds spans the whole document. Dispose sets it to true so
        /// the final reset reaches all open views.
        /// </summary>
        private bool _shouldWorkForModel;
        /// <summary>
        /// Only read when _shouldWorkForModel is false: chooses the document's current active view,
        /// evaluated at each call, over the view captured at construction.
        /// </summary>
        private bool _useActiveViewAlways;
        /// <summary>
        /// Owns the overlays that stand in for overrides on elements inside linked models, since
        /// those elements are handled through the overlay controller and not through view element
        /// overrides here.
        /// </summary>
        private readonly LinkedOverlayController _linkedOverlayController;

        /// <summary>
        /// Built once in the constructor from the passed or default colour settings, all with the
        /// document's solid fill pattern. The same instances are passed to every
        /// SetElementOverrides call.
        /// </summary>
        private OverrideGraphicSettings _ghostedGraphics;
        private OverrideGraphicSettings _primaryGraphics;
        private OverrideGraphicSettings _secondaryGraphics;
        /// <summary>
        /// The first fill pattern in the document whose pattern is solid; the constructor requires
        /// one to exist.
        /// </summary>
        private FillPatternElement _solidFillPattern;

        internal UIDocument UiDoc { get; private set; }
        internal View OriginalView { get; private set; }
        internal ElementId OriginalViewId { get; private set; }
        internal ICollection<ElementId> OriginalSelection { get; private set; }

        /// <summary>
        /// Recomputed on each read with a fresh collector, so callers that read it twice run two
        /// collector passes.
        /// </summary>
        internal ICollection<ElementId> ViewElementIds
        {
            get
            {
                // In single-view mode, the ids are the non-type elements visible in the chosen
                // view, either the current active view or the view captured at construction.
                if (!_shouldWorkForModel)
                {
                    return _useActiveViewAlways
                        ? new FilteredElementCollector(UiDoc.Document, UiDoc.Document.ActiveView.Id).WhereElementIsNotElementType().ToElementIds()
                        : new FilteredElementCollector(UiDoc.Document, OriginalView.Id).WhereElementIsNotElementType().ToElementIds();
                }

                // Model mode: every non-type element in the document, including ones not shown in
                // any view. Color later filters this per view through GetVisibleElementsInView.
                return new FilteredElementCollector(UiDoc.Document).WhereElementIsNotElementType().ToElementIds();
            }
        }

        internal bool OriginalSectionBoxIsActive { get; private set; }
        internal OverrideGraphicSettings OriginalGraphicOverrides { get; private set; }
        internal BoundingBoxXYZ OriginalSectionBox { get; private set; }
        internal ViewOrientation3D OriginalViewOrientation { get; private set; }

        /// <summary>
        /// The fallback that reset code writes for an element with no recorded original. It is the
        /// original view's override of its own id captured at construction, or a blank
        /// OverrideGraphicSettings when that capture is null or the controller was disposed.
        /// </summary>
        private OverrideGraphicSettings UnselectedOGS => OriginalGraphicOverrides ?? new OverrideGraphicSettings();

        /// <summary>
        /// These four flags only track what this controller has done. Partial resets recompute
        /// IsHighlighted and IsGhosted from HasRecordedOriginals, while full resets set them to
        /// false.
        /// </summary>
        internal bool IsHighlighted { get; private set; }
        internal bool IsIsolated { get; private set; }
        internal bool IsSectionBoxActive { get; private set; }
        internal bool IsGhosted { get; private set; }

        /// <summary>
        /// Constructor using the current active view.
        /// </summary>
        public ViewsController(
            UIDocument activeUiDoc,
            IColorSetting primaryColor = null,
            IColorSetting secondaryColor = null,
            IColorSetting ghostedColor = null,
            bool shouldWorkForModel = false,
            bool useActiveViewAlways = false)
            : this(activeUiDoc, activeUiDoc.ActiveView, primaryColor, secondaryColor, ghostedColor, shouldWorkForModel, useActiveViewAlways)
        {
        }

        /// <summary>
        /// View id to (element id to the override that element had before this controller first
        /// changed it). An element is recorded only on its first change, so ghosting and then
        /// highlighting it still restores the pre-ghost override. Reset methods remove entries as
        /// they restore them.
        /// </summary>
        Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> _originalGraphicsByView = new Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>>();
        /// <summary>
        /// True while any view still holds an original recorded here, that is while some override
        /// this class set has not been reset.
        /// </summary>
        private bool HasRecordedOriginals => _originalGraphicsByView.Values.Any(g => g.Count > 0);
        /// <summary>
        /// View id to the section box the 3D view had before this controller first changed it. A
        /// null value (set for new views) means reset only switches the box off or on and leaves
        /// its extent alone.
        /// </summary>
        Dictionary<ElementId, BoundingBoxXYZ> _originalSectionBoxesByView = new Dictionary<ElementId, BoundingBoxXYZ>();
        /// <summary>
        /// View id to whether the section box was active before the first change.
        /// ResetSectionBoxForViews needs an entry here and in the box map before it restores a
        /// view.
        /// </summary>
        Dictionary<ElementId, bool> _originalSectionBoxIsActiveByView = new Dictionary<ElementId, bool>();
        /// <summary>
        /// Link instance UniqueId to the ids of linked elements that currently have an overlay.
        /// Partial linked resets use it to remove only overlays that were created.
        /// </summary>
        private Dictionary<string, List<ElementId>> OverridedLinkedElements = new Dictionary<string, List<ElementId>>();

        // View template restoration state
        private Dictionary<ElementId, ElementId> _savedViewTemplatesByView = new Dictionary<ElementId, ElementId>();


        /// <summary>
        /// Fields are assigned before the transaction because both initialization steps read UiDoc
        /// and OriginalViewId. The "Initialize" transaction is needed because SetInitialViewState
        /// may create a parameter filter and adds it to views. A null view leaves OriginalViewId
        /// null.
        /// </summary>
        public ViewsController(
            UIDocument activeUiDoc,
            View view,
            IColorSetting primaryColor = null,
            IColorSetting secondaryColor = null,
            IColorSetting ghostedColor = null,
            bool shouldWorkForModel = false,
            bool useActiveViewAlways = false)
        {
            UiDoc = activeUiDoc;
            OriginalView = view;
            OriginalViewId = view?.Id;
            _shouldWorkForModel = shouldWorkForModel;
            _useActiveViewAlways = useActiveViewAlways;
            _linkedOverlayController = new LinkedOverlayController(activeUiDoc.Document);
            WrapInTransaction(() =>
            {
                InitializeOverrideGraphicsSettings(primaryColor, secondaryColor, ghostedColor);
                SetInitialViewState(activeUiDoc, view);
            }, "Initialize");

            // Registered last, so only an instance that got through initialization can be reached
            // by the static template notification.
            Register(this);
        }

        #region Public Methods

        /// <summary>
        /// Restores the recorded box and active state on every targeted 3D view. Views that were
        /// never recorded are left untouched, yet the flag is cleared either way.
        /// </summary>
        public void ResetSectionBox()
        {
            WrapInTransaction(() =>
            {
                ResetSectionBoxForViews(GetTargetViews().OfType<View3D>());
            }, "Reset Section Box");
            // Cleared outside the transaction, after the reset has run.
            IsSectionBoxActive = false;
        }

        public void ResetSectionBox(View targetView)
        {
            if (targetView is View3D view3D)
            {
                WrapInTransaction(() =>
                {
                    ResetSectionBoxForViews(new[] { view3D });
                }, "Reset Section Box For View");
                IsSectionBoxActive = false;
            }
        }

        /// <summary>
        /// Element-typed overloads only project to ids and delegate, so all section box work ends
        /// in one of the two SetSectionBoxForViews methods.
        /// </summary>
        public void SetSectionBox<T>(IEnumerable<T> elements) where T : Element
        {
            SetSectionBox(elements.Select(x => x.Id));
        }

        public void SetSectionBox<T>(View targetView, IEnumerable<T> elements) where T : Element
        {
            SetSectionBox(targetView, elements.Select(x => x.Id));
        }

        public void SetSectionBox(IEnumerable<int> elementIds)
        {
            SetSectionBox(elementIds.Select(x => ElementIdUtils.New(x)));
        }

        public void SetSectionBox(View targetView, IEnumerable<int> elementIds)
        {
            SetSectionBox(targetView, elementIds.Select(x => ElementIdUtils.New(x)));
        }

        /// <summary>
        /// Fits a box around the given ids in each targeted 3D view where at least one of them is
        /// visible; non-3D targets are dropped by OfType.
        /// </summary>
        public void SetSectionBox(IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                SetSectionBoxForViews(GetTargetViews().OfType<View3D>(), elementIds);
            }, "Set Section Box");
            IsSectionBoxActive = true;
        }

        /// <summary>
        /// Mixed host and linked input: linked element boxes are moved into host coordinates before
        /// the boxes are merged.
        /// </summary>
        public void SetSectionBox(IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos)
        {
            WrapInTransaction(() =>
            {
                SetSectionBoxForViews(GetTargetViews().OfType<View3D>(), elementInfos);
            }, "Set Section Box");
            IsSectionBoxActive = true;
        }

        /// <summary>
        /// A non-3D target view is ignored, and the flag is then left unchanged.
        /// </summary>
        public void SetSectionBox(View targetView, IEnumerable<ElementId> elementIds)
        {
            if (targetView is View3D view3D)
            {
                WrapInTransaction(() =>
                {
                    SetSectionBoxForViews(new[] { view3D }, elementIds);
                }, "Set Section Box For View");
                IsSectionBoxActive = true;
            }
        }

        public void SetSectionBox(View targetView, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos)
        {
            if (targetView is View3D view3D)
            {
                WrapInTransaction(() =>
                {
                    SetSectionBoxForViews(new[] { view3D }, elementInfos);
                }, "Set Section Box For View");
                IsSectionBoxActive = true;
            }
        }

        /// <summary>
        /// Clears ghost, highlight and selection colouring, since it resets every recorded element
        /// and not only ghosted ones. With includeLinkedModels the linked path also clears all
        /// overlays and forgets the target views entirely, so the next colouring captures fresh
        /// originals. resetSelection removes the reset ids from the selection on the host path but
        /// empties the whole selection on the linked path.
        /// </summary>
        public void ResetGhost(bool resetSelection = false, bool includeLinkedModels = false)
        {
            WrapInTransaction(() =>
            {
                var views = GetTargetViews();
                if (includeLinkedModels)
                {
                    ResetColorChangesForLinkedViews(views, null, resetSelection);
                }
                else
                {
                    ResetColorChangesForViews(views, null, resetSelection);
                }
            }, "Reset Ghost Elements");
            IsGhosted = false;
        }

        /// <summary>
        /// Resets every recorded element in that one view only. IsGhosted stays true while any
        /// other view still has records.
        /// </summary>
        public void ResetGhost(View targetView)
        {
            if (targetView == null)
            {
                return;
            }

            WrapInTransaction(() =>
            {
                ResetColorChangesForViews(new[] { targetView }, null, false);
            }, "Reset Ghost For View");
            IsGhosted = HasRecordedOriginals;
        }

        #region Reset Methods

        public void ResetColorChanges(IEnumerable<int> elementIds, bool resetSelection = false)
        {
            ResetColorChanges(elementIds.Select(x => ElementIdUtils.New(x)), resetSelection);
        }

        /// <summary>
        /// Resets only the given ids in each target view. A recorded id gets its original back and
        /// its record is dropped; an id never recorded gets UnselectedOGS.
        /// </summary>
        public void ResetColorChanges(IEnumerable<ElementId> elementIds, bool resetSelection = false)
        {
            WrapInTransaction(() =>
            {
                ResetColorChangesForViews(GetTargetViews(), elementIds, resetSelection);
            }, "Reset Color Changes");
            // For example, with three highlighted elements and two of them reset, one record
            // remains and IsHighlighted stays true.
            IsHighlighted = HasRecordedOriginals;
        }

        /// <summary>
        /// Host entries are restored from the per-view records; entries with a link instance only
        /// lose their overlay, and only if one was created for them.
        /// </summary>
        public void ResetColorChanges(IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos, bool resetSelection = false)
        {
            WrapInTransaction(() =>
            {
                ResetColorChangesForLinkedViews(GetTargetViews(), elementInfos, resetSelection);
            }, "Reset Color Changes");
            IsHighlighted = HasRecordedOriginals;
        }

        public void ResetColorChanges(View targetView, IEnumerable<ElementId> elementIds)
        {
            if (targetView == null)
            {
                return;
            }

            WrapInTransaction(() =>
            {
                ResetColorChangesForViews(new[] { targetView }, elementIds);
            }, "Reset Color Changes For View");
            IsHighlighted = HasRecordedOriginals;
        }

        #endregion

        #region HighlightPrimaryElement Methods

        /// <summary>
        /// Applies only the primary override; any other elements already coloured keep their
        /// current override.
        /// </summary>
        public void HighlightOnlyPrimaryElement(IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                Color(GetTargetViews(), elementIds, _primaryGraphics);
            }, "Highlight Elements");
            IsHighlighted = true;
        }

        public void HighlightOnlyPrimaryElement(View targetView, IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                Color(new[] { targetView }, elementIds, _primaryGraphics);
            }, "Highlight Elements For View");
            IsHighlighted = true;
        }

        public void HighlightOnlyPrimaryElement(ElementId elementId)
        {
            HighlightOnlyPrimaryElement(new[] { elementId });
        }

        public void HighlightPrimaryElement(IEnumerable<int> primaryIds, IEnumerable<int> secondaryIds)
        {
            HighlightPrimaryElement(primaryIds.Select(x => ElementIdUtils.New(x)), secondaryIds.Select(x => ElementIdUtils.New(x)));
        }

        public void HighlightPrimaryElement(View targetView, IEnumerable<int> primaryIds, IEnumerable<int> secondaryIds)
        {
            HighlightPrimaryElement(targetView, primaryIds.Select(x => ElementIdUtils.New(x)), secondaryIds.Select(x => ElementIdUtils.New(x)));
        }

        /// <summary>
        /// The secondary pass runs after the primary one, so an id present in both lists ends up
        /// with the secondary override while its recorded original stays the pre-primary one. The
        /// views are materialised once so both passes see the same set.
        /// </summary>
        public void HighlightPrimaryElement(IEnumerable<ElementId> primaryIds, IEnumerable<ElementId> secondaryIds)
        {
            WrapInTransaction(() =>
            {
                var views = GetTargetViews().ToList();
                Color(views, primaryIds, _primaryGraphics);
                Color(views, secondaryIds, _secondaryGraphics);
            }, "Highlight Elements");
            IsHighlighted = true;
        }

        /// <summary>
        /// Links are coloured through Color's tuple overload, which does no visibility filtering,
        /// so every target view receives overlays for the linked entries.
        /// </summary>
        public void HighlightPrimaryElement(IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> primaryElementInfos,
            IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> secondaryElementInfos)
        {
            WrapInTransaction(() =>
            {
                var views = GetTargetViews().ToList();
                Color(views, primaryElementInfos, _primaryGraphics);
                Color(views, secondaryElementInfos, _secondaryGraphics);
            }, "Highlight Elements");
            IsHighlighted = true;
        }

        public void HighlightPrimaryElement(View view, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> primaryElementInfos,
            IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> secondaryElementInfos)
        {
            WrapInTransaction(() =>
            {
                var views = new[] { view };
                Color(views, primaryElementInfos, _primaryGraphics);
                Color(views, secondaryElementInfos, _secondaryGraphics);
            }, "Highlight Elements In View");
            IsHighlighted = true;
        }

        public void HighlightPrimaryElement(View targetView, IEnumerable<ElementId> primaryIds, IEnumerable<ElementId> secondaryIds)
        {
            WrapInTransaction(() =>
            {
                var views = new[] { targetView };
                Color(views, primaryIds, _primaryGraphics);
                Color(views, secondaryIds, _secondaryGraphics);
            }, "Highlight Elements For View");
            IsHighlighted = true;
        }

        /// <summary>
        /// Colours only secondary ids; elements already coloured primary are left as they are
        /// unless they are also listed here.
        /// </summary>
        public void HighlightSecondaryElements(IEnumerable<ElementId> secondaryIds)
        {
            WrapInTransaction(() =>
            {
                Color(GetTargetViews(), secondaryIds, _secondaryGraphics);
            }, "Highlight Elements");
            IsHighlighted = true;
        }

        public void HighlightSecondaryElements(View targetView, IEnumerable<ElementId> secondaryIds)
        {
            WrapInTransaction(() =>
            {
                Color(new[] { targetView }, secondaryIds, _secondaryGraphics);
            }, "Highlight Elements For View");
            IsHighlighted = true;
        }

        public void HighlightPrimaryElement(ElementId primaryId, IEnumerable<ElementId> secondaryIds)
        {
            HighlightPrimaryElement(new[] { primaryId }, secondaryIds);
        }

        #endregion

        #region Ghost Methods

        /// <summary>
        /// A null secondaryIds becomes an empty sequence before delegating, so the ElementId
        /// overload then still runs its secondary pass on nothing.
        /// </summary>
        public void VisibilityGhost(IEnumerable<int> primaryIds, IEnumerable<int> secondaryIds = null)
        {
            VisibilityGhost(
                primaryIds.Select(x => ElementIdUtils.New(x)),
                (secondaryIds == null ? null : secondaryIds.Select(x => ElementIdUtils.New(x))) ?? Enumerable.Empty<ElementId>());
        }

        public void VisibilityGhost(View targetView, IEnumerable<int> primaryIds, IEnumerable<int> secondaryIds = null)
        {
            VisibilityGhost(
                targetView,
                primaryIds.Select(x => ElementIdUtils.New(x)),
                (secondaryIds == null ? null : secondaryIds.Select(x => ElementIdUtils.New(x))) ?? Enumerable.Empty<ElementId>());
        }

        /// <summary>
        /// Layered in three passes: ghost everything, then primary, then secondary, each only
        /// recording an element's original the first time. Views that show none of the given ids
        /// are skipped entirely, so their graphics stay untouched.
        /// </summary>
        public void VisibilityGhost(IEnumerable<ElementId> primaryIds, IEnumerable<ElementId> secondaryIds = null)
        {
            WrapInTransaction(() =>
            {
                // Only process views where at least one of the primary/secondary elements is visible
                var views = GetTargetViews().ToList().Where(v => IsAnyElementVisibleInView(v, primaryIds) || IsAnyElementVisibleInView(v, secondaryIds)).ToList();
                // In model mode ViewElementIds is the whole document; Color trims it per view to
                // the elements that view actually shows.
                Color(views, ViewElementIds, _ghostedGraphics);
                Color(views, primaryIds, _primaryGraphics);
                if (secondaryIds != null)
                {
                    Color(views, secondaryIds, _secondaryGraphics);
                }
            }, "Ghost Elements");
            IsGhosted = true;
        }

        /// <summary>
        /// Delegates to the private overload, which ghosts whole link instances and then overlays
        /// the chosen linked elements on top.
        /// </summary>
        public void VisibilityGhost(IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> primaryInfos, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> secondaryInfos = null)
        {
            WrapInTransaction(() =>
            {
                var views = GetTargetViews().ToList();
                VisibilityGhost(views, primaryInfos, secondaryInfos);
            }, "Ghost Elements");
            IsGhosted = true;
        }

        /// <summary>
        /// The visibility check runs before any transaction is opened, so a view that shows none of
        /// the ids causes no transaction at all.
        /// </summary>
        public void VisibilityGhost(View targetView, IEnumerable<ElementId> primaryIds, IEnumerable<ElementId> secondaryIds = null)
        {
            if (!IsAnyElementVisibleInView(targetView, primaryIds) && !IsAnyElementVisibleInView(targetView, secondaryIds))
            {
                return;
            }
            WrapInTransaction(() =>
            {
                var views = new[] { targetView };
                // Uses the target view's own elements and not ViewElementIds, which in single-view
                // mode points at the original or active view and could be a different view.
                var elements = new FilteredElementCollector(UiDoc.Document, targetView.Id).WhereElementIsNotElementType().ToElementIds().ToList();
                Color(views, elements, _ghostedGraphics);
                Color(views, primaryIds, _primaryGraphics);
                if (secondaryIds != null)
                {
                    Color(views, secondaryIds, _secondaryGraphics);
                }
            }, "Ghost Elements For View");
            IsGhosted = true;
        }

        public void VisibilityGhost(View targetView, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> primaryInfos, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> secondaryInfos = null)
        {
            WrapInTransaction(() =>
            {
                var views = new[] { targetView };
                VisibilityGhost(views, primaryInfos, secondaryInfos);
            }, "Ghost Elements For View");
            IsGhosted = true;
        }

        /// <summary>
        /// Element-typed variant. It colours through ColorElements directly, skipping the id lookup
        /// and invalid-id filtering done by Color.
        /// </summary>
        public void VisibilityGhost<T>(IEnumerable<T> primaryIds, IEnumerable<T> secondaryIds = null) where T : Element
        {
            WrapInTransaction(() =>
            {
                var views = GetTargetViews().ToList().Where(v => IsAnyElementVisibleInView(v, primaryIds?.Select(e => e.Id).ToList()) || IsAnyElementVisibleInView(v, secondaryIds?.Select(e => e.Id).ToList())).ToList();
                Color(views, ViewElementIds, _ghostedGraphics);
                ColorElements(views, primaryIds, _primaryGraphics);
                if (secondaryIds != null)
                {
                    ColorElements(views, secondaryIds, _secondaryGraphics);
                }
            }, "Ghost Elements");
            IsGhosted = true;
        }

        /// <summary>
        /// Ghosts just the given ids, without the ghost-everything pass used by VisibilityGhost.
        /// </summary>
        public void VisibilityGhostElement(IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                Color(GetTargetViews(), elementIds, _ghostedGraphics);
            }, "Ghost Element");
            IsGhosted = true;
        }

        public void VisibilityGhostElement(View targetView, IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                Color(new[] { targetView }, elementIds, _ghostedGraphics);
            }, "Ghost Element For View");
            IsGhosted = true;
        }

        /// <summary>
        /// Sets IsHighlighted and not a separate flag, so ResetAll clears these line-colour changes
        /// together with the highlights.
        /// </summary>
        public void VisibilitySelectedElement(IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                Select(GetTargetViews(), elementIds);
            }, "Select Element");
            IsHighlighted = true;
        }

        public void VisibilitySelectedElement(View targetView, IEnumerable<ElementId> elementIds)
        {
            WrapInTransaction(() =>
            {
                Select(new[] { targetView }, elementIds);
            }, "Select Element For View");
            IsHighlighted = true;
        }

        /// <summary>
        /// Both single-id reset helpers delegate to the same colour reset, so they undo whichever
        /// override this controller recorded for the element.
        /// </summary>
        public void ResetVisibilitySelectedElement(ElementId elementId)
        {
            ResetColorChanges(new[] { elementId });
        }

        public void ResetVisibilityGhostElement(ElementId elementId)
        {
            ResetColorChanges(new[] { elementId });
        }

        #endregion

        #region Isolate Methods

        /// <summary>
        /// Isolates the current selection. A null Selection becomes an empty list, for which
        /// IsolateForViews returns without changes.
        /// </summary>
        public void VisibilityIsolate(bool runningHeadless = false)
        {
            var ids = UiDoc.Selection?.GetElementIds();
            VisibilityIsolate(ids ?? Enumerable.Empty<ElementId>(), runningHeadless);
        }

        public void VisibilityIsolate(IEnumerable<int> ids, bool runningHeadless = false)
        {
            VisibilityIsolate(ids.Select(x => ElementIdUtils.New(x)), runningHeadless);
        }

        public void VisibilityIsolate(View targetView, IEnumerable<int> ids, bool runningHeadless = false)
        {
            VisibilityIsolate(targetView, ids.Select(x => ElementIdUtils.New(x)), runningHeadless);
        }

        /// <summary>
        /// Ids that no longer resolve produce null elements here. The generic overload then
        /// projects x.Id over them, so callers should pass existing ids.
        /// </summary>
        public void VisibilityIsolate(IEnumerable<ElementId> ids, bool runningHeadless = false)
        {
            VisibilityIsolate(ids.Select(x => UiDoc.Document.GetElement(x)).ToList(), runningHeadless);
        }

        public void VisibilityIsolate(View targetView, IEnumerable<ElementId> ids, bool runningHeadless = false)
        {
            VisibilityIsolate(targetView, ids.Select(x => UiDoc.Document.GetElement(x)).ToList(), runningHeadless);
        }

        /// <summary>
        /// Runs the per-view isolate in one "Isolate Elements" transaction. runningHeadless is
        /// passed through only.
        /// </summary>
        public void VisibilityIsolate<T>(IEnumerable<T> elements, bool runningHeadless = false) where T : Element
        {
            WrapInTransaction(() =>
            {
                IsolateForViews(GetTargetViews(), elements, runningHeadless);
            }, "Isolate Elements");
            IsIsolated = true;
        }

        /// <summary>
        /// The linked overload opens its own nested transaction inside IsolateForViews in addition
        /// to this one.
        /// </summary>
        public void VisibilityIsolate(IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos)
        {
            WrapInTransaction(() =>
            {
                IsolateForViews(GetTargetViews(), elementInfos);
            }, "Isolate Elements");
            IsIsolated = true;
        }

        public void VisibilityIsolate<T>(View targetView, IEnumerable<T> elements, bool runningHeadless = false) where T : Element
        {
            WrapInTransaction(() =>
            {
                IsolateForViews(new[] { targetView }, elements, runningHeadless);
            }, "Isolate Elements For View");
            IsIsolated = true;
        }

        public void VisibilityIsolate(View targetView, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos)
        {
            WrapInTransaction(() =>
            {
                IsolateForViews(new[] { targetView }, elementInfos);
            }, "Isolate Elements For View");
            IsIsolated = true;
        }

        /// <summary>
        /// Turns off temporary hide/isolate in every target view. This mode is not recorded, so any
        /// isolate the user had before is also cleared.
        /// </summary>
        public void ResetIsolate(bool includeLinkedModels = false)
        {
            WrapInTransaction(() =>
            {
                ResetIsolateForViews(GetTargetViews());
            }, "Clear Temporary Isolate");
            IsIsolated = false;
        }
        public void ResetIsolate(View targetView)
        {
            if (targetView == null)
            {
                return;
            }

            WrapInTransaction(() =>
            {
                ResetIsolateForViews(new[] { targetView });
            }, "Clear Temporary Isolate For View");
            IsIsolated = false;
        }

        #endregion

        /// <summary>
        /// Zooms to every element ViewElementIds returns. Any exception from ShowElements is
        /// swallowed, so a failed zoom is silent.
        /// </summary>
        public void ZoomExtents()
        {
            try
            {
                if (ViewElementIds.Count > 0)
                {
                    UiDoc.ShowElements(ViewElementIds);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Zooms to the current UI selection and ignores the ids argument. Failures are swallowed
        /// like in ZoomExtents.
        /// </summary>
        public void ZoomSelection(IEnumerable<int> ids = null)
        {
            try
            {
                var selElements = UiDoc.Selection.GetElementIds();
                if (selElements != null && selElements.Count > 0)
                {
                    UiDoc.ShowElements(selElements);
                }
            }
            catch
            {
            }
        }

        public void SelectElementsInModel(IEnumerable<int> selectedElementIds, bool selectElements = true)
        {
            SelectElementsInModel(selectedElementIds.Select(id => ElementIdUtils.New(id)), selectElements);
        }

        public void SelectElementsInModel(View targetView, IEnumerable<int> selectedElementIds, bool selectElements = true)
        {
            SelectElementsInModel(targetView, selectedElementIds.Select(id => ElementIdUtils.New(id)), selectElements);
        }

        /// <summary>
        /// The sequence is materialised once so it is enumerated only a single time. An empty list
        /// does nothing, not even clearing the selection.
        /// </summary>
        public void SelectElementsInModel(IEnumerable<ElementId> selectedElementIds, bool selectElements = true)
        {
            var elementIds = selectedElementIds.ToList();
            if (elementIds.Count > 0)
            {
                if (selectElements)
                {
                    // Need to deselect and select to break strong reference
                    UiDoc.Selection.SetElementIds(new List<ElementId>());
                    UiDoc.Selection.SetElementIds(elementIds);
                }

                // Show elements if not in assembly view
                if (UiDoc.ActiveView.IsAssemblyView)
                {
                    return;
                }

                UiDoc.ShowElements(elementIds);
            }
        }

        /// <summary>
        /// Unlike the overload above, the assembly-view check uses the target view, and only ids
        /// visible in that view are zoomed to. Selection still uses all the given ids.
        /// </summary>
        public void SelectElementsInModel(View targetView, IEnumerable<ElementId> selectedElementIds, bool selectElements = true)
        {
            var elementIds = selectedElementIds.ToList();
            if (elementIds.Count > 0)
            {
                if (selectElements)
                {
                    UiDoc.Selection.SetElementIds(new List<ElementId>());
                    UiDoc.Selection.SetElementIds(elementIds);
                }

                if (targetView.IsAssemblyView)
                {
                    return;
                }

                // Uses the view's own document. Ids that the view does not show are dropped, and
                // if none remain no zoom happens.
                var visibleElements = GetVisibleElementsInView(targetView, targetView.Document, elementIds);
                if (visibleElements.Count > 0)
                {
                    UiDoc.ShowElements(visibleElements);
                }
            }
        }

        /// <summary>
        /// Pairs each target view with its open UIView so the shared private overload can zoom each
        /// one separately.
        /// </summary>
        public void SelectElementsInModel(IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> selectedElementInfos, bool selectElements = true)
        {
            var viewInfos = GetTargetUiViews();
            SelectElementsInModel(viewInfos, selectedElementInfos, selectElements);
        }

        /// <summary>
        /// If the target view is not open, the UIView is null and the private overload skips
        /// zooming that view while still setting the selection.
        /// </summary>
        public void SelectElementsInModel(View targetView, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> selectedElementInfos, bool selectElements = true)
        {
            var openViews = UiDoc.GetOpenUIViews();
            var targetUiView = openViews.FirstOrDefault(v => v.ViewId == targetView.Id);
            var viewInfos = new[] { (targetView, targetUiView) };
            SelectElementsInModel(viewInfos, selectedElementInfos, selectElements);

        }

        /// <summary>
        /// Returns quietly if the original view was deleted since construction.
        /// </summary>
        public void OnHideFrom(IEnumerable<int> ids)
        {
            if (!OriginalViewId.IsValidAndExists(UiDoc.Document))
            {
                return;
            }

            var selFilter = new SelectionFilter();
            // Each id is resolved in the original view's document and wrapped in a Reference.
            // These become the preselected references for the pick prompt, and the filter accepts
            // every element.
            var references = ids.Select(x => new Reference(OriginalView.Document.GetElement(ElementIdUtils.New(x)))).ToList();
            ElementSelections.PickObjects_Safe(UiDoc.Selection, ObjectType.Element, selFilter,
                "Temporary view of selected items from Fabrication Properties. Esc to return.", references);
        }

        /// <summary>
        /// Runs each reset only if its flag says this controller changed that kind of state.
        /// Templates are restored last, after overrides were put back while the views still had no
        /// template applied.
        /// </summary>
        public void ResetAll(bool resetSelection = false, bool includeLinkedModels = false)
        {
            WrapInTransaction(() =>
            {
                // One colour reset covers both ghosting and highlighting, since both live in the
                // same per-view records.
                if (IsGhosted || IsHighlighted)
                {
                    ResetGhost(resetSelection, includeLinkedModels);
                }

                if (IsSectionBoxActive)
                {
                    ResetSectionBox();
                }

                if (IsIsolated)
                {
                    ResetIsolate(includeLinkedModels);
                }

                // Restore any saved view templates
                RestoreViewTemplates();
            }, "Reset Graphics");
        }

        public void GoBackToInitialView()
        {
            // A view change is not requested while the document is modifiable, such as inside an
            // open transaction.
            if (UiDoc.Document.IsModifiable)
            {
                return;
            }

            if (!OriginalViewId.IsValidAndExists(UiDoc.Document))
            {
                return;
            }

            if (UiDoc.ActiveView.Id == OriginalViewId)
            {
                return;
            }

            // Use the captured original view object so deferred execution still targets the right view
            UiDoc.RequestViewChange(OriginalView);
        }

        /// <summary>
        /// Called when a new view is created while this ViewsController is active.
        /// Initializes tracking for the new view so ghost/highlight etc. can work on it thereafter.
        /// </summary>
        public void AddNewViewToTracking(View newView)
        {
            // Single-view mode ignores new views because the target is fixed to one view.
            if (!_shouldWorkForModel || newView == null)
            {
                return; // Only applies in save-state mode
            }

            // These are the same exclusions GetAllViews and GetTargetViews apply, so a tracked
            // view is always one those methods could return.
            if (newView.IsTemplate
                || !newView.AreGraphicsOverridesAllowed()
                || newView.ViewType == ViewType.Schedule
                || newView.ViewType == ViewType.ColumnSchedule)
            {
                return;
            }

            WrapInTransaction(() =>
            {
                // A null box with false active state means a later reset turns the section box off
                // without setting an extent.
                if (newView is View3D view3D)
                {
                    _originalSectionBoxIsActiveByView[newView.Id] = false;
                    _originalSectionBoxesByView[newView.Id] = null;
                }

                EnsureOverridesAllowed(newView);

                // Every element now in the new view is pre-seeded with UnselectedOGS as its
                // "original". A later full reset writes that value to each one, unless the view is
                // already tracked.
                if (!_originalGraphicsByView.ContainsKey(newView.Id))
                {
                    var elementGraphics = new Dictionary<ElementId, OverrideGraphicSettings>();
                    var allElementsInView = new FilteredElementCollector(UiDoc.Document, newView.Id).WhereElementIsNotElementType().ToElementIds();
                    if (allElementsInView.Count > 0)
                    {
                        foreach (var elementId in allElementsInView)
                        {
                            elementGraphics.Add(elementId, UnselectedOGS);
                        }
                    }
                    _originalGraphicsByView[newView.Id] = elementGraphics;
                }

                try
                {
                    // Reuses the filter SetInitialViewState created or found; if it is missing
                    // here, no filter is added to the new view.
                    var filter = new FilteredElementCollector(UiDoc.Document)
                        .OfClass(typeof(ParameterFilterElement))
                        .OfType<ParameterFilterElement>()
                        .ToList()
                        .FirstOrDefault(pfe => pfe.Name == NotMissingElementsFilterName);

                    if (filter != null)
                    {
                        if (!newView.IsFilterApplied(filter.Id))
                        {
                            newView.AddFilter(filter.Id);
                        }

                        // The filter's override is set to the view's own element override, the
                        // same value SetInitialViewState uses for views other than the original
                        // one.
                        var filterOverride = newView.GetElementOverrides(newView.Id) ?? new OverrideGraphicSettings();
                        newView.SetFilterOverrides(filter.Id, filterOverride);
                    }
                }
                catch
                {
                    // ignore if filter context is not valid
                }
            }, "Add View To Tracking");
        }

        /// <summary>
        /// Called when a view is deleted while this ViewsController is active.
        /// Removes the deleted view from tracking so callbacks are not invalidated.
        /// </summary>
        public void RemoveViewFromTracking(ElementId deletedElementId)
        {
            // Clears every per-view record for the deleted id so later resets and template
            // restoration do not try to write to a view that no longer exists.
            if (deletedElementId == null || deletedElementId == ElementId.InvalidElementId)
            {
                return;
            }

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

            if (_savedViewTemplatesByView.ContainsKey(deletedElementId))
            {
                _savedViewTemplatesByView.Remove(deletedElementId);
            }
        }

        /// <summary>
        /// Called when a ViewTemplateId has been modified for a view, suggesting the user
        /// intentionally changed it. Resets all graphics and removes the saved template.
        /// </summary>
        public static void NotifyViewTemplateApplied(Document document)
        {
            // Prune disposed (or otherwise invalid) instances so docs don't accumulate across sessions.
            _activeInstances.RemoveAll(entry => entry.Instance.UiDoc == null || !entry.Instance.UiDoc.IsValidObject || entry.Instance.UiDoc.Document == null || !entry.Instance.UiDoc.Document.IsValidObject);

            // Instances are matched by document hash code only, the same value stored in Register.
            var docHash = document.GetHashCode();
            // Snapshot before resetting so changes to _activeInstances during the reset don't break the enumeration.
            var instances = _activeInstances.Where(entry => entry.DocumentHashCode == docHash).ToList();
            foreach (var entry in instances)
            {
                try
                {
                    entry.Instance.ResetAllOnTemplateChange();
                }
                catch
                {
                    // Ignore if instance is in a bad state
                }
            }
        }

        /// <summary>
        /// Removes the entries first and then clears each instance's saved templates, so a later
        /// ResetAll on those instances has no templates to restore.
        /// </summary>
        public static void UnregisterAllForDocument(int documentHashCode)
        {
            var instances = _activeInstances
                .Where(entry => entry.DocumentHashCode == documentHashCode)
                .Select(entry => entry.Instance)
                .ToList();

            // Entries are dropped for the hash alone, whether or not the instance is still valid.
            _activeInstances.RemoveAll(entry => entry.DocumentHashCode == documentHashCode);

            foreach (var instance in instances)
            {
                try
                {
                    // The document is closing: dropping the saved template references is enough.
                    instance._savedViewTemplatesByView.Clear();
                }
                catch
                {
                    // Ignore
                }
            }
        }

        /// <summary>
        /// Unregisters before resetting, so a template notification raised during the final reset
        /// does not reach this instance.
        /// </summary>
        public void Dispose()
        {
            Unregister(this);
            // Forcing model mode makes ResetAll target every open graphical view, so overrides
            // left in views other than the original are also reset.
            _shouldWorkForModel = true;
            _useActiveViewAlways = false;
            // includeLinkedModels is true, so the linked reset path runs: it clears all overlays
            // and drops the per-view records for the target views.
            ResetAll(false, true);
            OriginalSelection?.Clear();
            OriginalSelection = null;
            // With UiDoc null, WrapInTransaction returns early, so later calls that go through it
            // do nothing.
            UiDoc = null;
            OriginalView = null;
            OriginalViewId = null;
            OriginalGraphicOverrides = null;
            OriginalSectionBox = null;
            OriginalViewOrientation = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called inside an outer transaction. It rebuilds ghosting from scratch for the given
        /// views: it forgets previous link overlays, ghosts every host element except the chosen
        /// ones and their parts, ghosts whole link instances, and then colours primary and
        /// secondary entries on top.
        /// </summary>
        private void VisibilityGhost(IEnumerable<View> views,
            IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> primaryInfos,
            IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> secondaryInfos = null)
        {
            //clear down just in case
            OverridedLinkedElements.Clear();
            _linkedOverlayController.ClearAllOverlays();

            // Primary and secondary entries are combined only to collect the host ids that must
            // not be ghosted; the two sets are still coloured separately below.
            var combinedInfos = new List<(Element Element, RevitLinkInstance LinkInstance)>();
            if (primaryInfos != null)
            {
                combinedInfos.AddRange(primaryInfos);
            }

            if (secondaryInfos != null)
            {
                combinedInfos.AddRange(secondaryInfos);
            }

            // Will be used below to exclude linked element overrides ids if they're the same
            var primaryAndSecondaryHostIds = new HashSet<ElementId>();
            // Family sub-components and assembly members are excluded too, so they are not ghosted
            // before the colouring pass overrides them again.
            foreach (var item in combinedInfos.Where(x => x.LinkInstance == null && x.Element != null))
            {
                primaryAndSecondaryHostIds.Add(item.Element.Id);

                if (item.Element is FamilyInstance fam)
                {
                    foreach (var subId in fam.GetSubComponentIds())
                    {
                        primaryAndSecondaryHostIds.Add(subId);
                    }
                }

                if (item.Element is AssemblyInstance assembly)
                {
                    foreach (var memberId in assembly.GetMemberIds())
                    {
                        primaryAndSecondaryHostIds.Add(memberId);
                    }
                }
            }

            // Links are collected from the first view's document; an empty view list returns here
            // before any change.
            var firstView = views.FirstOrDefault();
            var doc = firstView?.Document;
            if (doc == null) return;

            // Every link instance in the document is ghosted in each view, whether or not that
            // view shows it. The chosen linked elements are drawn afterwards through overlays.
            var links = new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>().ToList();
            foreach (var view in views)
            {
                EnsureOverridesAllowed(view);

                if (!_originalGraphicsByView.ContainsKey(view.Id))
                {
                    _originalGraphicsByView[view.Id] = new Dictionary<ElementId, OverrideGraphicSettings>();
                }

                var elementGraphics = _originalGraphicsByView[view.Id];

                // ghost out all elements including cutter/void elements
                foreach (var id in _shouldWorkForModel ? ViewElementIds : new FilteredElementCollector(UiDoc.Document, view.Id).WhereElementIsNotElementType().ToElementIds())
                {
                    // The original is recorded only on first touch. For example, an element
                    // already highlighted keeps its pre-highlight override as the restore value.
                    if (!primaryAndSecondaryHostIds.Contains(id))
                    {
                        // Failures from SetElementOverrides are swallowed per element, so one
                        // element that cannot take an override does not stop the rest.
                        if (!elementGraphics.ContainsKey(id))
                        {
                            elementGraphics[id] = view.GetElementOverrides(id);
                        }

                        try
                        {
                            view.SetElementOverrides(id, _ghostedGraphics);
                        }
                        catch
                        {
                        }
                    }
                }

                // ghost out all link instances so no linked elements are shown by default
                foreach (var linkInstance in links)
                {
                    // Link instances are recorded as ordinary element originals, so a host colour
                    // reset also un-ghosts them.
                    if (!elementGraphics.ContainsKey(linkInstance.Id))
                    {
                        elementGraphics[linkInstance.Id] = view.GetElementOverrides(linkInstance.Id);
                    }

                    try
                    {
                        view.SetElementOverrides(linkInstance.Id, _ghostedGraphics);
                    }
                    catch
                    {
                    }
                }
            }

            // Now highlight the primary and secondary elements on top
            if (primaryInfos != null && primaryInfos.Any())
            {
                // Only Any is checked here; Color repeats the null and empty check.
                Color(views, primaryInfos, _primaryGraphics);
            }

            if (secondaryInfos != null && secondaryInfos.Any())
            {
                Color(views, secondaryInfos, _secondaryGraphics);
            }
        }


        /// <summary>
        /// Filters elements to only those that are visible in the specified view.
        /// </summary>
        private ICollection<ElementId> GetVisibleElementsInView(View view, Document document, IEnumerable<ElementId> targetIds)
        {
            // Works out visibility with a view-scoped collector, which only returns elements the
            // view shows, narrowed to the requested ids. The early returns make sure the id filter
            // is only built from a non-empty set.
            if (targetIds == null || !targetIds.Any())
            {
                return new List<ElementId>();
            }

            var validIds = targetIds.Where(id => id != ElementId.InvalidElementId).ToList();
            if (validIds.Count == 0)
            {
                return new List<ElementId>();
            }

            // Filter to elements that actually exist in the view (visible)
            var visibleIds = new FilteredElementCollector(document, view.Id).WherePasses(new ElementIdSetFilter(validIds)).ToElementIds();
            return visibleIds.ToList();
        }

        /// <summary>
        /// Same view-scoped collector as GetVisibleElementsInView, but it only counts the matches.
        /// A null or empty id list counts as not visible.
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

            // Use ElementIdSetFilter to avoid Linq fallback and keep the evaluation within Revit
            return new FilteredElementCollector(view.Document, view.Id)
                .WherePasses(new ElementIdSetFilter(validIds))
                .GetElementCount() > 0;
        }

        /// <summary>
        /// Only the constructor's initial state capture uses this. In model mode it returns every
        /// graphical view in the document, opened or not; templates, schedules and views that
        /// refuse overrides are skipped.
        /// </summary>
        private IEnumerable<View> GetAllViews()
        {
            if (!_shouldWorkForModel)
            {
                if (_useActiveViewAlways)
                    yield return UiDoc.Document.ActiveView;
                else
                    yield return OriginalView;
            }
            else
            {
                var allViews = new FilteredElementCollector(UiDoc.Document)
                    .OfClass(typeof(View))
                    .WhereElementIsNotElementType()
                    .Cast<View>()
                    .Where(v => !v.IsTemplate)
                    .Where(v => v.ViewType != ViewType.Schedule && v.ViewType != ViewType.ColumnSchedule)
                    .Where(v => v.AreGraphicsOverridesAllowed());

                foreach (var view in allViews)
                    yield return view;
            }
        }

        /// <summary>
        /// Deferred iterator: the views are fetched again at each enumeration, which is why callers
        /// that enumerate more than once call ToList first.
        /// </summary>
        private IEnumerable<View> GetTargetViews()
        {
            if (!_shouldWorkForModel)
            {
                if (_useActiveViewAlways)
                    yield return UiDoc.Document.ActiveView;
                else
                    yield return OriginalView;
            }
            else
            {
                // Model mode only considers views open in the UI, so unopened views keep their
                // graphics.
                var openUiViewIds = UiDoc.GetOpenUIViews().Select(uiv => uiv.ViewId).ToList();

                var allViews = new FilteredElementCollector(UiDoc.Document, openUiViewIds)
                    .OfClass(typeof(View))
                    .WhereElementIsNotElementType()
                    .Cast<View>()
                    .Where(v => !v.IsTemplate)
                    .Where(v => v.ViewType != ViewType.Schedule && v.ViewType != ViewType.ColumnSchedule)
                    .Where(v => v.AreGraphicsOverridesAllowed());

                foreach (var view in allViews)
                    yield return view;
            }
        }

        /// <summary>
        /// Returns view and UIView pairs. In single-view mode the UIView may be null if the view is
        /// not open; in model mode views without a UIView are dropped.
        /// </summary>
        private IEnumerable<(View View, UIView UiView)> GetTargetUiViews()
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
                var openUiViewIds = openViews.Select(uiv => uiv.ViewId).ToList();

                var allViews = new FilteredElementCollector(UiDoc.Document, openUiViewIds)
                    .OfClass(typeof(View))
                    .WhereElementIsNotElementType()
                    .Cast<View>()
                    .Where(v => !v.IsTemplate)
                    .Where(v => v.ViewType != ViewType.Schedule && v.ViewType != ViewType.ColumnSchedule)
                    .Where(v => v.AreGraphicsOverridesAllowed());

                // Each view is matched to its UIView by id; a view with no match is skipped.
                foreach (var view in allViews)
                {
                    var uiView = openViews.FirstOrDefault(uiv => uiv.ViewId == view.Id);
                    if (uiView != null)
                    {
                        yield return (view, uiView);
                    }
                }
            }
        }

        /// <summary>
        /// Runs inside the constructor's transaction.
        /// </summary>
        private void InitializeOverrideGraphicsSettings(IColorSetting primaryColor, IColorSetting secondaryColor, IColorSetting ghostedColor)
        {
            // First throws if the document has no solid fill pattern, so construction fails on
            // such a document.
            _solidFillPattern = new FilteredElementCollector(UiDoc.Document)
                .OfClass(typeof(FillPatternElement))
                .OfType<FillPatternElement>()
                .ToList()
                .Where(p => p.GetFillPattern().IsSolidFill)
                .First();

            // A passed colour setting wins; the static default is used only when the argument is
            // null or its conversion returns null.
            _ghostedGraphics = ghostedColor?.GetOverrideGraphicSettings(_solidFillPattern)
                ?? _defaultGhostColor.GetOverrideGraphicSettings(_solidFillPattern);

            _primaryGraphics = primaryColor?.GetOverrideGraphicSettings(_solidFillPattern)
                ?? _defaultPrimaryColor.GetOverrideGraphicSettings(_solidFillPattern);

            _secondaryGraphics = secondaryColor?.GetOverrideGraphicSettings(_solidFillPattern)
                ?? _defaultSecondaryColor.GetOverrideGraphicSettings(_solidFillPattern);
        }

        /// <summary>
        /// Captures the state that resets restore later: the selection, the original view's own
        /// override, its 3D section box and orientation, and per-view section boxes. It also makes
        /// sure the named parameter filter exists and is applied to each view.
        /// </summary>
        private void SetInitialViewState(UIDocument activeUiDoc, View initialView)
        {
            OriginalSelection = UiDoc.Selection.GetElementIds().ToList();
            // Reads the override of the view's own id within that view. UnselectedOGS reads this
            // as the fallback reset value.
            OriginalGraphicOverrides = initialView.GetElementOverrides(initialView.Id);

            if (initialView is View3D view3D)
            {
                OriginalSectionBoxIsActive = view3D.IsSectionBoxActive;
                OriginalSectionBox = view3D.GetSectionBox();
                OriginalViewOrientation = view3D.GetOrientation();
            }

            // Looked up by exact name across the document, so an existing filter from an earlier
            // instance is reused.
            var filter = new FilteredElementCollector(UiDoc.Document)
                .OfClass(typeof(ParameterFilterElement))
                .OfType<ParameterFilterElement>()
                .ToList()
                .FirstOrDefault(pfe => pfe.Name == NotMissingElementsFilterName);

            // Creating the filter needs the open "Initialize" transaction from the constructor.
            if (filter == null)
                filter = ParameterFilterElement.Create(UiDoc.Document, NotMissingElementsFilterName,
                    _notHangerCategories.Select(bic => new ElementId(bic)).ToList());

            // In model mode this covers every graphical view in the document, including views not
            // currently open.
            foreach (var view in GetAllViews())
            {
                if (view is View3D view3dSave)
                {
                    _originalSectionBoxIsActiveByView[view.Id] = view3dSave.IsSectionBoxActive;
                    _originalSectionBoxesByView[view.Id] = view3dSave.GetSectionBox();
                }

                try
                {
                    if (!view.IsFilterApplied(filter.Id))
                    {
                        view.AddFilter(filter.Id);
                    }

                    OverrideGraphicSettings filterOverride;
                    // The original view's filter override uses UnselectedOGS, which is the value
                    // captured just above. Other views use their own element override, or a blank
                    // one when that is null.
                    if (view.Id == OriginalViewId)
                    {
                        filterOverride = UnselectedOGS;
                    }
                    else
                    {
                        filterOverride = view.GetElementOverrides(view.Id) ?? new OverrideGraphicSettings();
                    }

                    view.SetFilterOverrides(filter.Id, filterOverride);
                }
                catch
                {
                    // ignore if filter context is not valid
                }
            }
        }

        /// <summary>
        /// A view is only restored if both the box and the active flag were recorded. Records are
        /// not removed afterwards, so the first captured box stays the restore target for later
        /// sets and resets.
        /// </summary>
        private void ResetSectionBoxForViews(IEnumerable<View3D> views)
        {
            foreach (var view in views)
            {
                if (_originalSectionBoxesByView.TryGetValue(view.Id, out var sectionBox) &&
                    _originalSectionBoxIsActiveByView.TryGetValue(view.Id, out var isActive))
                {
                    try
                    {
                        // A null box (recorded for new views) skips the extent and only restores
                        // the active flag.
                        if (sectionBox != null)
                        {
                            view.SetSectionBox(sectionBox);
                        }

                        view.IsSectionBoxActive = isActive;
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Per view, the box is fitted only to the ids that view shows, so each open 3D view can
        /// get a different box. Views showing none of them are left alone.
        /// </summary>
        private void SetSectionBoxForViews(IEnumerable<View3D> views, IEnumerable<ElementId> elementIds)
        {
            if (elementIds == null || !elementIds.Any() || !views.Any())
            {
                return;
            }

            foreach (var view in views)
            {
                EnsureOverridesAllowed(view);

                var ids = GetVisibleElementsInView(view, view.Document, elementIds);
                if (ids.Count == 0)
                {
                    continue;
                }

                // The box comes from the geometry helper over the visible ids and is enlarged by
                // the helper with 3 passed in.
                var bbox = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetEnlargedBBox(ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetElementsBBox(UiDoc.Document, ids), 3);
                // The original box and state are recorded only the first time, so setting a box
                // again still restores the pre-controller state.
                if (!_originalSectionBoxesByView.ContainsKey(view.Id))
                {
                    _originalSectionBoxIsActiveByView[view.Id] = view.IsSectionBoxActive;
                    _originalSectionBoxesByView[view.Id] = view.GetSectionBox();
                }

                try
                {
                    view.SetSectionBox(bbox);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Host elements are checked for visibility per view; linked elements are not, since a
        /// view-scoped host collector cannot see elements inside a link.
        /// </summary>
        private void SetSectionBoxForViews(IEnumerable<View3D> views, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos)
        {
            if (elementInfos == null || !elementInfos.Any() || views == null || !views.Any())
            {
                return;
            }

            var document = views.First().Document;
            // Tuples split into host elements (no link instance) and linked ones; the linked ones
            // keep their instance for the transform.
            var hostElements = elementInfos.Where(x => x.LinkInstance == null).Select(x => x.Element).ToList();
            var linkedInfos = elementInfos.Where(x => x.LinkInstance != null).ToList();

            foreach (var view in views)
            {
                EnsureOverridesAllowed(view);

                var bboxes = new List<BoundingBoxXYZ>();

                if (hostElements.Any())
                {
                    var hostIds = hostElements.Select(x => x.Id).ToList();
                    var visibleMainIds = GetVisibleElementsInView(view, document, hostIds);

                    if (visibleMainIds.Count > 0)
                    {
                        var hostBbox = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetElementsBBox(hostElements
                            .Where(e => visibleMainIds.Contains(e.Id))
                            .ToList());
                        if (hostBbox != null)
                        {
                            bboxes.Add(hostBbox);
                        }
                    }
                }

                // Each linked element's box is computed in the link's own coordinates and then
                // moved through the instance's total transform into host coordinates.
                foreach (var info in linkedInfos)
                {
                    var elementBbox = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetElementsBBox(new[] { info.Element }.ToList());
                    if (elementBbox != null)
                    {
                        var transform = info.LinkInstance.GetTotalTransform();
                        var transformed = elementBbox.TransformBoundingBox(transform);
                        bboxes.Add(transformed);
                    }
                }

                if (bboxes.Count == 0)
                {
                    continue;
                }

                // All host and linked boxes are merged into one, which is then enlarged the same
                // way as in the id overload.
                var merged = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetEnlargedBBox(ObroLix.HELPERS.GeometryUtils_4_4_2_2.MergeBBoxes(bboxes), 3);
                if (!_originalSectionBoxesByView.ContainsKey(view.Id))
                {
                    _originalSectionBoxIsActiveByView[view.Id] = view.IsSectionBoxActive;
                    _originalSectionBoxesByView[view.Id] = view.GetSectionBox();
                }

                try
                {
                    view.SetSectionBox(merged);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Replays recorded originals in each view and drops each record it restores. With no ids
        /// given, every recorded id in the view is processed, but the view's entry itself stays in
        /// the map.
        /// </summary>
        private void ResetColorChangesForViews(IEnumerable<View> views, IEnumerable<ElementId> elementIdsToReset = null, bool resetSelection = false)
        {
            var selectedIdsToClear = new List<ElementId>();
            foreach (var view in views)
            {
                if (_originalGraphicsByView.TryGetValue(view.Id, out var originalGraphics))
                {
                    // The recorded keys are copied with ToList because the loop below removes
                    // entries from the same dictionary.
                    var idsToProcess = elementIdsToReset ?? originalGraphics.Keys.ToList();
                    if (resetSelection)
                        selectedIdsToClear.AddRange(idsToProcess);
                    foreach (var elementId in idsToProcess)
                    {
                        try
                        {
                            // Recorded ids get their exact original back; ids never recorded in
                            // this view get UnselectedOGS.
                            if (originalGraphics.TryGetValue(elementId, out var origOGS))
                            {
                                view.SetElementOverrides(elementId, origOGS);
                                originalGraphics.Remove(elementId);
                            }
                            else
                            {
                                // Passing an id this controller never coloured still writes
                                // UnselectedOGS over whatever override it currently has.
                                view.SetElementOverrides(elementId, UnselectedOGS);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // Clear selection for reset elements once (not per-view to avoid conflicts)
            if (resetSelection && selectedIdsToClear.Any())
            {
                // Only the reset ids leave the selection. For example, selection {1, 2, 3} with
                // reset ids {2} becomes {1, 3}. It is cleared and then set, as in
                // SelectElementsInModel.
                var currentSelection = UiDoc.Selection.GetElementIds();
                if (currentSelection != null)
                {
                    var remainingSelection = currentSelection.Except(selectedIdsToClear).ToList();
                    UiDoc.Selection.SetElementIds(new List<ElementId>());
                    UiDoc.Selection.SetElementIds(remainingSelection);
                }
            }
        }

        /// <summary>
        /// Host entries are reset through the per-view records and linked entries through the
        /// overlay controller. A null list means a full reset: every record, every tracked target
        /// view and every overlay is dropped.
        /// </summary>
        private void ResetColorChangesForLinkedViews(IEnumerable<View> views, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfosToReset = null, bool resetSelection = false)
        {
            // Only host ids go through the per-view records; linked element ids belong to another
            // document and are handled by overlay removal below.
            var idsToClear = elementInfosToReset != null
                ? elementInfosToReset.Where(info => info.LinkInstance == null).Select(info => info.Element.Id).ToList()
                : null;

            foreach (var view in views)
            {
                if (_originalGraphicsByView.TryGetValue(view.Id, out var originalGraphics))
                {
                    var idsToProcess = idsToClear ?? originalGraphics.Keys.ToList();
                    foreach (var elementId in idsToProcess)
                    {
                        try
                        {
                            if (originalGraphics.TryGetValue(elementId, out var origOGS))
                            {
                                view.SetElementOverrides(elementId, origOGS);
                                originalGraphics.Remove(elementId);
                            }
                            else
                            {
                                view.SetElementOverrides(elementId, UnselectedOGS);
                            }
                        }
                        catch
                        {
                        }
                    }

                    // After a full reset the view's records are emptied even if some ids failed to
                    // restore.
                    if (elementInfosToReset == null)
                        originalGraphics.Clear();
                }
            }

            // A full reset also forgets every target view, so the next ghost or highlight
            // captures originals fresh there.
            if (elementInfosToReset == null)
            {
                foreach (var view in views)
                    _originalGraphicsByView.Remove(view.Id);
            }

            // A partial reset removes an overlay only if it was tracked for that link's UniqueId,
            // so unknown linked ids do nothing.
            if (elementInfosToReset != null)
            {
                foreach (var info in elementInfosToReset.Where(x => x.LinkInstance != null))
                {
                    var elementId = info.Element.Id;
                    var linkUniqueId = info.LinkInstance.UniqueId;

                    if (OverridedLinkedElements.ContainsKey(linkUniqueId) &&
                        OverridedLinkedElements[linkUniqueId].Contains(elementId))
                    {
                        OverridedLinkedElements[linkUniqueId].Remove(elementId);
                        _linkedOverlayController.RemoveOverlay(info.LinkInstance, elementId);
                    }
                }
            }
            else
            {
                OverridedLinkedElements.Clear();
                _linkedOverlayController.ClearAllOverlays();
            }

            // Unlike the host path, this clears the entire selection and not just the reset ids.
            if (resetSelection)
            {
                UiDoc.Selection.SetElementIds(new List<ElementId>());
            }
        }

        /// <summary>
        /// Resolves the ids to elements first, dropping InvalidElementId and ids with no element in
        /// the host document, so ColorElements can expand family instances and assemblies.
        /// </summary>
        private void Color(IEnumerable<View> views, IEnumerable<ElementId> elementIds, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (elementIds == null || !elementIds.Any())
            {
                return;
            }

            // Ids from a linked document will not resolve here and are silently dropped.
            var _elements = elementIds
                .Where(x => x != ElementId.InvalidElementId)
                .Select(p => UiDoc.Document.GetElement(p))
                .Where(p => p != null)
                .ToList();
            ColorElements(views, _elements, overrideGraphicSettings);
        }

        private void Color(IEnumerable<View> views, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (elementInfos == null || !elementInfos.Any())
            {
                return;
            }

            ColorElements(views, elementInfos, overrideGraphicSettings);
        }

        /// <summary>
        /// Resolves ids the same way as Color and then applies only the select line colour, never
        /// the primary, secondary or ghost overrides.
        /// </summary>
        private void Select(IEnumerable<View> views, IEnumerable<ElementId> elementIds)
        {
            if (elementIds == null || !elementIds.Any())
            {
                return;
            }

            var _elements = elementIds
                .Where(x => x != ElementId.InvalidElementId)
                .Select(p => UiDoc.Document.GetElement(p))
                .Where(p => p != null)
                .ToList();
            SelectElements(views, _elements, _defaultSelectColor);
        }

        /// <summary>
        /// Per view, only the elements that view shows are coloured. Each one is expanded to itself
        /// plus family sub-components and assembly members, and each id's override is recorded
        /// before its first change.
        /// </summary>
        private void ColorElements<T>(IEnumerable<View> views, IEnumerable<T> _elements, OverrideGraphicSettings overrideGraphicSettings)
            where T : Element
        {
            if (_elements == null || !_elements.Any())
            {
                return;
            }
            var elementIds = _elements.Select(e => e.Id).ToList();
            foreach (var view in views)
            {
                EnsureOverridesAllowed(view);
                var visibleIds = GetVisibleElementsInView(view, view.Document, elementIds);
                if (visibleIds.Count == 0) continue;
                // A view entry is created lazily, so HasRecordedOriginals only sees views this
                // controller actually changed.
                if (!_originalGraphicsByView.ContainsKey(view.Id))
                {
                    _originalGraphicsByView[view.Id] = new Dictionary<ElementId, OverrideGraphicSettings>();
                }
                var elementGraphics = _originalGraphicsByView[view.Id];
                foreach (var e in _elements.Where(e => visibleIds.Contains(e.Id)))
                {
                    if (e != null)
                    {
                        var idsToApply = new List<ElementId>();
                        // Sub-components and members are coloured even if the view-scoped
                        // collector did not list them, because only the parent id is checked for
                        // visibility.
                        var subComponentIds = e is FamilyInstance fam ? fam.GetSubComponentIds() : new List<ElementId>();
                        var memberIds = e is AssemblyInstance assembly ? assembly.GetMemberIds() : new List<ElementId>();
                        idsToApply.Add(e.Id);
                        idsToApply.AddRange(subComponentIds);
                        idsToApply.AddRange(memberIds);

                        foreach (var elementId in idsToApply)
                        {
                            // The first-touch rule keeps the earliest override as the restore
                            // value across repeated ghost and highlight calls.
                            if (!elementGraphics.ContainsKey(elementId))
                            {
                                elementGraphics[elementId] = view.GetElementOverrides(elementId);
                            }
                            try
                            {
                                view.SetElementOverrides(elementId, overrideGraphicSettings);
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
        /// No visibility filter is applied here; every view gets the host overrides attempted and
        /// the linked overlays created. Host ids are recorded and overridden directly, while linked
        /// ids are tracked by link UniqueId and drawn through the overlay controller.
        /// </summary>
        private void ColorElements(IEnumerable<View> views, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (elementInfos == null || !elementInfos.Any())
            {
                return;
            }

            var elementIds = elementInfos.Select(e => e.Element.Id).ToList();
            foreach (var view in views)
            {
                EnsureOverridesAllowed(view);

                if (!_originalGraphicsByView.ContainsKey(view.Id))
                {
                    _originalGraphicsByView[view.Id] = new Dictionary<ElementId, OverrideGraphicSettings>();
                }

                var elementGraphics = _originalGraphicsByView[view.Id];

                foreach (var info in elementInfos)
                {
                    var element = info.Element;
                    if (element == null)
                    {
                        continue;
                    }

                    var idsToApply = new List<ElementId>();
                    var subComponentIds = element is FamilyInstance fam ? fam.GetSubComponentIds() : new List<ElementId>();
                    var memberIds = element is AssemblyInstance assembly ? assembly.GetMemberIds() : new List<ElementId>();
                    idsToApply.Add(element.Id);
                    idsToApply.AddRange(subComponentIds);
                    idsToApply.AddRange(memberIds);

                    var isLink = info.LinkInstance != null;
                    var linkInstance = info.LinkInstance;
                    foreach (var elementId in idsToApply)
                    {
                        // Linked ids are never written to the per-view original records; their
                        // restore path is overlay removal by UniqueId.
                        if (isLink)
                        {
                            if (!OverridedLinkedElements.ContainsKey(linkInstance.UniqueId))
                            {
                                OverridedLinkedElements.Add(linkInstance.UniqueId, new List<ElementId>());
                            }
                            // Sub-component and member ids of a linked element are resolved in the
                            // linked element's own document, where they belong.
                            var linkedElement = element.Document.GetElement(elementId);
                            if (linkedElement != null)
                            {
                                if (!OverridedLinkedElements[linkInstance.UniqueId].Contains(linkedElement.Id))
                                {
                                    OverridedLinkedElements[linkInstance.UniqueId].Add(linkedElement.Id);
                                }

                                // The overlay controller receives the result of
                                // DeepCloneWithReflection instead of the shared settings instance.
                                var overlayOverrideGraphicSettings = overrideGraphicSettings.DeepCloneWithReflection();
                                _linkedOverlayController.CreateOrUpdateOverlay(view, linkInstance, linkedElement, overlayOverrideGraphicSettings);
                            }
                        }
                        else
                        {
                            // Host entries follow the same first-touch recording as the id-based
                            // ColorElements.
                            if (!elementGraphics.ContainsKey(elementId))
                            {
                                elementGraphics[elementId] = view.GetElementOverrides(elementId);
                            }
                            try
                            {
                                view.SetElementOverrides(elementId, overrideGraphicSettings);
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
        /// Changes only the projection line colour, on top of each element's current override, so
        /// ghosting or highlighting already present keeps its fill. The pre-change override is
        /// recorded on first touch like the colour passes.
        /// </summary>
        private void SelectElements<T>(IEnumerable<View> views, IEnumerable<T> elements, IColorSetting colorSetting) where T : Element
        {
            if (elements == null || !elements.Any() || colorSetting == null)
            {
                return;
            }

            // R, G and B are cast to byte, so the setting's values are expected in 0 to 255.
            var colour = new Autodesk.Revit.DB.Color(
                    (byte) colorSetting.R, (byte) colorSetting.G, (byte) colorSetting.B);
            var elementIds = elements.Select(e => e.Id).ToList();
            foreach (var view in views)
            {
                EnsureOverridesAllowed(view);
                var visibleIds = GetVisibleElementsInView(view, view.Document, elementIds);
                if (visibleIds.Count == 0)
                {
                    continue;
                }

                if (!_originalGraphicsByView.ContainsKey(view.Id))
                {
                    _originalGraphicsByView[view.Id] = new Dictionary<ElementId, OverrideGraphicSettings>();
                }

                var elementGraphics = _originalGraphicsByView[view.Id];
                foreach (var e in elements.Where(e => visibleIds.Contains(e.Id)))
                {
                    if (e != null)
                    {
                        var elementIdsToModify = new List<ElementId> { e.Id };
                        if (e is FamilyInstance fam)
                        {
                            elementIdsToModify.AddRange(fam.GetSubComponentIds());
                        }

                        if (e is AssemblyInstance assembly)
                        {
                            elementIdsToModify.AddRange(assembly.GetMemberIds());
                        }

                        foreach (var elementId in elementIdsToModify)
                        {
                            if (!elementGraphics.ContainsKey(elementId))
                            {
                                elementGraphics[elementId] = view.GetElementOverrides(elementId);
                            }
                            // The current override is read again after recording, so the edit
                            // starts from what the view shows now and not from the recorded
                            // original.
                            OverrideGraphicSettings overrideGraphicSettings = view.GetElementOverrides(elementId);
                            if (colorSetting.ColorLines)
                            {
                                overrideGraphicSettings.SetProjectionLineColor(colour);
                            }

                            try
                            {
                                view.SetElementOverrides(elementId, overrideGraphicSettings);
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
        /// For each view, isolates the given elements that view shows, plus assembly members and
        /// family sub-components. Views showing none of them are skipped.
        /// </summary>
        private void IsolateForViews<T>(IEnumerable<View> views, IEnumerable<T> elements, bool runningHeadless) where T : Element
        {
            if (elements == null || !elements.Any())
            {
                return;
            }

            var elementIds = elements.Select(x => x.Id).ToList();
            foreach (var view in views)
            {
                var visibleIds = GetVisibleElementsInView(view, view.Document, elementIds);
                if (visibleIds.Count == 0) continue;
                // Members and sub-components are added after the visibility filter, so they are
                // isolated along with a visible parent.
                var filteredElements = elements.Where(e => visibleIds.Contains(e.Id)).ToList();
                var elementToIsolateIds = filteredElements.Select(x => x.Id).ToList();
                var assemblies = filteredElements.OfType<AssemblyInstance>().ToList();
                if (assemblies.Any())
                {
                    assemblies.ForEach(x => elementToIsolateIds.AddRange(x.GetMemberIds()));
                }

                var families = filteredElements.OfType<FamilyInstance>().ToList();
                if (families.Any())
                {
                    families.ForEach(x => elementToIsolateIds.AddRange(x.GetSubComponentIds()));
                }

                try
                {
                    // An active temporary hide/isolate is switched off first so the new isolation
                    // replaces it. Failures per view are swallowed.
                    var isTempModeEnabled = view.TemporaryViewModes?.IsModeActive(TemporaryViewMode.TemporaryHideIsolate) ?? false;
                    if (isTempModeEnabled)
                    {
                        view.TemporaryViewModes.DeactivateMode(TemporaryViewMode.TemporaryHideIsolate);
                    }

                    view.IsolateElementsTemporary(elementToIsolateIds);
                }
                catch
                {
                }
             }
        }

        /// <summary>
        /// Isolates host elements together with whole link instances, since a link instance id is
        /// the only handle this view call can take for linked content. The same id list is used for
        /// every view, without per-view visibility filtering.
        /// </summary>
        private void IsolateForViews(IEnumerable<View> views, IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> elementInfos)
        {
            if (elementInfos == null || !elementInfos.Any() || views == null || !views.Any())
            {
                return;
            }

            var hostElements = elementInfos.Where(x => x.LinkInstance == null).Select(x => x.Element).ToList();
            List<ElementId> elementToIsolateIds = hostElements.Select(x => x.Id).ToList();
            // One id per tuple that has a link instance, so the same link may appear more than
            // once in the list.
            var linkInstance = elementInfos.Where(x => x.LinkInstance != null).Select(x => x.LinkInstance).ToList();
            if (linkInstance.Count > 0)
            {
                linkInstance.ForEach(l => elementToIsolateIds.Add(l.Id));
            }

            var assemblies = hostElements.OfType<AssemblyInstance>().ToList();
            if (assemblies.Count > 0)
            {
                assemblies.ForEach(x => elementToIsolateIds.AddRange(x.GetMemberIds()));
            }

            var families = hostElements.OfType<FamilyInstance>().ToList();
            if (families.Count > 0)
            {
                families.ForEach(x => elementToIsolateIds.AddRange(x.GetSubComponentIds()));
            }

            // Nested in the caller's transaction. ResetIsolate opens its own transaction as well
            // and sets IsIsolated to false, and the public caller then sets it back to true.
            WrapInTransaction(() =>
            {
                foreach (var view in views)
                {
                    // Null views are tolerated here and in the isolate call below.
                    if (view != null && (view.TemporaryViewModes?.IsModeActive(TemporaryViewMode.TemporaryHideIsolate) ?? false))
                    {
                        ResetIsolate(view);
                    }

                    view?.IsolateElementsTemporary(elementToIsolateIds);
                }
            }, "Isolate Elements");
        }

        /// <summary>
        /// Deactivating is attempted on every view; failures, for example on views without
        /// temporary modes, are swallowed.
        /// </summary>
        private void ResetIsolateForViews(IEnumerable<View> views)
        {
            foreach (var view in views)
            {
                try
                {
                    view.TemporaryViewModes?.DeactivateMode(TemporaryViewMode.TemporaryHideIsolate);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sets the selection as references, so linked elements can be selected through link
        /// references, and then zooms each open view to the union of the selected elements' boxes.
        /// </summary>
        private void SelectElementsInModel(
            IEnumerable<(View View, UIView UiView)> viewInfos,
            IEnumerable<(Element Element, RevitLinkInstance LinkInstance)> selectedElementInfos,
            bool selectElements = true)
        {
            // Filter out any null elements before processing
            var validSelectedInfos = selectedElementInfos?.Where(x => x.Element != null).ToList();
            if (validSelectedInfos == null || validSelectedInfos.Count == 0)
            {
                return;
            }

            // The selection is cleared first; if no reference can be built, it simply stays empty.
            if (selectElements)
            {
                UiDoc.Selection.SetElementIds(new List<ElementId>());
                var references = new List<Reference>();
                foreach (var e in validSelectedInfos)
                {
                    if (e.LinkInstance != null)
                    {
                        // A linked element is selected through a reference to it converted into a
                        // link reference for its instance.
                        var linkReference = new Reference(e.Element).CreateLinkReference(e.LinkInstance);
                        if (linkReference != null)
                        {
                            references.Add(linkReference);
                        }
                        continue;
                    }

                    references.Add(new Reference(e.Element));
                }

                if (references.Any())
                {
                    UiDoc.Selection.SetReferences(references);
                }
            }

            // Views that are null, not open, or assembly views are not zoomed.
            foreach (var (view, uiView) in viewInfos)
            {
                if (view == null || uiView == null || view.IsAssemblyView)
                {
                    continue;
                }

                XYZ fMin = null;
                XYZ fMax = null;

                foreach (var info in validSelectedInfos)
                {
                    // Uses the view-specific box when there is one, otherwise the element's model
                    // box.
                    var boundingBox = info.Element.get_BoundingBox(view) ?? info.Element.get_BoundingBox(null);
                    if (boundingBox != null)
                    {
                        var min = boundingBox.Min;
                        var max = boundingBox.Max;
                        if (info.LinkInstance != null)
                        {
                            // Transform the bounding box through the link's transformation
                            var transform = info.LinkInstance.GetTotalTransform();
                            // All eight corners are transformed because a rotated link can move
                            // the minimum elsewhere. For example, rotating the box (0,0)–(2,1) by
                            // 90 degrees about Z gives x in [−1, 0] and y in [0, 2], not the
                            // transformed Min and Max corners.
                            var corners = new List<XYZ>
                            {
                                transform.OfPoint(new XYZ(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Min.Z)),
                                transform.OfPoint(new XYZ(boundingBox.Max.X, boundingBox.Min.Y, boundingBox.Min.Z)),
                                transform.OfPoint(new XYZ(boundingBox.Min.X, boundingBox.Max.Y, boundingBox.Min.Z)),
                                transform.OfPoint(new XYZ(boundingBox.Max.X, boundingBox.Max.Y, boundingBox.Min.Z)),
                                transform.OfPoint(new XYZ(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Max.Z)),
                                transform.OfPoint(new XYZ(boundingBox.Max.X, boundingBox.Min.Y, boundingBox.Max.Z)),
                                transform.OfPoint(new XYZ(boundingBox.Min.X, boundingBox.Max.Y, boundingBox.Max.Z)),
                                transform.OfPoint(new XYZ(boundingBox.Max.X, boundingBox.Max.Y, boundingBox.Max.Z))
                            };

                            // Recalculate min and max after transformation
                            min = new XYZ(
                                corners.Min(p => p.X),
                                corners.Min(p => p.Y),
                                corners.Min(p => p.Z));
                            max = new XYZ(
                                corners.Max(p => p.X),
                                corners.Max(p => p.Y),
                                corners.Max(p => p.Z));
                        }

                        // The first box seeds the union. Later boxes widen it per axis:
                        // (0,0,0)–(1,1,1) and (2,−1,0)–(3,0,4) give (0,−1,0)–(3,1,4).
                        if (fMin == null)
                        {
                            fMin = min;
                            fMax = max;
                            continue;
                        }

                        fMin = new XYZ(
                            Math.Min(fMin.X, min.X),
                            Math.Min(fMin.Y, min.Y),
                            Math.Min(fMin.Z, min.Z));

                        fMax = new XYZ(
                            Math.Max(fMax.X, max.X),
                            Math.Max(fMax.Y, max.Y),
                            Math.Max(fMax.Z, max.Z));
                    }
                }

                if (fMin != null && fMax != null)
                {
                    // Pads the union by 2 internal units (feet) on every axis. For example,
                    // (0,0,0)–(10,5,3) is zoomed as (−2,−2,−2)–(12,7,5).
                    var margin = new XYZ(2, 2, 2);
                    uiView.ZoomAndCenterRectangle(fMin - margin, fMax + margin);
                }
            }
        }

        /// <summary>
        /// All transaction work goes through here; once UiDoc is null, for example after Dispose,
        /// the action is not run at all.
        /// </summary>
        private void WrapInTransaction(Action action, string name)
        {
            var doc = UiDoc?.Document;
            if (doc == null)
            {
                return;
            }

            TransactionUtils.WrapInTransaction(doc, action, name);
        }
        #endregion
        
        /// <summary>
        /// Accepts every element and every reference; OnHideFrom uses it for the pick prompt.
        /// </summary>
        private class SelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem)
            {
                return true;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return true;
            }
        }

        #region View Template Management

        /// <summary>
        /// Temporarily removes the view template so graphics overrides can be applied,
        /// saving the original template ID for later restoration.
        /// </summary>
        private void EnsureOverridesAllowed(View view)
        {
            // Views with no template need no change. Otherwise the template is removed only if it
            // controls model graphic overrides.
            if (view == null || view.ViewTemplateId == ElementId.InvalidElementId)
            {
                return;
            }

            // Check if the view template controls graphics overrides
            // If template controls graphics, we need to temporarily remove it
            if (!IsViewTemplateBlockingOverrides(view))
            {
                return;
            }

            // Save the original template ID
            _savedViewTemplatesByView[view.Id] = view.ViewTemplateId;

            // Temporarily remove the template - suppress updater to prevent reset
            ViewTemplateChangeUpdater.IsSuppressed = true;
            // The updater is suppressed so removing the template is not treated as a user template
            // change, which would reset this controller. The finally block sets the flag back to
            // false even if the removal throws.
            try
            {
                view.ViewTemplateId = ElementId.InvalidElementId;
            }
            catch
            {
                // If we can't remove the template, that's ok - continue anyway
            }
            finally
            {
                ViewTemplateChangeUpdater.IsSuppressed = false;
            }
        }

        /// <summary>
        /// Checks whether the view's template controls the model graphics overrides,
        /// in which case the template has to be removed before overrides can be applied.
        /// </summary>
        private bool IsViewTemplateBlockingOverrides(View view)
        {
            // A view with no template, or whose template id no longer resolves to a view, is not
            // blocked.
            if (view.ViewTemplateId == ElementId.InvalidElementId)
            {
                return false;
            }

            var template = view.Document.GetElement(view.ViewTemplateId) as View;
            if (template == null)
            {
                return false;
            }

            // A template controls every parameter that is not in its non-controlled list, so
            // VIS_GRAPHICS_MODEL missing from that list means the template owns model overrides.
            var nonControlledParameterIds = template.GetNonControlledTemplateParameterIds();
            var graphicOverridesParameterId = new ElementId(BuiltInParameter.VIS_GRAPHICS_MODEL);
            return !nonControlledParameterIds.Contains(graphicOverridesParameterId);
        }

        /// <summary>
        /// Restores any saved view templates during ResetAll.
        /// Suspends updater during restoration to avoid triggering tracking dictionary resets.
        /// </summary>
        private void RestoreViewTemplates()
        {
            // Nothing to restore unless EnsureOverridesAllowed removed at least one template.
            if (_savedViewTemplatesByView.Count == 0)
            {
                return;
            }

            // Suppress the updater during restoration to avoid recursive resets
            ViewTemplateChangeUpdater.IsSuppressed = true;
            try
            {
                // Iterates a copy of the saved pairs; views that no longer exist are skipped, and
                // a failed restore moves on to the next view.
                var savedTemplates = _savedViewTemplatesByView.ToList();
                foreach (var kvp in savedTemplates)
                {
                    var view = UiDoc?.Document?.GetElement(kvp.Key) as View;
                    if (view == null || !view.IsValidObject) continue;

                    try
                    {
                        view.ViewTemplateId = kvp.Value;
                    }
                    catch
                    {
                        // If restoration fails, continue with the next view
                    }
                }
            }
            finally
            {
                ViewTemplateChangeUpdater.IsSuppressed = false;
            }

            // Cleared even when some restores failed, so a later reset does not try them again.
            _savedViewTemplatesByView.Clear();
        }

        /// <summary>
        /// Called when a view template is applied. Reset all graphics and clear saved templates to respect the new template.
        /// </summary>
        private void ResetAllOnTemplateChange()
        {
            // The saved templates are cleared first, so the ResetAll below restores overrides but
            // does not put back templates that the user's new template replaced.
            _savedViewTemplatesByView.Clear();
            ResetAll(false, true);
        }

        #endregion

        /// <summary>
        /// Registration uses the document hash from the moment of construction; with no document
        /// the entry is keyed 0.
        /// </summary>
        private static void Register(ViewsController instance)
        {
            _activeInstances.Add((instance, instance.UiDoc?.Document?.GetHashCode() ?? 0));
        }

        /// <summary>
        /// Matches by reference, so only this exact instance is removed, even if another instance
        /// shares its document.
        /// </summary>
        private static void Unregister(ViewsController instance)
        {
            _activeInstances.RemoveAll(entry => ReferenceEquals(entry.Instance, instance));
        }
    }
}
