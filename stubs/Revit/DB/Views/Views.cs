// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType { Schedule, PanelSchedule, ColumnSchedule }

    public enum ViewFamily { FloorPlan, ThreeDimensional }

    public enum PlanViewPlane { BottomClipPlane, CutPlane, TopClipPlane, ViewDepthPlane }

    public enum TemporaryViewMode { RevealHiddenElements, TemporaryHideIsolate, TemporaryViewProperties }

    public enum DisplayStyle { FlatColors }

    public enum BoxPlacement { Center, TopLeft }

    /// <summary>A view: keeps its settings, the overrides, filters and hidden categories set on it.</summary>
    public class View : Element
    {
        private readonly Dictionary<ElementId, OverrideGraphicSettings> elementOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> categoryOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> filterOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private readonly Dictionary<ElementId, bool> filterVisibility = new Dictionary<ElementId, bool>();
        private readonly Dictionary<ElementId, bool> hiddenCategories = new Dictionary<ElementId, bool>();
        private readonly Dictionary<WorksetId, WorksetVisibility> worksetVisibility = new Dictionary<WorksetId, WorksetVisibility>();


        public ViewType ViewType { get; internal set; }

        public bool IsTemplate { get; internal set; }

        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;

        public ElementId AssociatedAssemblyInstanceId { get; internal set; } = ElementId.InvalidElementId;

        public bool IsAssemblyView => AssociatedAssemblyInstanceId != ElementId.InvalidElementId;

        public int Scale { get; set; } = 1;

        public ViewDetailLevel DetailLevel { get; set; }

        public DisplayStyle DisplayStyle { get; set; }

        public XYZ Origin { get; internal set; } = XYZ.Zero;

        public XYZ ViewDirection { get; internal set; } = XYZ.BasisZ;

        public XYZ UpDirection { get; internal set; } = XYZ.BasisY;

        public XYZ RightDirection { get; internal set; } = XYZ.BasisX;

        public BoundingBoxUV Outline { get; internal set; } = new BoundingBoxUV(0, 0, 0, 0);

        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();

        public bool CropBoxActive { get; set; }

        public bool CropBoxVisible { get; set; }

        public SketchPlane SketchPlane { get; set; }

        public bool AreAnnotationCategoriesHidden { get; set; }

        public bool AreCoordinationModelHandlesHidden { get; set; }

        public bool RevealConstraintsMode { get; set; }

        public TemporaryViewModes TemporaryViewModes { get; } = new TemporaryViewModes();

        /// <summary>
        /// Always true here; Revit returns false for views that take no graphic overrides, such as
        /// schedules.
        /// </summary>
        public bool AreGraphicsOverridesAllowed() => true;

        /// <summary>
        /// Always true here, whereas Revit returns false for categories that cannot be hidden in
        /// the view.
        /// </summary>
        public bool CanCategoryBeHidden(ElementId categoryId) => true;

        public void SetCategoryHidden(ElementId categoryId, bool hide) => hiddenCategories[categoryId] = hide;

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            elementOverrides.TryGetValue(elementId, out var settings) ? settings : new OverrideGraphicSettings();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) =>
            elementOverrides[elementId] = overrideGraphicSettings;

        public OverrideGraphicSettings GetCategoryOverrides(ElementId categoryId) =>
            categoryOverrides.TryGetValue(categoryId, out var settings) ? settings : new OverrideGraphicSettings();

        public void SetCategoryOverrides(ElementId categoryId, OverrideGraphicSettings overrideGraphicSettings) =>
            categoryOverrides[categoryId] = overrideGraphicSettings;

        public void AddFilter(ElementId filterId)
        {
            if (!filterOverrides.ContainsKey(filterId))
                filterOverrides[filterId] = new OverrideGraphicSettings();
        }

        public ICollection<ElementId> GetFilters() => filterOverrides.Keys.ToList();

        public bool IsFilterApplied(ElementId filterId) => filterOverrides.ContainsKey(filterId);

        public void SetFilterOverrides(ElementId filterId, OverrideGraphicSettings overrideGraphicSettings) =>
            filterOverrides[filterId] = overrideGraphicSettings;

        public void SetFilterVisibility(ElementId filterId, bool visible) => filterVisibility[filterId] = visible;

        public void SetWorksetVisibility(WorksetId worksetId, WorksetVisibility visible) => worksetVisibility[worksetId] = visible;

        /// <summary>
        /// Always an empty set in this stub; Revit gives the ids of the parameters that the
        /// template does not control.
        /// </summary>
        public ISet<ElementId> GetNonControlledTemplateParameterIds() => new HashSet<ElementId>();

        /// <summary>
        /// Does nothing here; Revit copies the template's settings onto the view.
        /// </summary>
        public void ApplyViewTemplateParameters(View viewTemplate)
        {
        }

        /// <summary>Adds a template of this view's type to the document.</summary>
        public View CreateViewTemplate() => Document.AddElement(new View { IsTemplate = true, ViewType = ViewType, Name = Name });

        /// <summary>
        /// The element ids are ignored: the mode is only marked active and no element is hidden,
        /// unlike Revit, which hides every element not in the list.
        /// </summary>
        public void IsolateElementsTemporary(ICollection<ElementId> elementIds)
        {
            TemporaryViewModes.Activate(TemporaryViewMode.TemporaryHideIsolate);
        }

        public void EnableRevealHiddenMode() => TemporaryViewModes.Activate(TemporaryViewMode.RevealHiddenElements);

        public void DisableTemporaryViewMode(TemporaryViewMode mode) => TemporaryViewModes.DeactivateMode(mode);

        /// <summary>
        /// Always true here, and EnableTemporaryViewPropertiesMode below ignores the template id
        /// and always succeeds; Revit checks the view and applies that template.
        /// </summary>
        public bool CanEnableTemporaryViewPropertiesMode() => true;

        public bool EnableTemporaryViewPropertiesMode(ElementId viewTemplateId)
        {
            TemporaryViewModes.Activate(TemporaryViewMode.TemporaryViewProperties);
            return true;
        }

        public bool IsTemporaryViewPropertiesModeEnabled() => TemporaryViewModes.IsModeActive(TemporaryViewMode.TemporaryViewProperties);
    }

    /// <summary>The temporary modes active on a view.</summary>
    public class TemporaryViewModes
    {
        private readonly HashSet<TemporaryViewMode> active = new HashSet<TemporaryViewMode>();

        internal void Activate(TemporaryViewMode mode) => active.Add(mode);

        public bool IsModeActive(TemporaryViewMode mode) => active.Contains(mode);

        public void DeactivateMode(TemporaryViewMode mode) => active.Remove(mode);
    }

    /// <summary>A 3D view: keeps its orientation, section box and lock.</summary>
    public class View3D : View
    {
        private ViewOrientation3D savedOrientation;
        private BoundingBoxXYZ sectionBox = new BoundingBoxXYZ();

        public bool IsSectionBoxActive { get; set; }

        public bool IsLocked { get; private set; }

        /// <summary>
        /// The view keeps the default directions set on View, a view from above, rather than the
        /// tilted isometric direction Revit gives a new isometric view.
        /// </summary>
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            var view = document.AddElement(new View3D());
            view.ChangeTypeId(viewFamilyTypeId);
            return view;
        }

        public ViewOrientation3D GetOrientation() => new ViewOrientation3D(Origin, UpDirection, ViewDirection.Negate());

        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            Origin = newViewOrientation3D.EyePosition;
            UpDirection = newViewOrientation3D.UpDirection;
            ViewDirection = newViewOrientation3D.ForwardDirection.Negate();
            RightDirection = UpDirection.CrossProduct(ViewDirection);
        }

        /// <summary>Looks along the direction, keeping the eye position.</summary>
        public void OrientTo(XYZ forwardDirection)
        {
            XYZ up = XYZ.BasisZ.CrossProduct(forwardDirection).IsZeroLength()
                ? XYZ.BasisY
                : forwardDirection.CrossProduct(XYZ.BasisZ).CrossProduct(forwardDirection).Normalize();
            SetOrientation(new ViewOrientation3D(Origin, up, forwardDirection.Normalize()));
        }

        public ViewOrientation3D GetSavedOrientation() => savedOrientation;

        public void SaveOrientationAndLock()
        {
            savedOrientation = GetOrientation();
            IsLocked = true;
        }

        public bool HasBeenLocked() => savedOrientation != null;

        public void Unlock() => IsLocked = false;

        /// <summary>
        /// Always false here, and ResetCameraTarget does nothing; in Revit both depend on the
        /// view's camera.
        /// </summary>
        public bool CanResetCameraTarget() => false;

        public void ResetCameraTarget()
        {
        }

        public BoundingBoxXYZ GetSectionBox() => sectionBox;

        public void SetSectionBox(BoundingBoxXYZ boundingBox) => sectionBox = boundingBox;
    }

    public class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition;
            UpDirection = upDirection;
            ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; }

        public XYZ UpDirection { get; }

        public XYZ ForwardDirection { get; }
    }

    public class ViewPlan : View
    {
        private PlanViewRange viewRange = new PlanViewRange();

        public PlanViewRange GetViewRange() => viewRange;

        public void SetViewRange(PlanViewRange newViewRange) => viewRange = newViewRange;

        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            var view = document.AddElement(new ViewPlan { LevelId = levelId });
            view.ChangeTypeId(viewFamilyTypeId);
            return view;
        }
    }

    /// <summary>A plan's view range (nothing reads its planes back).</summary>
    public class PlanViewRange
    {
        /// <summary>
        /// Neither setter stores anything, so the levels and offsets given for the planes are lost,
        /// unlike Revit, where the view range keeps them.
        /// </summary>
        public void SetLevelId(PlanViewPlane plane, ElementId levelId)
        {
        }

        public void SetOffset(PlanViewPlane plane, double offset)
        {
        }
    }

    public class ViewSection : View
    {
    }

    public class ViewSheet : View
    {
        public string SheetNumber { get; set; } = string.Empty;

        /// <summary>Adds a new sheet to the document; the title block is not placed.</summary>
        public static ViewSheet Create(Document document, ElementId titleBlockTypeId) => document.AddElement(new ViewSheet());
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; internal set; }
    }

    /// <summary>A view placed on a sheet: keeps the view and its box center.</summary>
    public class Viewport : Element
    {
        public ElementId ViewId { get; internal set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Only checks that the view is on no viewport yet; the sheet id is ignored, and Revit also
        /// rejects views that cannot be placed on a sheet.
        /// </summary>
        public static bool CanAddViewToSheet(Document document, ElementId viewSheetId, ElementId viewId) =>
            !document.Elements.OfType<Viewport>().Any(v => v.ViewId == viewId);

        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point) =>
            document.AddElement(new Viewport { ViewId = viewId, Location = new LocationPoint { Point = point } });

        /// <summary>The box around the viewport's center; the view's extent is not drawn here.</summary>
        public Outline GetBoxOutline() => new Outline(BoxCenter, BoxCenter);

        /// <summary>
        /// Like the box outline, a zero-size box at the viewport's center; Revit gives the extent
        /// of the viewport's label.
        /// </summary>
        public Outline GetLabelOutline() => new Outline(BoxCenter, BoxCenter);

        private XYZ BoxCenter => (Location as LocationPoint)?.Point ?? XYZ.Zero;
    }

    public class ViewSet
    {
    }

    /// <summary>The graphic overrides of an element, category or filter in a view.</summary>
    public class OverrideGraphicSettings
    {
        /// <summary>
        /// Every setter here ignores its argument and returns the same object, so no override is
        /// recorded; Revit stores each value in the settings.
        /// </summary>
        public OverrideGraphicSettings SetHalftone(bool halftone) { return this; }
        public OverrideGraphicSettings SetProjectionLineColor(Color color) { return this; }
        public OverrideGraphicSettings SetProjectionLineWeight(int lineWeight) { return this; }
        public OverrideGraphicSettings SetCutLineColor(Color color) { return this; }
        public OverrideGraphicSettings SetSurfaceTransparency(int transparency) { return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId fillPatternId) { return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternVisible(bool visible) { return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId fillPatternId) { return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color) { return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternVisible(bool visible) { return this; }
        public OverrideGraphicSettings SetCutForegroundPatternId(ElementId fillPatternId) { return this; }
        public OverrideGraphicSettings SetCutForegroundPatternColor(Color color) { return this; }
        public OverrideGraphicSettings SetCutForegroundPatternVisible(bool visible) { return this; }
        public OverrideGraphicSettings SetCutBackgroundPatternId(ElementId fillPatternId) { return this; }
        public OverrideGraphicSettings SetCutBackgroundPatternColor(Color color) { return this; }
        public OverrideGraphicSettings SetCutBackgroundPatternVisible(bool visible) { return this; }
    }

    public static class ThinLinesOptions
    {
        public static bool AreThinLinesEnabled { get; set; }
    }
}
