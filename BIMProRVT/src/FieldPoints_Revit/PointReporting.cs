/*
 * Gathers field points, meaning FabPro_FieldPoint generic-model instances placed directly or
 * nested inside editable families, from the current selection or, if the selection yields none,
 * from the active view, and shows them in a reporting dialog. Nested points are found by opening
 * each host family's document; those documents stay open while the dialog runs and are then closed
 * without saving. If the user confirms and chose to add or update, the selected comparison rows
 * are applied in one transaction. Rows added in the import create new instances, while update rows
 * move existing instances and rewrite their type, description and status parameters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using ObroLix.FieldPoints;
using ObroLix.FieldPoints.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Parameters;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace FieldPoints_Revit
{
    internal class PointReporting
    {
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


        public PointReporting(IBradeliaCommand_Revit command)
        {
            Command = command;
        }

        internal Autodesk.Revit.UI.Result runPointReporting()
        {
            // Only family instances in the selection are considered; anything else selected is
            // ignored.
            List<FamilyInstance> selectedFieldPoints = ElementSelections.GetSelectedElements(ActiveUIDoc, false).Where(p => p is FamilyInstance).Cast<FamilyInstance>().ToList();
            // A direct field point is recognised by generic-model category plus the exact family
            // name; instances without a symbol or category are excluded.
            List<FamilyInstance> revitFieldPoints = selectedFieldPoints.Where(p => p.Symbol != null && p.Category != null && p.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_GenericModel && p.Symbol.FamilyName == "FabPro_FieldPoint").ToList();
            List<Tuple<FamilyInstance, FamilyInstance>> nestedRevitFieldPoints = new List<Tuple<FamilyInstance, FamilyInstance>>();
            List<Document> openedFamilyDocs = new List<Document>();

            // Every other selected instance may host nested field points, so its family is opened
            // for editing and each nested match is paired with the host instance that carries it.
            foreach (FamilyInstance fi in selectedFieldPoints.Except(revitFieldPoints))
            {               
                Family f = fi.Symbol.Family;
                if (f != null && f.IsEditable)
                {
                    Document d = this.Doc.EditFamily(f);
                    // Recorded so the family document can be closed after the dialog, since it is
                    // opened outside any transaction.
                    openedFamilyDocs.Add(d);
                    List<FamilyInstance> instances = FieldPoints.Revit.NestedFamilyUtils.GetFilteredNestedFamilyInstances("FabPro_FieldPoint", "FabPro_FieldPoint", d, false);
                    if (instances.Count > 0)
                    {
                        foreach (FamilyInstance inst in instances)
                        {
                            nestedRevitFieldPoints.Add(new Tuple<FamilyInstance, FamilyInstance>(fi, inst));
                        }
                    }
                }
            }

            // The active view is scanned only when the selection produced neither direct nor
            // nested field points, so any selected point limits the report to the selection.
            if (revitFieldPoints.Count == 0 && nestedRevitFieldPoints.Count == 0)
            {
                List<FamilyInstance> familyInstances = new FilteredElementCollector(Doc, ActiveUIDoc.ActiveView.Id)
                    .OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();

                revitFieldPoints = familyInstances.Where(p => p.Symbol != null && p.Category != null && p.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_GenericModel && p.Symbol.FamilyName == "FabPro_FieldPoint").ToList();

                foreach (FamilyInstance fi in familyInstances.Except(revitFieldPoints).ToList())
                {
                    Family f = fi.Symbol.Family;
                    if (f != null)
                    {
                        if (f.IsEditable)
                        {
                            Document d = null;
                            // Opening a family can fail; the error is logged and that family is
                            // skipped rather than ending the scan.
                            try
                            {
                                d = this.Doc.EditFamily(f);
                            }
                            catch (Exception e)
                            {
                                Log.Instance.Error(e);
                            }

                            if (d != null)
                            {
                                openedFamilyDocs.Add(d);
                                List<FamilyInstance> instances = FieldPoints.Revit.NestedFamilyUtils.GetFilteredNestedFamilyInstances("FabPro_FieldPoint", "FabPro_FieldPoint", d, false);
                                if (instances.Count > 0)
                                {
                                    foreach (FamilyInstance inst in instances)
                                    {
                                        nestedRevitFieldPoints.Add(new Tuple<FamilyInstance, FamilyInstance>(fi, inst));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            List<FieldPoint> fieldPoints = new List<FieldPoint>();
            foreach (FamilyInstance revitFieldPoint in revitFieldPoints)
            {
                // FieldPoint.Create may return null, and such instances are left out of the
                // dialog.
                FieldPoint fp = FieldPoint.Create(revitFieldPoint);
                if (fp != null)
                    fieldPoints.Add(fp);
            }

            foreach (Tuple<FamilyInstance, FamilyInstance> nestedRevitFieldPoint in nestedRevitFieldPoints)
            {
                // Nested points are built from the host instance and the nested instance together.
                FieldPoint fp = FieldPoint.Create(nestedRevitFieldPoint.Item1, nestedRevitFieldPoint.Item2);
                if (fp != null)
                    fieldPoints.Add(fp);
            }


            RunPointReportingDlg _dlg = new RunPointReportingDlg(Doc, fieldPoints);
            _dlg.ShowDialog();

            // Family documents are closed with false, so they are not saved; this happens before
            // the result check, so it runs whether or not the dialog was confirmed.
            foreach (Document openedFamilyDoc in openedFamilyDocs)
                openedFamilyDoc.Close(false);

            if (!_dlg.DialogResult.GetValueOrDefault())
                return Autodesk.Revit.UI.Result.Succeeded;

            // The dialog can be confirmed without choosing to add or update, in which case the
            // model is left untouched.
            if (_dlg._addorUpdatePoints)
            {
                using (Transaction trans = new Transaction(this.Doc, "Add or Update Field Points"))
                {
                    trans.Start();
                    try
                    {
                        // The symbol must be active before NewFamilyInstance can use it for added
                        // points.
                        FamilySymbol fieldPointSymbol = FamilyUtils.GetFamilySymbol(this.Doc, "FabPro_FieldPoint.rfa", "FabPro_FieldPoint");
                        if (fieldPointSymbol != null && !fieldPointSymbol.IsActive)
                            fieldPointSymbol.Activate();

                        // Coordinates from the dialog are divided by this factor before being used
                        // as model positions; for example, with a factor of 12, an imported point
                        // at (36, 0, 0) and a base point at (12, 0, 0) give (24, 0, 0) / 12 = (2,
                        // 0, 0).
                        double _conversionFactor = FieldPoint.ConversionFactor;

                        foreach (FieldPointComparisonView _fieldPointComparisonView in _dlg._selectedComparisonViews)
                        {
                            // The row kind is identified by comparing its display text with the
                            // enum's description string.
                            if (_fieldPointComparisonView.ChangeTypeDisplay == FieldPointChangeType.AddedInImport.GetDescription())
                            {
                                // For added rows, the delta fields hold the imported coordinates;
                                // they are converted to doubles and placed relative to the
                                // dialog's base point.
                                XYZ _pt = new XYZ(Convert.ToDouble(_fieldPointComparisonView.XDelta), Convert.ToDouble(_fieldPointComparisonView.YDelta), Convert.ToDouble(_fieldPointComparisonView.ZDelta));
                                FamilyInstance _fieldPointFI = Doc.Create.NewFamilyInstance((_pt - _dlg._basePoint) / _conversionFactor, fieldPointSymbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                                _fieldPointFI.get_Parameter(KeyDefs.BIMPro.FpPointType.GUID).SetParameterValue(_fieldPointComparisonView.PointType);
                                _fieldPointFI.get_Parameter(KeyDefs.BIMPro.FpPointName.GUID).SetParameterValue(_fieldPointComparisonView.Name);
                                _fieldPointFI.get_Parameter(KeyDefs.BIMPro.FpPointDescription.GUID).SetParameterValue(_fieldPointComparisonView.DescriptionDelta);
                                _fieldPointFI.get_Parameter(KeyDefs.BIMPro.m_point_status.GUID).SetParameterValue(_fieldPointComparisonView.PointStatus);
                                // This parameter is looked up through the helper for possibly
                                // deprecated family parameters rather than by GUID like the
                                // others.
                                KeyDefs.BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(_fieldPointFI).SetParameterValue(string.Empty);
                            }
                            else if (_fieldPointComparisonView.ChangeTypeDisplay == FieldPointChangeType.Update.GetDescription())
                            {
                                // Model and imported versions are matched by name; if either has
                                // no match, FirstOrDefault yields null, the call throws, and the
                                // whole transaction is rolled back.
                                FieldPoint _modelFieldPoint = _dlg._settingsView.ModelFieldPointViews.Where(p => p.Name == _fieldPointComparisonView.Name).FirstOrDefault().GetFieldPoint();
                                FieldPoint _importedFieldPoint = _dlg._settingsView.ImportedFieldPointViews.Where(p => p.Name == _fieldPointComparisonView.Name).FirstOrDefault().GetFieldPoint();

                                FamilyInstance _fieldPointFI = _modelFieldPoint.GetFamilyInstance();

                                // For project base point and survey point systems, the move is the
                                // plain difference imported minus model; for example, (10, 5, 0) −
                                // (8, 5, 0) gives (2, 0, 0), which is then divided by the factor.
                                if (_dlg._settingsView.CoordinateSystemDisplay == "ProjectBasePoint" || _dlg._settingsView.CoordinateSystemDisplay == "SurveyPoint")
                                {
                                    XYZ init = new XYZ(Convert.ToDouble(_importedFieldPoint.X), Convert.ToDouble(_importedFieldPoint.Y), Convert.ToDouble(_importedFieldPoint.Z)) - new XYZ(Convert.ToDouble(_modelFieldPoint.X), Convert.ToDouble(_modelFieldPoint.Y), Convert.ToDouble(_modelFieldPoint.Z));
                                    // Differences within tolerance of zero skip the move, leaving
                                    // the instance where it is.
                                    if (!init.IsAlmostEqualTo(XYZ.Zero))
                                        _fieldPointFI.Location.Move(init / _conversionFactor);
                                }
                                else if (_dlg._settingsView.CoordinateSystemDisplay.StartsWith("Project Location - "))
                                {
                                    ProjectLocation _projectLocation = this.Doc.ProjectLocations.OfType<ProjectLocation>().FirstOrDefault(p => _dlg._settingsView.CoordinateSystemDisplay == _dlg._settingsView.CoordinateSystem.GetProjectLocationKey(p));

                                    XYZ _updatePointLocationInSpecificCoordinateSystem = FieldPoint.CoordGetter(new XYZ(Convert.ToDouble(_modelFieldPoint.X), Convert.ToDouble(_modelFieldPoint.Y), Convert.ToDouble(_modelFieldPoint.Z)), _dlg._settingsView.CoordinateSystemDisplay, true);
                                    XYZ _importedPointLocationInSpecificCoordinateSystem = FieldPoint.CoordGetter(new XYZ(Convert.ToDouble(_importedFieldPoint.X), Convert.ToDouble(_importedFieldPoint.Y), Convert.ToDouble(_importedFieldPoint.Z)), _dlg._settingsView.CoordinateSystemDisplay, true);

                                    XYZ init = new XYZ(Convert.ToDouble(_importedPointLocationInSpecificCoordinateSystem.X), Convert.ToDouble(_importedPointLocationInSpecificCoordinateSystem.Y), Convert.ToDouble(_importedPointLocationInSpecificCoordinateSystem.Z)) - new XYZ(Convert.ToDouble(_updatePointLocationInSpecificCoordinateSystem.X), Convert.ToDouble(_updatePointLocationInSpecificCoordinateSystem.Y), Convert.ToDouble(_updatePointLocationInSpecificCoordinateSystem.Z));

                                    if (!init.IsAlmostEqualTo(XYZ.Zero))
                                        _fieldPointFI.Location.Move(init / _conversionFactor);                                    
                                }

                                // The name is not rewritten, because it is the key used above to
                                // match the model point with the imported point.
                                _fieldPointFI.get_Parameter(KeyDefs.BIMPro.FpPointType.GUID).SetParameterValue(_fieldPointComparisonView.PointType);
                                _fieldPointFI.get_Parameter(KeyDefs.BIMPro.FpPointDescription.GUID).SetParameterValue(_importedFieldPoint.Description);
                                _fieldPointFI.get_Parameter(KeyDefs.BIMPro.m_point_status.GUID).SetParameterValue(_fieldPointComparisonView.PointStatus);
                            }
                        }
                        // Every selected row is committed together; any failure rolls them all
                        // back and shows the error message instead of the success dialog.
                        trans.Commit();
                        TaskDialog.Show("Success", "Field Points Successfully Added / Updated");
                    }
                    catch (Exception e)
                    {
                        Log.Instance.Error(e);
                        trans.RollBack();
                        TaskDialog.Show("Error", string.Concat("Field Points Failed to Add / Update\n", e.Message));
                    }
                }
            }
            // Reached on every path except the early return for a cancelled dialog.
            Log.Instance.Info("RunPointReporting end");
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
