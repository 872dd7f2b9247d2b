/*
 * Runs the field-point placement command. It loads the placement settings from the command's
 * settings folder, completes them and shows a dialog; only if the user confirms does it place
 * points inside one transaction. The chosen point type selects automatic placement (control points
 * from selected grids, layout and hanger points from selected or visible elements) or a loop in
 * which the user picks locations until cancelling. RunPointPlacement stores the family symbol and
 * the matching setting in fields before any placement helper runs, and the helpers read those
 * fields. The ids collected are handed to the command's result tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using ObroLix.FieldPoints;
using ObroLix.FieldPoints.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Parameters;
using FieldPoints;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit;
using BradeLia.XMLSettings;
using ViewFrames_Revit;

namespace FieldPoints_Revit
{
    internal class PointPlacement
    {
        /// <summary>
        /// Supplies the document, UI document, view, settings folder and result tracker; the
        /// properties below only forward to it.
        /// </summary>
        private IBradeliaCommand_Revit Command;

        internal Autodesk.Revit.UI.UIDocument ActiveUIDoc
        {
            get { return Command.ActiveUIDoc; }
        }

        internal Autodesk.Revit.DB.View ActiveView
        {
            get { return Command.ActiveView; }
        }

        internal Autodesk.Revit.DB.Document Doc
        {
            get { return Command.Doc; }
        }

        internal string SettingsFolderPath
        {
            get { return Command.SettingsFolderPath; }
        }

        internal bool HasUI
        {
            get { return Command.HasUI; }
        }

        /// <summary>
        /// Set inside RunPointPlacement's transaction and read by every placement helper, so the
        /// helpers must not run before it.
        /// </summary>
        private FamilySymbol _fieldPointSymbol;
        private PointPlacementSetting _setting;

        private BIMProElementPool _elementPool;
        /// <summary>
        /// Created on first access and then reused, but only once a document exists; before that
        /// the getter returns null.
        /// </summary>
        internal BIMProElementPool ElementPool
        {
            get
            {
                if (_elementPool == null && Doc != null)
                    _elementPool = new BIMProElementPool(Doc);

                return _elementPool;
            }
        }

        public PointPlacement(IBradeliaCommand_Revit command)
        {
            Command = command;
        }

        internal Autodesk.Revit.UI.Result RunPointPlacement()
        {
            SettingsXML<PointPlacementSettings> _settingXml = new SettingsXML<PointPlacementSettings>(this.SettingsFolderPath);
            var pointPlacementSettings = _settingXml.XMLSettings;
            // Adds entries missing from the stored XML, so the dialog and the lookup below see a
            // setting for each point type.
            pointPlacementSettings.AddAnyMissingSettings();

            FabricationConfiguration fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(Doc);
            // Computed before the dialog; it later decides whether hanger points are placed
            // automatically or picked by hand.
            bool hasValidCofiguration = fabricationConfiguration.HasValidConfiguration();

            RunPointPlacementDlg _runPointPlacementDlg = new RunPointPlacementDlg(fabricationConfiguration, _settingXml, Doc.Title);
            _runPointPlacementDlg.ShowDialog();

            // A closed or cancelled dialog leaves DialogResult false or null, and the command ends
            // as succeeded without touching the model.
            if (!_runPointPlacementDlg.DialogResult.GetValueOrDefault())
                return Autodesk.Revit.UI.Result.Succeeded;

            Log.Instance.Info("Settings: " + _settingXml.SerializeToJson());

            List<ElementId> ids = new List<ElementId>();
            using (Transaction trans = new Transaction(ActiveUIDoc.Document, "Field Points Placement"))
            {
                trans.Start();
                try
                {
                    // The symbol is found by family file and type name and must be active before
                    // instances of it can be created; if it is not found, the helpers receive
                    // null.
                    _fieldPointSymbol = FamilyUtils.GetFamilySymbol(this.Doc, "FabPro_FieldPoint.rfa", "FabPro_FieldPoint");
                    if (_fieldPointSymbol != null && !_fieldPointSymbol.IsActive)
                        _fieldPointSymbol.Activate();

                    // The setting is matched by comparing each type's description text with the
                    // dialog's display string; if nothing matches, _setting is null, the switch
                    // throws, and the catch below logs the error and rolls back.
                    _setting = pointPlacementSettings.Settings.FirstOrDefault(p => p.Type.GetDescription() == _runPointPlacementDlg.SelectedSetting.PointTypeDisplay);
                    // Selection.PickPoint, used for slab points, needs a work plane, so a 3D view
                    // without a sketch plane is given one first.
                    if (this.Doc.ActiveView is View3D && this.Doc.ActiveView.SketchPlane == null)
                    {
                        var _sketchableView = new SketchableView_Revit(this.Doc.ActiveView);
                        this.Doc.ActiveView.SketchPlane = _sketchableView.SketchPlane;
                    }

                    switch (_setting.Type)
                    {
                        case FieldPointType.None:
                            break;
                        case FieldPointType.Control:
                            // Manual picking is the fallback only when automatic placement returns
                            // nothing, for example when the view is not a plan or no linear grid
                            // is selected.
                            List<ElementId> _controlPoints = AutoPlaceControlPoints();
                            ids.AddRange(_controlPoints);
                            if (_controlPoints.Count == 0)
                                ids.AddRange(HaveUserPlacePoints());
                            break;
                        case FieldPointType.Layout:
                            ids.AddRange(AutoPlaceLayoutPoints());
                            break;
                        case FieldPointType.Hanger:
                            // Automatic hanger placement needs a valid fabrication configuration;
                            // otherwise the user picks the points.
                            if (hasValidCofiguration)
                                ids.AddRange(AutoPlaceHangerPoints());
                            else
                                ids.AddRange(HaveUserPlacePoints());
                            break;
                        case FieldPointType.Penetration:
                            ids.AddRange(HaveUserPlacePoints());
                            break;
                        case FieldPointType.Slab:
                            // Slab points are picked as free points on the work plane; the other
                            // manual types pick a point on an element's face.
                            ids.AddRange(HaveUserPlacePoints(true));
                            break;
                        case FieldPointType.Sleeve:
                            ids.AddRange(HaveUserPlacePoints());
                            break;
                        default:
                            Log.Instance.Error("No point type selected");
                            break;
                    }
                    Log.Instance.Info($"{ids.Count} point(s) placed.");
                    // All points from this run are committed together; any exception above rolls
                    // back every point placed so far.
                    trans.Commit();
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                    trans.RollBack();
                }
            }

            Command.ResultTracker.ResultList = ids;
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        private List<ElementId> AutoPlaceHangerPoints()
        {
            return FieldPointHelpers.PlaceHangerPoints(this.Doc, GetElements(), _setting, _fieldPointSymbol);
        }

        private List<ElementId> AutoPlaceLayoutPoints()
        {
            return FieldPointHelpers.PlaceLayoutPoints(this.Doc, GetElements(), _setting, _fieldPointSymbol, ElementPool);
        }

        private List<ElementId> AutoPlaceControlPoints()
        {
            ICollection<ElementId> prepoulatedIds = ActiveUIDoc.Selection.GetElementIds();

            // Only grids already selected are considered, first filtered to Grid elements and then
            // narrowed by GetLinearGrids.
            List<Autodesk.Revit.DB.Grid> _grids = Dimensions_Revit.DimensionHelpers_4_4_2_2.GetLinearGrids(Selections.GetElements(this.Doc, prepoulatedIds, false).Where(p => p is Autodesk.Revit.DB.Grid).Cast<Autodesk.Revit.DB.Grid>().ToList());
            // Control points are placed only in plan views; any other view, or no linear grids,
            // returns an empty list.
            if (this.Doc.ActiveView is Autodesk.Revit.DB.ViewPlan _viewPlan)
            {
                if (_grids.Count > 0)
                    return FieldPointHelpers.PlaceControlPoints(_viewPlan, _grids, _setting, _fieldPointSymbol);
            }

            return new List<ElementId>();
        }

        private List<BIMProElement_Revit> GetElements()
        {
            ICollection<ElementId> prepoulatedIds = ActiveUIDoc.Selection.GetElementIds();

            // A pre-selection takes priority; with nothing selected, the overload that takes the
            // UI document supplies the elements.
            if (prepoulatedIds.Count > 0)
                return Selections.GetBIMProElements(ElementPool, this.Doc, prepoulatedIds, false);

            return Selections.GetBIMProElements(ElementPool, ActiveUIDoc, false);
        }

        private List<ElementId> HaveUserPlacePoints(bool usePickPoint = false)
        {
            // The first number comes from the setting's Suffix when it parses as an integer,
            // otherwise 1; for example, "5" numbers the picks 5, 6, 7 and so on, while "A" starts
            // at 1.
            int suffix = int.TryParse(_setting.Suffix, out int val) ? val : 1;

            List<ElementId> ids = new List<ElementId>();
            // Repeats until the user presses Esc, which raises OperationCanceledException; any
            // other error is logged and also ends the loop, keeping the points already placed.
            while (true)
            {
                try
                {
                    XYZ pt = usePickPoint ? ActiveUIDoc.Selection.PickPoint() : ActiveUIDoc.Selection.PickObject(ObjectType.PointOnElement).GlobalPoint;
                    string name = FieldPointHelpers.GenerateUniquePointName(_setting.Prefix, suffix, this.Doc);
                    ids.AddRange(FieldPointHelpers.PlacePoints(this.Doc, pt, _setting, _fieldPointSymbol, name));
                    // The counter advances once per pick, whatever name the helper actually
                    // generated.
                    suffix++;
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                    break;
                }
            }

            return ids;
        }
    }
}
