/*
 * Drives a Revit 3D view for reviewing hanger clashes. At construction it takes over the active 3D
 * view, records its section box and orientation, attaches a parameter filter over assembly
 * categories, and builds the red, blue and grey override presets. After that it colors, selects,
 * crops and restores that view on request, with each view or model change in its own Revit
 * transaction. Clash data comes from saved settings at startup and later from a lazily built
 * HangerSetFactory bound to the same view, while the explicit IClash_DataModel members forward to
 * the internal methods.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using BradeLia.Common.Interfaces;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ObroLix.Hangers.DataModel
{
    public class HangerClashes_DataModel :IClash_DataModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Name used both to find and to create the view filter, so repeated runs in one document
        /// reuse a single ParameterFilterElement instead of adding another.
        /// </summary>
        private static string _notMissingElementsFilterName = "Not_HangerClashes";
        /// <summary>
        /// Static, so it is filled once from CategoryHelpers.AssemblyCategories and shared by every
        /// instance; these are the categories the view filter covers.
        /// </summary>
        private static List<BuiltInCategory> _notHangerCategories = CategoryHelpers.AssemblyCategories.ToList();
        private List<HangerClash> _hangerClashes;
        private FillPatternElement _solidFillPattern;

        /// <summary>
        /// These three presets are built once by initializeOverrideGraphicsSettings, all using the
        /// document's solid fill pattern.
        /// </summary>
        private OverrideGraphicSettings _dimmedOGS;
        private OverrideGraphicSettings _selectedHangerOGS;
        private OverrideGraphicSettings _selectedClashedElementsOGS;

        /// <summary>
        /// The factory is created on first use, after the constructor has set HangerClashesView, so
        /// it is bound to the view this class prepared.
        /// </summary>
        private Lazy<HangerSetFactory> _hangerSetFactoryLoader;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the HangerClashes setter
        /// raises the event for "HangerClashes".
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal SettingsXML<HangerClashesSettings> Settings { get; set; }

        /// <summary>
        /// Every assignment raises PropertyChanged, even when the same list is assigned again;
        /// adding or removing items in place raises nothing.
        /// </summary>
        public List<HangerClash> HangerClashes { get => _hangerClashes; set { _hangerClashes = value; OnPropertyChanged(); } }

        /// <summary>
        /// Captured from the active view before any change, so ResetSectionBox can put the box and
        /// its on/off state back.
        /// </summary>
        public bool OriginalSectionBoxIsActive { get; private set; }
        internal BoundingBoxXYZ OriginalSectionBox { get; set; }
        internal ViewOrientation3D OriginalViewOrientation { get; set; }
        public bool ShowReviewed { get; set; }
        /// <summary>
        /// Read each time _unselectedOGS is evaluated, so a change affects only the next Color or
        /// ResetSectionBox call and leaves elements already colored as they are.
        /// </summary>
        public bool DimNonClashes { get; set; }

        private UIDocument _uiDoc { get; set; }
        private View3D HangerClashesView { get; set; }

        /// <summary>
        /// Dimmed grey when DimNonClashes is set, otherwise the original overrides, which are empty.
        /// When that choice is null, an empty OverrideGraphicSettings is used too; either clears
        /// element overrides.
        /// </summary>
        private OverrideGraphicSettings _unselectedOGS => (DimNonClashes ? _dimmedOGS : OriginalGraphicOverrides) ?? new OverrideGraphicSettings();

        /// <summary>
        /// The first read runs the Lazy factory delegate; later reads return the same
        /// HangerSetFactory.
        /// </summary>
        private HangerSetFactory _hangerSetFactory => _hangerSetFactoryLoader.Value;

        /// <summary>
        /// The order matters: the view is prepared and its original state captured, the presets are
        /// built, and the view is activated before clash data is loaded.
        /// </summary>
        internal HangerClashes_DataModel(UIDocument uiDoc, SettingsXML<HangerClashesSettings> settings)
        {
            Settings = settings;
            _uiDoc = uiDoc;
            // The argument is evaluated before createHangerClashesView sets
            // OriginalGraphicOverrides and before initializeOverrideGraphicsSettings builds the
            // dimmed settings. The filter therefore always receives an empty
            // OverrideGraphicSettings here.
            HangerClashesView = createHangerClashesView(_uiDoc.Document, _unselectedOGS);
            // The document must contain a solid fill pattern; otherwise First throws and the
            // exception leaves the constructor.
            initializeOverrideGraphicsSettings();
            _uiDoc.SetActiveView_Safe(HangerClashesView);

            // A missing settings object or a missing list both give an empty list, so
            // HangerClashes is not null after construction.
            HangerClashes = Settings?.XMLSettings?.HangerClashes ?? new List<HangerClash>();


            // The delegate reads HangerClashesView only when it is first invoked, not at this
            // point.
            _hangerSetFactoryLoader = new Lazy<HangerSetFactory>(() => new HangerSetFactory(HangerClashesView));
        }
        /// <summary>
        /// Crops the view to the given elements, commits that, and then opens a pick prompt with
        /// those elements preselected so the user can inspect them until pressing Esc. Any
        /// exception, including the one the prompt throws on Esc, is swallowed. If it happens
        /// before Commit, disposing the started transaction rolls the section box back.
        /// </summary>
        internal void SetSectionBox(List<int> idsToFilterTo)
        {
            using (Transaction t = new Transaction(_uiDoc.Document, "Hanger Clashes"))
            {
                try
                {
                    t.Start();

                    var elementIds = idsToFilterTo.Select(x => new ElementId(x)).ToList();
                    // The combined bounding box of all the ids is grown by 3 on each side before
                    // it is applied, so the elements are not cut at the box faces.
                    var bb = _uiDoc.Document.GetElementsBBox(elementIds).GetEnlargedBBox(3);
                    HangerClashesView.SetSectionBox(bb);

                    t.Commit();

                    // The selection filter is passed to the prompt as is.
                    var _selFilter = new DrawingAndProductivity.ISel();
                    var refs = elementIds.Select(x => new Reference(_uiDoc.Document.GetElement(x))).ToList();
                    // Runs after Commit so the new section box is already shown while the prompt
                    // waits; the picked result is discarded.
                    _uiDoc.Selection.PickObjects_Safe(Autodesk.Revit.UI.Selection.ObjectType.Element, _selFilter, "Temporary view of selected items from Fabrication Properties. Esc to return.", refs);
                }
                catch
                {
                    // Caught if esc is hit before exiting out of the dialog
                    return;
                }
            }
        }



        /// <summary>
        /// Red marks selected hangers, blue marks the elements clashing with them, and grey dims
        /// the rest. For example, the dimmed preset is RGB 200,200,200 at 50% surface transparency,
        /// and the two selection presets use 25%.
        /// </summary>
        private void initializeOverrideGraphicsSettings()
        {
            // ToList().First() throws InvalidOperationException when no fill pattern in the
            // document is a solid fill.
            _solidFillPattern = new FilteredElementCollector(_uiDoc.Document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().Where(p => p.GetFillPattern().IsSolidFill).ToList().First();
            _dimmedOGS = new ColorSetting() { SurfaceTransparencyPercent = 50, R = 200, G = 200, B = 200, ColorSurfaces = true, ColorLines = true }.GetOverrideGraphicSettings(_solidFillPattern);
            _selectedHangerOGS = new ColorSetting() { SurfaceTransparencyPercent = 25, R = 255, G = 0, B = 0, ColorSurfaces = true, ColorLines = true }.GetOverrideGraphicSettings(_solidFillPattern);
            _selectedClashedElementsOGS = new ColorSetting() { SurfaceTransparencyPercent = 25, R = 0, G = 0, B = 255, ColorSurfaces = true, ColorLines = true }.GetOverrideGraphicSettings(_solidFillPattern);
        }

        /// <summary>
        /// Reuses the active view rather than creating one. Its section box and orientation are
        /// captured before any change so the reset methods can restore them; the original
        /// overrides are empty settings, which give elements back their plain look.
        /// Returns null when the active view is not a 3D view.
        /// </summary>
        private View3D createHangerClashesView(Document doc, OverrideGraphicSettings _nonHangerOGS)
        {
            View3D v = doc.ActiveView as View3D;
            // The original state is recorded only for a 3D view; otherwise the Original properties
            // stay unset.
            if (v != null)
            {
                OriginalSectionBoxIsActive = v.IsSectionBoxActive;
                OriginalSectionBox = v.GetSectionBox();
                OriginalGraphicOverrides = new OverrideGraphicSettings();
                OriginalViewOrientation = v.GetOrientation();
            }

            // The transaction starts even when v is null; the early return then disposes a started
            // transaction, which rolls it back with nothing changed.
            using (Transaction t = new Transaction(doc, "Hanger Clashes"))
            {
                t.Start();

                try
                {
                    if (v == null)
                        return null;

                    // A view template would govern the view's filters and overrides, so the view
                    // is detached from it before they are edited.
                    if (v.ViewTemplateId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                        v.ViewTemplateId = ElementId.InvalidElementId;

                    // Linear search by exact name across all parameter filters in the document.
                    var filter = new FilteredElementCollector(doc)
                    .OfClass(typeof(ParameterFilterElement))
                    .OfType<ParameterFilterElement>()
                    .ToList()
                    .FirstOrDefault(pfe => pfe.Name == _notMissingElementsFilterName);

                    // Created with categories only and no rules, so it matches every element in
                    // those categories.
                    if (filter == null)
                        filter = ParameterFilterElement.Create(doc, _notMissingElementsFilterName, _notHangerCategories.Select(bic => new ElementId(bic)).ToList());

                    // AddFilter fails on a filter already applied to the view, hence the check.
                    if (!v.IsFilterApplied(filter.Id))
                        v.AddFilter(filter.Id);

                    // Overrides are set again on every run, even when the filter was already on
                    // the view.
                    v.SetFilterOverrides(filter.Id, _nonHangerOGS);

                    t.Commit();

                }
                catch (Exception Ex)
                {
                    // Rolling back also restores any template and filter changes made above; the
                    // view is still returned after the failure.
                    t.RollBack();
                    BradeLia.Logging.Log.Instance.Error(Ex);
                }
            }

            // Returns null when the active view is not a 3D view.
            return v;
        }

        public OverrideGraphicSettings OriginalGraphicOverrides { get; set; }

        /// <summary>
        /// The first call builds the factory through the Lazy loader.
        /// </summary>
        internal List<HangerClash> GetHangerClashes()=> _hangerSetFactory.GetHangerClashes();

        /// <summary>
        /// The three groups are colored in a fixed order, previous selection first, then hangers,
        /// then clashing elements, so an id in several lists keeps the last override applied. For
        /// example, id 7 in both the previous and clashing lists ends up blue.
        /// </summary>
        internal void Color(List<int> _previousSelectedIds, List<int> _selectedHangerIds, List<int> _selectedClashingIds)
        {

            try
            {
                // Ids are converted before the transaction opens, so a null list fails in the
                // outer try and only gets logged.
                var prevSelectedElemIds = _previousSelectedIds.Select(p => new ElementId(p)).ToList();
                var clashingElemIds = _selectedClashingIds.Select(p => new ElementId(p)).ToList();
                var hangerElemIds = _selectedHangerIds.Select(p => new ElementId(p)).ToList();

                using (Transaction t = new Transaction(_uiDoc.Document, "Hanger Clash"))
                {
                    t.Start();
                    try
                    {
                        //color _previousSelectedIds
                        color(prevSelectedElemIds, _unselectedOGS);
                        color(hangerElemIds, _selectedHangerOGS);
                        color(clashingElemIds, _selectedClashedElementsOGS);
                        t.Commit();

                    }
                    catch (Exception Ex)
                    {
                        // On failure none of the three groups is recolored, because the whole
                        // transaction is rolled back.
                        t.RollBack();
                        BradeLia.Logging.Log.Instance.Error(Ex);
                    }
                }
            }
            catch (Exception Ex)
            {
                BradeLia.Logging.Log.Instance.Error(Ex);
            }
        }

        /// <summary>
        /// Does nothing for an empty list. Otherwise it selects the hangers, zooms to whatever
        /// Revit reports as selected, and then clears the selection so the hangers are only framed
        /// and not left selected.
        /// </summary>
        public void SetSelection(List<int> _selectedHangerIds)
        {
            var selectedHangerElementIds = _selectedHangerIds.Select(p => new ElementId(p)).ToList();
            if (selectedHangerElementIds.Count > 0)
            {
                _uiDoc.Selection.SetElementIds(selectedHangerElementIds);
                // The selection is read back rather than reusing the input, so only ids that Revit
                // actually selected are zoomed to.
                var activeElementIds = _uiDoc.Selection.GetElementIds();

                if (!activeElementIds.Any())
                {
                    TaskDialog.Show("Hanger Not Found", "The selected hangers is no longer in the view");
                    return;
                }

                _uiDoc.ShowElements(activeElementIds);
                // Cleared only after ShowElements has used the ids.
                _uiDoc.Selection.SetElementIds(new List<ElementId>());
            }
        }

        /// <summary>
        /// Must run inside an open transaction, because SetElementOverrides changes the view. Ids
        /// whose element cannot be found are dropped, and a null or empty list returns immediately.
        /// </summary>
        private void color(List<ElementId> _elementIds, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (_elementIds == null || _elementIds.Count == 0)
                return;

            var elements = _elementIds.Select(p => _uiDoc.Document.GetElement(p)).Where(p => p != null).ToList();
            color(elements, overrideGraphicSettings);
        }

        /// <summary>
        /// For a family instance, its direct subcomponents get the same override as the parent;
        /// subcomponents of those subcomponents are not visited.
        /// </summary>
        private void color(List<Element> _elements, OverrideGraphicSettings overrideGraphicSettings)
        {
            foreach (var element in _elements)
            {
                if (element != null)
                {
                    var fi = element as FamilyInstance;
                    // Elements that are not family instances get an empty list, so only the
                    // element itself is overridden.
                    var subComponents = fi != null ? fi.GetSubComponentIds().Select(p => _uiDoc.Document.GetElement(p)).ToList() : new List<Element>();

                    HangerClashesView.SetElementOverrides(element.Id, overrideGraphicSettings);

                    foreach (var subComponent in subComponents)
                    {
                        HangerClashesView.SetElementOverrides(subComponent.Id, overrideGraphicSettings);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a closed solid cylinder with its axis along +Z, from bottomCoord up by length,
        /// with the given radius. It also adds the solid to the document as a generic model
        /// DirectShape in its own transaction, so no other transaction may be open when it is
        /// called. On any exception it logs the error and returns cyl, which is null if the failure
        /// came before GetResult.
        /// </summary>
        private Solid createVerticalCylinder(Document doc, XYZ bottomCoord, double length, double radius)
        {
            Solid cyl = null;

            try
            {
                //start a new BRep, note that we always build a solid with BRepType.Solid here
                BRepBuilder m_brepBuilder = new BRepBuilder(BRepType.Solid);

                // Right-handed frame at bottomCoord whose X axis is +Y and Y axis is -X, with Z
                // up; both planes below have normal +Z.
                Frame cylFrame = new Frame(bottomCoord, new XYZ(0, 1, 0), new XYZ(-1, 0, 0), new XYZ(0, 0, 1));

                // start by defining our four candidate faces, we will then add all edges
                // to them before adding the faces to the builder

                // Cylindrical surface
                CylindricalSurface cylSurf = CylindricalSurface.Create(cylFrame, radius);

                // Top Plane of  cylinder outside wall
                Plane cylTopPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, bottomCoord.Add(XYZ.BasisZ.Multiply(length)));

                // Bottom plane Plane of cylinder outside wall
                Plane cylBottomPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, bottomCoord);

                // The side is split into two faces on the same cylindrical surface, one per
                // half-turn, because each face loop here is bounded by two semicircles and two
                // seam lines.
                BRepBuilderGeometryId faceCyl = m_brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(cylSurf, null), false);
                BRepBuilderGeometryId outerCyl = m_brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(cylSurf, null), false);
                BRepBuilderGeometryId faceTopCyl = m_brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(cylTopPlane, null), false);
                // Only the bottom face is marked reversed: its plane normal is +Z, and reversing
                // it makes that face point down, out of the solid.
                BRepBuilderGeometryId faceBottomCyl = m_brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(cylBottomPlane, null), true);

                // Cylindrical Surface edges.  Outer cylinder wall
                Arc arc01 = Arc.Create(cylBottomPlane, radius, 0, Math.PI);  // bottom arc half circle 1
                // Wraps arc01, the bottom semicircle from angle 0 to π.
                BRepBuilderEdgeGeometry edOuterTop01 = BRepBuilderEdgeGeometry.Create(arc01);

                Curve tempArcOuterTop02 = Arc.Create(cylBottomPlane, radius, Math.PI, Math.PI * 2);  // bottom arc half circle 2
                BRepBuilderEdgeGeometry edOuterTop02 = BRepBuilderEdgeGeometry.Create(tempArcOuterTop02);

                Arc arcTop01 = Arc.Create(cylTopPlane, radius, 0, Math.PI);  // top arc half circle 1
                BRepBuilderEdgeGeometry edOuterBot01 = BRepBuilderEdgeGeometry.Create(arcTop01);

                Arc arcTop02 = Arc.Create(cylTopPlane, radius, Math.PI, Math.PI * 2);  // top arc half circle 2
                BRepBuilderEdgeGeometry edOuterBot02 = BRepBuilderEdgeGeometry.Create(arcTop02);


                //Vertical wall edges
                BRepBuilderEdgeGeometry topVertLine01 = BRepBuilderEdgeGeometry.Create(arc01.GetEndPoint(0), arcTop01.GetEndPoint(0));
                // The two seam lines join the starting points of matching bottom and top
                // semicircles, at angle 0 and angle π of each circle.
                BRepBuilderEdgeGeometry topVertLine02 = BRepBuilderEdgeGeometry.Create(tempArcOuterTop02.GetEndPoint(0), arcTop02.GetEndPoint(0));


                BRepBuilderGeometryId arc0TopId = m_brepBuilder.AddEdge(edOuterTop01);
                BRepBuilderGeometryId arc0BotId = m_brepBuilder.AddEdge(edOuterBot01);
                BRepBuilderGeometryId leg0Id = m_brepBuilder.AddEdge(topVertLine01);
                BRepBuilderGeometryId leg1Id = m_brepBuilder.AddEdge(topVertLine02);
                BRepBuilderGeometryId arc0TopInvId = m_brepBuilder.AddEdge(edOuterTop02);
                BRepBuilderGeometryId arc0BotInvId = m_brepBuilder.AddEdge(edOuterBot02);

                // Create the two loops (top and bottom faces)
                BRepBuilderGeometryId loop0Id = m_brepBuilder.AddLoop(faceTopCyl);
                BRepBuilderGeometryId loop1Id = m_brepBuilder.AddLoop(faceBottomCyl);

                //Outside wall
                BRepBuilderGeometryId loopOutsideFaceId = m_brepBuilder.AddLoop(faceCyl);
                BRepBuilderGeometryId loopInnerOutsideFaceId = m_brepBuilder.AddLoop(outerCyl);


                //Apply loops to faces wiith edges, outside wall
                m_brepBuilder.AddCoEdge(loopOutsideFaceId, leg1Id, false);
                m_brepBuilder.AddCoEdge(loopOutsideFaceId, arc0BotId, false);
                m_brepBuilder.AddCoEdge(loopOutsideFaceId, leg0Id, true);
                m_brepBuilder.AddCoEdge(loopOutsideFaceId, arc0TopId, true);
                m_brepBuilder.FinishLoop(loopOutsideFaceId);
                m_brepBuilder.FinishFace(faceCyl);

                //Outside wall
                m_brepBuilder.AddCoEdge(loopInnerOutsideFaceId, leg1Id, true);
                m_brepBuilder.AddCoEdge(loopInnerOutsideFaceId, arc0TopInvId, true);
                m_brepBuilder.AddCoEdge(loopInnerOutsideFaceId, leg0Id, false);
                m_brepBuilder.AddCoEdge(loopInnerOutsideFaceId, arc0BotInvId, true);
                m_brepBuilder.FinishLoop(loopInnerOutsideFaceId);
                m_brepBuilder.FinishFace(outerCyl);



                // The top loop uses the two top semicircles and the bottom loop uses the two
                // bottom semicircles, each closing one circle.
                m_brepBuilder.AddCoEdge(loop0Id, arc0BotInvId, false);
                m_brepBuilder.AddCoEdge(loop0Id, arc0BotId, true);
                m_brepBuilder.FinishLoop(loop0Id);
                m_brepBuilder.FinishFace(faceTopCyl);

                m_brepBuilder.AddCoEdge(loop1Id, arc0TopId, false);
                m_brepBuilder.AddCoEdge(loop1Id, arc0TopInvId, false);
                m_brepBuilder.FinishLoop(loop1Id);
                m_brepBuilder.FinishFace(faceBottomCyl);

                // Finish ends construction; GetResult then returns the solid the builder made.
                m_brepBuilder.Finish();

                cyl = m_brepBuilder.GetResult();
                using (Transaction trans = new Transaction(doc, "Create a DirectShape"))
                {
                    trans.Start();
                    DirectShape ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                    // The shape is set from the builder itself, not from the returned solid.
                    ds.SetShape(m_brepBuilder);
                    trans.Commit();
                }

            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
            }

            return cyl;
        }

        /// <summary>
        /// Builds the same kind of two-half cylinder as createVerticalCylinder, but with fixed
        /// numbers: center (50,-100), radius 50, from z=0 to z=100. It then adds it as a generic
        /// model DirectShape and selects it. Each arc passes through (0,-100) and (100,-100) with a
        /// midpoint at (50,-50) or (50,-150), all 50 from the center, so every arc lies on the
        /// cylindrical surface.
        /// </summary>
        private void createDirectShapeFromCylinder(Document doc)
        {
            //start a new BRep, note that we always build a solid with BRepType.Solid here
            BRepBuilder m_brepBuilder = new BRepBuilder(BRepType.Solid);

            // start by defining our four candidate faces, we will then add all edges
            // to them before adding the faces to the builder

            // Cylindrical surface
            CylindricalSurface cylSurf = CylindricalSurface.Create(new Frame(new XYZ(50, -100, 0), new XYZ(0, 1, 0), new XYZ(-1, 0, 0), new XYZ(0, 0, 1)), 50);

            // Alternative Planar surface
            Plane cylTopPlane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), new XYZ(0, 0, 100));

            // Alternative Planar surface
            Plane cylBottomPlane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), new XYZ(0, 0, 0));

            BRepBuilderGeometryId faceCyl = m_brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(cylSurf, null), false);
            BRepBuilderGeometryId outerCyl = m_brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(cylSurf, null), false);
            BRepBuilderGeometryId faceTopCyl = m_brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(cylTopPlane, null), false);
            BRepBuilderGeometryId faceBottomCyl = m_brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(cylBottomPlane, null), true);

            // Cylindrical Surface edges. (Outer Circle)
            BRepBuilderEdgeGeometry edCylSurf0 = BRepBuilderEdgeGeometry.Create(Arc.Create(new XYZ(0, -100, 0), new XYZ(100, -100, 0), new XYZ(50, -50, 0)));
            BRepBuilderEdgeGeometry edCylSurf1 = BRepBuilderEdgeGeometry.Create(Arc.Create(new XYZ(100, -100, 0), new XYZ(0, -100, 0), new XYZ(50, -150, 0)));
            BRepBuilderEdgeGeometry edCylSurf2 = BRepBuilderEdgeGeometry.Create(Arc.Create(new XYZ(0, -100, 100), new XYZ(100, -100, 100), new XYZ(50, -50, 100)));
            // Unlike the bottom pair, both top arcs run from (0,-100,100) to (100,-100,100), so
            // the coedge flags on them differ from those on the bottom arcs.
            BRepBuilderEdgeGeometry edCylSurf3 = BRepBuilderEdgeGeometry.Create(Arc.Create(new XYZ(0, -100, 100), new XYZ(100, -100, 100), new XYZ(50, -150, 100)));

            // Plane Surface pipe outer edges.  (Outer Circle)
            BRepBuilderEdgeGeometry edPipeOuter2 = BRepBuilderEdgeGeometry.Create(new XYZ(100, -100, 0), new XYZ(100, -100, 100));
            BRepBuilderEdgeGeometry edPipeOuter3 = BRepBuilderEdgeGeometry.Create(new XYZ(0, -100, 0), new XYZ(0, -100, 100));

            BRepBuilderGeometryId edCylSurf0Id = m_brepBuilder.AddEdge(edCylSurf0);
            BRepBuilderGeometryId edCylSurf2Id = m_brepBuilder.AddEdge(edCylSurf2);
            BRepBuilderGeometryId edPipeOuter2Id = m_brepBuilder.AddEdge(edPipeOuter2);
            BRepBuilderGeometryId edPipeOuter3Id = m_brepBuilder.AddEdge(edPipeOuter3);
            BRepBuilderGeometryId edCylSurf1Id = m_brepBuilder.AddEdge(edCylSurf1);
            BRepBuilderGeometryId edCylSurf3Id = m_brepBuilder.AddEdge(edCylSurf3);

            // Create the two loops (top and bottom faces)
            BRepBuilderGeometryId loop0Id = m_brepBuilder.AddLoop(faceTopCyl);
            BRepBuilderGeometryId loop1Id = m_brepBuilder.AddLoop(faceBottomCyl);

            BRepBuilderGeometryId loopCylFaceId = m_brepBuilder.AddLoop(faceCyl);
            BRepBuilderGeometryId outerCylFaceId = m_brepBuilder.AddLoop(outerCyl);

            //Set up loops to rotated 180 degrees along with associated faces.
            m_brepBuilder.AddCoEdge(loopCylFaceId, edPipeOuter3Id, false);
            m_brepBuilder.AddCoEdge(loopCylFaceId, edCylSurf2Id, false);
            m_brepBuilder.AddCoEdge(loopCylFaceId, edPipeOuter2Id, true);
            m_brepBuilder.AddCoEdge(loopCylFaceId, edCylSurf0Id, true);
            m_brepBuilder.FinishLoop(loopCylFaceId);
            m_brepBuilder.FinishFace(faceCyl);

            // As in createVerticalCylinder, every edge appears in exactly two loops with opposite
            // flags.
            m_brepBuilder.AddCoEdge(outerCylFaceId, edPipeOuter3Id, true);
            m_brepBuilder.AddCoEdge(outerCylFaceId, edCylSurf1Id, true);
            m_brepBuilder.AddCoEdge(outerCylFaceId, edPipeOuter2Id, false);
            m_brepBuilder.AddCoEdge(outerCylFaceId, edCylSurf3Id, true);
            m_brepBuilder.FinishLoop(outerCylFaceId);
            m_brepBuilder.FinishFace(outerCyl);

            m_brepBuilder.AddCoEdge(loop0Id, edCylSurf3Id, false);
            m_brepBuilder.AddCoEdge(loop0Id, edCylSurf2Id, true);
            m_brepBuilder.FinishLoop(loop0Id);
            m_brepBuilder.FinishFace(faceTopCyl);

            m_brepBuilder.AddCoEdge(loop1Id, edCylSurf0Id, false);
            m_brepBuilder.AddCoEdge(loop1Id, edCylSurf1Id, false);
            m_brepBuilder.FinishLoop(loop1Id);
            m_brepBuilder.FinishFace(faceBottomCyl);

            m_brepBuilder.Finish();


            using (Transaction t = new Transaction(doc, "Create a DirectShape"))
            {
                t.Start();
                DirectShape ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                ds.SetShape(m_brepBuilder);
                t.Commit();
                // Selection is set after Commit, once the new element exists in the document.
                _uiDoc.Selection.SetElementIds(new List<ElementId>() { ds.Id });

            }



        }

        /// <summary>
        /// Restores the captured section box and its on/off state. It then reapplies _unselectedOGS
        /// to every element the helper returns, which clears all colors when DimNonClashes is off
        /// and greys everything when it is on.
        /// </summary>
        internal void ResetSectionBox()
        {
            using (Transaction h = new Transaction(_uiDoc.Document, "Reset Isolation"))
            {
                h.Start();
                HangerClashesView.SetSectionBox(OriginalSectionBox);
                // The flag is set after the box, so the view ends in its captured active state
                // whatever SetSectionBox did to that flag.
                HangerClashesView.IsSectionBoxActive = OriginalSectionBoxIsActive;
                var activeViewElements = HELPERS.Selections.GetActiveViewElements(_uiDoc.Document);
                color(activeViewElements, _unselectedOGS);

                h.Commit();
            }
        }
        internal void ResetCameraView()
        {
            // Zoom-to-fit runs only when the view is open in a window and happens before the
            // orientation is restored.
            var view = _uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId == HangerClashesView.Id);
            view?.ZoomToFit();
            using (Transaction t = new Transaction(_uiDoc.Document, "Reset Camera View"))
            {
                t.Start();
                // Puts back the eye, up and forward directions captured when the view was taken
                // over.
                HangerClashesView.SetOrientation(OriginalViewOrientation);
                t.Commit();
            }
        }

        /// <summary>
        /// The explicit interface members only forward to the internal methods, so both paths
        /// behave the same.
        /// </summary>
        void IClash_DataModel.Color(List<int> _previousSelectedIds, List<int> _selectedHangerIds, List<int> _selectedClashingIds)
        {
            Color(_previousSelectedIds, _selectedHangerIds, _selectedClashingIds);
        }

        List<HangerClash> IClash_DataModel.GetHangerClashes()
        {
            return GetHangerClashes();
        }

        void IClash_DataModel.SetSectionBox(List<int> _selectedHangerIds)
        {
            SetSectionBox(_selectedHangerIds);
        }

        void IClash_DataModel.ResetCameraView()
        {
            ResetCameraView();
        }

        void IClash_DataModel.ResetSectionBox()
        {
            ResetSectionBox();
        }
    }
}
