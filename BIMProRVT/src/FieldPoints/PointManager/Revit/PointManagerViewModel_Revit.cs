/*
 * Backs the field point manager grid against an open Revit document. It collects field points from
 * two sources: family instances, and JSON point records stored on hanger direct shapes. It then
 * turns grid edits, imports, updates, deletions and renumbering into model changes, each wrapped
 * in transactions or transaction groups and followed by a refresh of the grid, name validation and
 * filters. The constructor builds the coordinate systems and the model-wide name list
 * (AllFieldPointNames), then sets PointSource from a worker thread; the setter marshals onto the
 * UI thread and calls ReloadFieldPoints to fill Points. Grid locations are held in display units
 * and reach model coordinates by dividing by the length unit's conversion factor and transforming
 * through CurrentCoordinateSystem. RenumberFieldPoints only works after
 * ShowRenumberFieldPointsDialog has stored its view model.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Common.Interfaces;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyKeyInterpreter;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;

using BuiltInCategory = Autodesk.Revit.DB.BuiltInCategory;
using DataGrid = System.Windows.Controls.DataGrid;
using Element = Autodesk.Revit.DB.Element;
using Keys = System.Windows.Forms.Keys;
using Point = BradeLia.Maths.Geometry.Point;
using Task = System.Threading.Tasks.Task;
using Vector3 = System.Numerics.Vector3;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.DB.Structure;
using ObroLix.HELPERS;
using ObroLix.FieldPoints.PointManager.ViewModels;
using BradeLia.Logging;
using ObroLix.HELPERS.Families;
using ObroLix.FieldPoints.PointManager.UI;
using BRADELIA.WPF.Dialogs;
using ObroLix.HELPERS.Extensions;
using FieldPoints.Revit.FieldPointsControl.Utils;
using static ViewFrames_Revit.Views.ViewUtils;
using Tags;
using Tags.Model;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Creation;
using ObroLix.DrawingAndProductivity.UI;
using BradeLia.Revit.PropertyData;
using static BradeLia.Revit.PropertyData.ElementProperty;
using System.Windows.Forms;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using Path = System.IO.Path;
using DirectShapeControl.Model;
using DirectShapeControl.Utils;
using ObroLix.BRADELIA.WPF;
using ForgeTypeId = Autodesk.Revit.DB.ForgeTypeId;
using AutoDeskSpec = Autodesk.Revit.DB.SpecTypeId;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using ViewFrames_Revit.Views;

namespace FieldPoints.PointManager.Revit
{
    public class PointManagerViewModel_Revit : PointManagerViewModel
    {
        /// <summary>
        /// Static, so one option bar is shared by every instance of this class. Its Flag keeps the
        /// last Finish or Cancel state between renumber runs. Both
        /// preparePointsToRenumberBySelectionOrder and RenumberFieldPoints read that flag to decide
        /// whether picking finished or was cancelled.
        /// </summary>
        private static readonly SelectionOrderOptionBar _selectionOrderOptionBar = new SelectionOrderOptionBar(
                "Confirm selection of field points to start renumbering.",
                "Cancel selection of field points.",
                null,
                false);

        /// <summary>
        /// Set once from the command in the constructor. Document below is read through it on every
        /// access, so both always refer to the command's active document.
        /// </summary>
        protected UIDocument UIDocument { get; private set; }

        protected Document Document => UIDocument.Document;

        protected UIApplication UIApplication { get; private set; }

        /// <summary>
        /// Recreated whenever PointSource changes. Setting it also raises a change notification for
        /// IsScopeBoxable, because that value is derived from the controller's original view.
        /// </summary>
        internal ViewController ViewController
        {
            get => Get<ViewController>();
            set => SetNotify(value, nameof(IsScopeBoxable), nameof(ViewController));
        }

        /// <summary>
        /// Narrows the base selection to Revit point view models. Selected items of any other type
        /// are dropped, so counts taken from this property can be lower than the base selection
        /// count.
        /// </summary>
        public IEnumerable<FieldPointViewModel_Revit> SelectedPoints => base.SelectedPoints.OfType<FieldPointViewModel_Revit>();

        /// <summary>
        /// Coordinate systems are added in a fixed order: project base point, active survey point,
        /// model origin, then one per project location. Each of the first three is skipped when its
        /// factory returns null, so the list can start with any of them.
        /// </summary>
        public PointManagerViewModel_Revit(IBradeliaCommand_Revit revitCommand, PointManagerSettings settings, PointManagerCustomColumnsViewModel_Revit customColumnsViewModel)
            : base(settings, customColumnsViewModel)
        {
            UIApplication = revitCommand.UIApp;
            UIDocument = revitCommand.ActiveUIDoc;
            ViewController = new ViewController(UIDocument);
            _pointSource = FieldPointSource.None;

            var coordinateSystem = PointManagerCoordinateSystem_Revit.CreateProjectBasePointCoordinateSystem(Document);
            if (coordinateSystem != null)
            {
                CoordinateSystems.Add(coordinateSystem);
            }

            coordinateSystem = PointManagerCoordinateSystem_Revit.CreateActiveSurveyPointCoordinateSystem(Document);
            if (coordinateSystem != null)
            {
                CoordinateSystems.Add(coordinateSystem);
            }

            coordinateSystem = PointManagerCoordinateSystem_Revit.CreateModelOriginPointCoordinateSystem(Document);
            if (coordinateSystem != null)
            {
                CoordinateSystems.Add(coordinateSystem);
            }

            // ProjectLocations is checked for null before it is enumerated. When it is null, only
            // the built-in systems added above can be chosen.
            if (Document.ProjectLocations != null)
            {
                foreach (ProjectLocation projectLocation in Document.ProjectLocations)
                {
                    CoordinateSystems.Add(new PointManagerCoordinateSystem_Revit(Document, projectLocation));
                }
            }

            // Falls back to the first coordinate system when the saved name is not found. First()
            // throws if no coordinate system could be created.
            CurrentCoordinateSystem = CoordinateSystems.FirstOrDefault(c => string.Equals(c.Name, Settings.CoordinateSystem)) ?? CoordinateSystems.First();

            // The model and the selection are read here on the calling thread. Only setting
            // PointSource runs on a worker thread; it calls back onto the UI thread through
            // Dispatcher.Invoke to reload and raise notifications.
            loadFieldPoints();
            // GetSelectedElements is called here. The Where filter over its result is deferred, so
            // the element type checks run when Any() is called inside the task below.
            var selectedElements = ElementSelections.GetSelectedElements(UIDocument).Where(e => e is FamilyInstance || e is DirectShape);
            // Task.Run returns at once, so the constructor finishes without loading the grid. The
            // reload happens later, when the setter's Dispatcher.Invoke gets its turn on the
            // dispatcher thread.
            Task.Run(() =>
            {
                // If the current selection contains family instances or direct shapes the manager
                // opens on the selection, otherwise on the entire model.
                PointSource = selectedElements.Any() ? FieldPointSource.Selection : FieldPointSource.Model;
            });
        }

        /// <summary>
        /// Raised at the end of ReloadFieldPoints and again by the PointSource setter right after
        /// its reload. A source change therefore notifies subscribers twice.
        /// </summary>
        public override event EventHandler<EventArgs> OnDataLoaded;

        public override FieldPointSource PointSource
        {
            get => _pointSource;
            set
            {
                // A reload is triggered only when the value actually changes. SelectPointsInModel
                // depends on this and reloads by itself when the source stays the same.
                if (_pointSource != value)
                {
                    // The backing field is set before dispatching, so PointSource already returns
                    // the new value inside the dispatched action and in ReloadFieldPoints, which
                    // chooses its collectors from it.
                    _pointSource = value;
                    // Invoke is synchronous. The calling thread, such as the constructor's worker
                    // thread, waits until the reload and the notifications have finished on the
                    // dispatcher thread.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // None is only a placeholder before the first load, and nothing is loaded
                        // for it.
                        if (PointSource == FieldPointSource.None)
                        {
                            return;
                        }

                        if (PointSource == FieldPointSource.ActiveView)
                        {
                            // Only the ActiveView source ties the controller to the current view.
                            // All other sources use a controller built from the document alone,
                            // which affects IsScopeBoxable and the visibility actions.
                            ViewController = new ViewController(UIDocument, UIDocument.ActiveView);
                        }
                        else
                        {
                            ViewController = new ViewController(UIDocument);
                        }

                        // The reload rebuilds Points before the notifications below, so listeners
                        // see the new contents when they react.
                        ReloadFieldPoints();

                        NotifyPropertyChanged(nameof(PointSource));
                        // The PointsView notification is sent together with a refresh of the view,
                        // so filtering and sorting are reapplied to the rebuilt Points.
                        NotifyPropertyChanged(nameof(PointsView), () => PointsView.Refresh());

                        OnDataLoaded?.Invoke(this, EventArgs.Empty);
                    }));
                }
            }
        }

        /// <summary>
        /// True only when the controller's original view is a 3D view. Section boxes belong to 3D
        /// views, so the scope-box actions depend on this value.
        /// </summary>
        public override bool IsScopeBoxable => ViewController.OriginalView is View3D;

        /// <summary>
        /// Clears the three visibility modes and then undoes the controller's overrides. The flags
        /// are cleared first, so a later call to updateVisibilityGraphics has nothing to reapply.
        /// </summary>
        public override void Reset()
        {
            IsGhosted = false;
            IsIsolated = false;
            IsScopeBoxed = false;

            ViewController?.ResetAll();
        }

        /// <summary>
        /// Only the visibility modes and the view overrides are reset. The grid selection and the
        /// model selection are not changed here.
        /// </summary>
        public override void ClearSelection()
        {
            Reset();
        }
        /// <summary>
        /// Selects the Revit elements of the selected points in the model, zooms to them and
        /// reapplies any active visibility modes, all through selectElementsInModel.
        /// </summary>
        public override void SelectInView()
        {
            selectElementsInModel(selectElements: true);
        }

        public override void GhostReset()
        {
            ViewController?.ResetGhost();
        }

        /// <summary>
        /// Ghost, scope box and isolate selection all call the same update. It applies every mode
        /// whose flag is set, not only the mode whose button was pressed.
        /// </summary>
        public override void GhostSelection()
        {
            updateVisibilityGraphicsByActionBtn();
        }

        public override void ScopeBoxReset()
        {
            ViewController?.ResetSectionBox();
        }

        public override void ScopeBoxSelection()
        {
            updateVisibilityGraphicsByActionBtn();
        }

        public override void IsolateReset()
        {
            ViewController?.ResetIsolate();
        }

        public override void IsolateSelection()
        {
            updateVisibilityGraphicsByActionBtn();
        }

        public override void ZoomExtents()
        {
            ViewController?.ZoomExtents();
        }

        /// <summary>
        /// Zooms to the selected points' elements and reapplies the visibility modes, but leaves
        /// the model selection unchanged.
        /// </summary>
        public override void ZoomSelection()
        {
            selectElementsInModel(selectElements: false);
        }

        /// <summary>
        /// Visibility is updated before the base class handles the change, using SelectedPoints as
        /// the grid now reports them.
        /// </summary>
        public override void SelectionChanged()
        {
            updateVisibilityGraphics();

            base.SelectionChanged();
        }

        /// <summary>
        /// Recreates selected old-version family points from the new field point family. Each
        /// point's id, name, description, status and owner are written onto the new instance, and
        /// its grid location is converted back to a model position.
        /// </summary>
        public override void UpdateFieldPoints()
        {
            // Only selected family points that are not new version qualify. Hanger points and
            // points that are already new version are ignored.
            var selectedFieldPoints = Points.OfType<FieldPointFamilyViewModel_Revit>().Where(p => !p.IsNewVersion && p.IsSelected).ToList();
            if (selectedFieldPoints.Count == 0)
            {
                return;
            }

            var updateResult = BradeLiaMessageDlg.Show(
                "Update Field Points",
                string.Format("You selected {0} old version Field Points. Do you want to update them?", selectedFieldPoints.Count),
                string.Empty,
                "Yes",
                "No",
                TextAlignment.Left);

            // A null dialog result counts as No, just like an explicit No.
            if (!(updateResult ?? false))
            {
                return;
            }

            // Invalid types get no separate handling. The dialog only reports the mapping that
            // mapNewPointType already gives.
            if (selectedFieldPoints.Any(p => !p.IsTypeValid))
            {
                BradeLiaMessageDlg.Show(
                    "Update Field Points",
                    "Some of the selected old points have invalid types. They will be updated to the first new point type.",
                    string.Empty,
                    string.Empty,
                    "OK",
                    TextAlignment.Left);
            }

            // The group collects the many small transactions below, so the whole update becomes
            // one undo step or is rolled back as a unit.
            using (TransactionGroup trans = new TransactionGroup(Document, "Update Field Points"))
            {
                try
                {
                    trans.Start();

                    // Looked up once for the whole run. A location shown as value v in display
                    // units becomes v divided by this factor in internal units before the
                    // coordinate transform.
                    double conversionFactor = new Length().Conversions[Settings.LengthUnits];
                    // Grouping by type means each new family symbol is found, loaded and activated
                    // once per type rather than once per point.
                    foreach (var groupByType in selectedFieldPoints.GroupBy(p => p.Type))
                    {
                        // Maps an old type name to its new type name. For example, an old type
                        // "Control" becomes "Control Point".
                        var pointTypeSymbolName = mapNewPointType(groupByType.Key);
                        FamilySymbol fieldPointSymbol;
                        // If the family symbol is not found it is loaded. If loading also fails,
                        // the symbol stays null and this type group is skipped without a message.
                        if (!FamilyUtils.TryFindFamilySymbol(Document, "m_FieldPoint", pointTypeSymbolName, out fieldPointSymbol))
                        {
                            TransactionUtils.WrapInTransaction(Document, () =>
                            {
                                FamilyUtils.TryLoadFamilySymbol(Document, "m_FieldPoint", pointTypeSymbolName, out fieldPointSymbol);
                            },
                            "Load Field Point Family");
                        }

                        if (fieldPointSymbol != null)
                        {
                            // A family symbol has to be active before instances of it are placed.
                            // Activation therefore runs in its own transaction before any instance
                            // is created.
                            if (!fieldPointSymbol.IsActive)
                            {
                                TransactionUtils.WrapInTransaction(Document, () => fieldPointSymbol.Activate(), "Activate Field Point Family Symbol");
                            }

                            foreach (var point in groupByType)
                            {
                                // Declared outside the transaction lambda, so the new instance can
                                // still be read after that transaction has closed.
                                FamilyInstance fieldPointInstance = null;

                                TransactionUtils.WrapInTransaction(Document, () =>
                                {
                                    // The old instance is deleted before the new one is created,
                                    // inside the same transaction, so a failure rolls back both
                                    // steps.
                                    Document.Delete(point.PointInstance.Id);

                                    // Location is held in display units. Dividing by the unit's
                                    // conversion factor gives internal units before the transform
                                    // into model coordinates.
                                    var pt = CurrentCoordinateSystem.GetTransformedPoint(Point.Multiply(point.Location, 1d / conversionFactor));
                                    // The new instance is placed as non-structural at the
                                    // transformed model position.
                                    fieldPointInstance = Document.Create.NewFamilyInstance(pt.AsXYZ(), fieldPointSymbol, StructuralType.NonStructural);
                                    if (fieldPointInstance != null)
                                    {
                                        // Each of these writes is skipped when the property is not
                                        // found on the new instance, because the call after
                                        // GetProperty is null-conditional.
                                        PropDefs.BIMPro.m_point_id_new
                                            .GetProperty(fieldPointInstance)
                                            ?.WriteValue(point.IdParameter, false);
                                        PropDefs.BIMPro.m_point_name_new
                                            .GetProperty(fieldPointInstance)
                                            ?.WriteValue(point.Name, false);
                                        PropDefs.BIMPro.m_point_description_new
                                            .GetProperty(fieldPointInstance)
                                            ?.WriteValue(point.Description, false);
                                        PropDefs.BIMPro.m_point_status_new
                                            .GetProperty(fieldPointInstance)
                                            ?.WriteValue(point.Status.GetDescription(), false);
                                        PropDefs.BIMPro.m_owner_id_new
                                            .GetProperty(fieldPointInstance)
                                            ?.WriteValue(point.OwnerId, false);
                                    }
                                },
                                "Update Field Point");

                                // The same view model object is handed the new instance, the new
                                // version and the traditional category. The grid row object is
                                // reused rather than removed and added again.
                                if (fieldPointInstance != null)
                                {
                                    // Read before UpdatePoint runs, so the old validation entry
                                    // can still be found by this id afterwards.
                                    var initialUniqueId = point.UniqueId;
                                    point.UpdatePoint(
                                        Document, fieldPointInstance, CurrentCoordinateSystem, CurrentPrecision, Settings.LengthUnits, FieldPointVersionType.New, FieldPointCategory.Traditional);

                                    // The name-validation entry is keyed by UniqueId. A recreated
                                    // element gets a new UniqueId, so the entry is re-keyed here,
                                    // otherwise the old id would remain.
                                    var pointValidation = AllFieldPointNames.FirstOrDefault(p => string.Equals(p.UniqueId, initialUniqueId));
                                    if (pointValidation != null)
                                    {
                                        pointValidation.UniqueId = point.UniqueId;
                                        pointValidation.Name = point.Name;
                                    }
                                }
                            }
                        }
                    }

                    // Assimilate merges all the inner transactions into one undo step. If any step
                    // throws, the catch rolls back the whole group.
                    trans.Assimilate();

                    // The grid, name validation and filters are refreshed only after the group has
                    // been assimilated. After a rollback none of them is refreshed.
                    PointsView.Refresh();
                    ValidateFieldPointNames();
                    UpdateFilterCollections();

                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, "Unable to update selected Field Points.");

                    trans.RollBack();
                }
            }
        }

        /// <summary>
        /// Deletes the selected points after a confirmation. The count shown comes from
        /// SelectedPoints, which holds only Revit point view models.
        /// </summary>
        public override void DeleteFieldPoints()
        {
            int selectedCount = SelectedPoints.Count();
            if (selectedCount == 0)
            {
                return;
            }

            var deleteResult = BradeLiaMessageDlg.Show(
                "Delete Field Points",
                string.Format("You selected {0} Field Points. Do you want to delete them?", selectedCount),
                string.Empty,
                "Yes",
                "No",
                TextAlignment.Left);

            if (!(deleteResult ?? false))
            {
                return;
            }

            // One transaction covers every element deletion and every hanger data change, so they
            // commit or roll back together.
            using (Transaction trans = new Transaction(Document, "Delete Field Points"))
            {
                // The list is copied because Points.Remove changes the collection that
                // SelectedPoints enumerates.
                var copyOfSelected = SelectedPoints.ToList();
                try
                {
                    trans.Start();

                    foreach (var point in copyOfSelected)
                    {
                        // Family points are deleted as elements. A hanger point is only removed
                        // from its hanger's stored data, so the hanger element stays.
                        if (point.InstanceType == FieldPointInstanceType.Family)
                        {
                            // Deleting the family instance removes it from the model. The matching
                            // grid row is removed straight after.
                            Document.Delete(point.RevitElement.Id);

                            Points.Remove(point);
                        }
                        else if (point is FieldPointDirectShapeViewModel_Revit directShapePoint)
                        {
                            // DeletePointData only changes the hanger's stored data, so it must
                            // run inside the open transaction.
                            directShapePoint.DeletePointData();

                            Points.Remove(directShapePoint);
                        }

                        // The validation entry is removed by the point's UniqueId. Renumbering and
                        // duplicate-name checks then no longer count this name.
                        var pointValidation = AllFieldPointNames.FirstOrDefault(p => string.Equals(p.UniqueId, point.UniqueId));
                        if (pointValidation != null)
                        {
                            AllFieldPointNames.Remove(pointValidation);
                        }
                    }

                    trans.Commit();

                    // The grid refresh, name validation and filter updates run only after a
                    // successful commit.
                    PointsView.Refresh();
                    ValidateFieldPointNames();
                    UpdateFilterCollections();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, "Unable to delete selected Field Points.");

                    trans.RollBack();
                }

                copyOfSelected.Clear();
            }
        }

        /// <summary>
        /// Lets the user pick elements, makes them the model selection and loads the grid from that
        /// selection. Any exception, including cancelling PickObjects, puts back the previous model
        /// selection and source.
        /// </summary>
        public override void SelectPointsInModel()
        {
            // The current source and model selection are saved here, so the catch block can
            // restore both.
            var source = PointSource;
            var initialSelectedElements = UIDocument.Selection.GetElementIds().ToList();
            try
            {
                // Visibility modes and overrides are cleared first, so the pick is made in the
                // unmodified view.
                Reset();

                // clear
                UIDocument.Selection.SetElementIds(new List<ElementId>());

                // PickObjects accepts any element. ReloadFieldPoints later keeps only field point
                // instances, field points nested in the picked instances, and picked hangers.
                var references = UIDocument.Selection.PickObjects(ObjectType.Element, "Select Field Point elements and click Finish.");
                if (references.Any())
                {
                    var selectedElementIds = references.Select(s => s.ElementId);
                    UIDocument.Selection.SetElementIds(selectedElementIds.ToList());
                }

                // When the source was anything other than Selection, this setter starts the reload
                // by itself.
                PointSource = FieldPointSource.Selection;
                // Setting the same source again would not reload, so the reload is called here for
                // a new selection under an unchanged source.
                if (PointSource == source)
                {
                    ReloadFieldPoints();
                }
            }
            catch (Exception)
            {
                // Restoring the source reloads the grid only if the source had already been
                // switched to Selection before the failure. Otherwise the value does not change
                // and the setter does nothing.
                UIDocument.Selection.SetElementIds(initialSelectedElements);
                PointSource = source;
            }
        }

        /// <summary>
        /// Renumbers points with the settings from the last renumber dialog and can also place
        /// tags. The steps run in this order: choose the points, apply the dialog settings, sort
        /// them when sequence numbering is chosen, rename them in one transaction, revalidate
        /// names, then tag.
        /// </summary>
        public override void RenumberFieldPoints()
        {
            // Null until ShowRenumberFieldPointsDialog has run, so calling this without the dialog
            // does nothing.
            if (_renumberFieldPointsViewModel == null)
            {
                return;
            }

            // Starts as the grid selection in its current order. That order is used for every
            // numbering option other than selection order and sequence.
            IEnumerable<FieldPointViewModel_Revit> fieldPointsToRename = SelectedPoints;
            if (_renumberFieldPointsViewModel.NumberingOption == FieldPointRenumberOption.SelectionOrder)
            {
                fieldPointsToRename = preparePointsToRenumberBySelectionOrder(_renumberFieldPointsViewModel);
                // The option bar's flag is static and still holds the last state, so a Cancel
                // during picking stops the whole renumber before any settings are applied.
                if (_selectionOrderOptionBar.Flag == SelectionModeState.Cancel)
                {
                    return;
                }
            }

            _renumberFieldPointsViewModel.ApplySettings();

            // The progress form has one step for renaming, plus one more step when tags are to be
            // placed.
            var progressForm = new ProgressForm("Field Points Renumber", "Renumber point names:" + Environment.NewLine, _renumberFieldPointsViewModel.IsPlaceTag ? 2 : 1);

            // Sequence ordering is computed after ApplySettings, so it uses the numbering
            // direction the dialog has just saved.
            if (_renumberFieldPointsViewModel.NumberingOption == FieldPointRenumberOption.Sequence)
            {
                fieldPointsToRename = preparePointsToRenumberBySequence(_renumberFieldPointsViewModel);
            }

            // When selection-order picking returned no points, renaming is skipped. The progress
            // and tag steps below still run.
            if (fieldPointsToRename.Any())
            {
                // All renames, for family points and hanger points alike, go into this one
                // transaction.
                TransactionUtils.WrapInTransaction(Document,
                    () =>
                    {
                        renumberFieldPoints(fieldPointsToRename, _renumberFieldPointsViewModel);
                    },
                    "Renumber Field Points");

                ValidateFieldPointNames();
            }

            progressForm.Increment();
            if (_renumberFieldPointsViewModel.IsPlaceTag)
            {
                progressForm.SetMessage("Set point tags:" + Environment.NewLine);

                // Tagging works on the whole of SelectedPoints, not only on the list that was
                // renumbered.
                if (_renumberFieldPointsViewModel.UseDefaultCategoryTag)
                {
                    setDefaultAnnotationTag(SelectedPoints);
                }
                else
                {
                    // A specific tag is placed only when the chosen tag is a Revit field point tag
                    // with a valid element category. Otherwise no tags are placed on this path.
                    if (_renumberFieldPointsViewModel.SelectedTag is FieldPointTag_Revit fieldPointTag && fieldPointTag.PointCategory != BuiltInCategory.INVALID)
                    {
                        setSelectedAnnotationTag(SelectedPoints, fieldPointTag);
                    }
                }

                progressForm.Increment();
            }

            progressForm.Close();
        }

        /// <summary>
        /// Creates a new renumber view model from the current settings, document and selection, and
        /// stores it for RenumberFieldPoints. The chosen numbering option is reported through the
        /// out parameter even when the dialog is cancelled.
        /// </summary>
        public override bool ShowRenumberFieldPointsDialog(out FieldPointRenumberOption renumberOption)
        {
            _renumberFieldPointsViewModel = new RenumberFieldPointsViewModel_Revit(Settings, Document, SelectedPoints);
            var renumberFieldPointWindow = new RenumberFieldPointsView(_renumberFieldPointsViewModel);

            var dialogResult = renumberFieldPointWindow.ShowDialog();
            renumberOption = _renumberFieldPointsViewModel.NumberingOption;

            // A null dialog result counts as cancelled.
            return dialogResult ?? false;
        }

        /// <summary>
        /// Warns about duplicate names but still continues. The user then picks format options and
        /// a file path. The exported dates are stamped in a transaction while the file is written,
        /// and an optional CAD export of the active view follows.
        /// </summary>
        public override void ExportFieldPoints()
        {
            if (SelectedPoints.Any(p => !p.IsUniqueName))
            {
                BradeLiaMessageDlg.Show(
                    "Export Field Points",
                    "Duplicate field point names detected. This may interfere with point identification. It is recommended to assign unique names before exporting.",
                    string.Empty,
                    string.Empty,
                    "OK",
                    TextAlignment.Left);
            }

            var exportViewModel = new PointManagerExportViewModel(Settings);

            var exportView = new PointManagerExportView(exportViewModel);
            var dialogResult = exportView.ShowDialog();
            if (!(dialogResult ?? false))
            {
                return;
            }

            string path = null;
            using (var saveFileDialog = new SaveFileDialog { Title = "Field Points Export:", Filter = exportViewModel.SelectedFileFormat.GetFileDialogFilter() })
            {
                // The robotics CSV format uses its own default file name. The other formats add
                // the format's default extension to the shared base name.
                if (exportViewModel.SelectedFileFormat == FieldPointExportFileFormat.BrateRioRoboticsCSV)
                {
                    saveFileDialog.FileName = BrateRioRoboticsExportFileName;
                }
                else
                {
                    saveFileDialog.FileName = FieldPointsExportFileName + exportViewModel.SelectedFileFormat.GetDefaultExtension();
                }

                var saveDialogResult = saveFileDialog.ShowDialog();
                if (saveDialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                path = saveFileDialog.FileName;
            }

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Taken as a list, so the same points in the same order are stamped, written and, on
            // failure, restored by index from previousDates.
            var fieldPointsToExport = SelectedPoints.ToList();
            // With no selected points, no file is written and no progress form is opened, even
            // after both dialogs were accepted.
            if (!fieldPointsToExport.Any())
            {
                return;
            }

            var progressForm = new ProgressForm("Field Points Export", "Export points data:" + Environment.NewLine, exportViewModel.IncludeCadFile ? 2 : 1);
            // Exported dates are committed only once the file is written. A write failure rolls
            // them back, on the points as in the model, and is shown to the user.
            var previousDates = fieldPointsToExport.Select(p => p.ExportedDate).ToList();
            using (Transaction trans = new Transaction(Document, "Change Field Point Exported Dates"))
            {
                try
                {
                    trans.Start();

                    var delimiter = exportViewModel.SelectedDelimiter.GetStringLiteral();
                    // Formatted with the invariant culture so the date string does not depend on
                    // the machine's regional settings.
                    var currentDateTime = DateTime.Now.ToString(DefaultDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                    // The dates are changed before the export data is built, so a visible
                    // exported-date column already shows the new stamp.
                    foreach (var point in fieldPointsToExport)
                    {
                        point.ChangeExportedDate(currentDateTime);
                    }

                    // Both builders start with header lines, so the written file always holds at
                    // least its header, even when no point row is produced.
                    IEnumerable<string> exportFileData = exportViewModel.SelectedFileFormat == FieldPointExportFileFormat.BrateRioRoboticsCSV ?
                        prepareDataForBrateRioRoboticsExportFile(fieldPointsToExport, delimiter, currentDateTime) :
                        prepareDataForTraditionalExportFile(fieldPointsToExport, delimiter);

                    if (exportFileData.Any())
                    {
                        File.WriteAllLines(path, exportFileData);
                    }

                    // The date changes are committed only after the file has been written
                    // successfully.
                    trans.Commit();

                    // Only the exported-date filter is updated, because no other point data
                    // changed.
                    UpdateExportedDateFilterCollection();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, "Unable to export selected Field Points.");

                    trans.RollBack();
                    // The rollback undoes the dates in the model. The view model dates are reset
                    // here by index so they match the model again.
                    for (int i = 0; i < fieldPointsToExport.Count; i++)
                    {
                        fieldPointsToExport[i].ExportedDate = previousDates[i];
                    }

                    BradeLiaMessageDlg.Show(
                        "Export Field Points",
                        $"Failed to export file: {path}",
                        string.Empty,
                        string.Empty,
                        "OK",
                        TextAlignment.Left);
                }
            }

            // The first progress step completes whether the data export succeeded or failed.
            progressForm.Increment();

            // The CAD export runs even after a failed data export, because it sits outside the try
            // block of the date transaction.
            if (exportViewModel.IncludeCadFile)
            {
                progressForm.SetMessage("Export CAD file:" + Environment.NewLine);

                try
                {
                    // The handler deletes warnings so that they do not interrupt CAD export. It is
                    // always removed in finally.
                    Document.Application.FailuresProcessing += application_FailuresProcessing;

                    if (exportViewModel.SelectedCadFormat == FieldPointExportCadFormat.DXF)
                    {
                        // The CAD file is written beside the data file with the same base name,
                        // and only the active view is exported. For a data file named points.csv,
                        // the CAD file is named points in the same folder, with the exporter's own
                        // extension.
                        Document.Export(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path),
                            new List<ElementId>() { Document.ActiveView.Id }, new DXFExportOptions());
                    }
                    else if (exportViewModel.SelectedCadFormat == FieldPointExportCadFormat.DWG)
                    {
                        Document.Export(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path),
                            new List<ElementId>() { Document.ActiveView.Id }, new DWGExportOptions());
                    }
                    else if (exportViewModel.SelectedCadFormat == FieldPointExportCadFormat.IFC)
                    {
                        // IFC export requires an open transaction, unlike the DXF and DWG exports.
                        using (Transaction trans = new Transaction(Document, "IFC Export"))
                        {
                            try
                            {
                                trans.Start();

                                // This overload receives no view list, unlike the DXF and DWG
                                // calls above.
                                Document.Export(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path), new IFCExportOptions());

                                trans.Commit();
                            }
                            catch (Exception ex)
                            {
                                trans.RollBack();
                                Log.Instance.Error(ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // CAD export errors are only logged. The user sees no message for them.
                    Log.Instance.Error(ex.Message);
                }
                finally
                {
                    Document.Application.FailuresProcessing -= application_FailuresProcessing;
                }

                progressForm.Increment();
            }

            progressForm.Close();
        }

        /// <summary>
        /// Writes the selected points into a TFLX job file after a confirmation and a check that
        /// every name is unique. Each point becomes a design point or a control point on the job's
        /// default layer.
        /// </summary>
        public override void ExportTFLXFile()
        {
            var selectedCount = SelectedPoints.Count();
            if (selectedCount == 0)
            {
                return;
            }

            var res = BradeLiaMessageDlg.Show(
                "Export TFLX",
                string.Format("Do you want to export {0} points into TFLX file?", selectedCount),
                string.Empty,
                "Yes",
                "No",
                TextAlignment.Left);

            if (!(res ?? false))
            {
                return;
            }

            // Exact, case-sensitive comparison of names. TFLX export needs every point name to be
            // unique.
            if (SelectedPoints.Select(p => p.Name).Distinct().Count() != selectedCount)
            {
                BradeLiaMessageDlg.Show(
                    "Export TFLX",
                    "Names of selected points should be unique before export into TFLX file. Please, rename the selected points and try again.",
                    string.Empty,
                    string.Empty,
                    "OK",
                    TextAlignment.Left);

                return;
            }

            string file = null;

            using (var dlg = new SaveFileDialog())
            {
                dlg.Title = "Export TFLX:";
                dlg.Filter = "TFLX Files (*.tflx) | *.tflx";
                dlg.FileName = "FieldPoints.tflx";
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                file = dlg.FileName;
            }

            if (string.IsNullOrEmpty(file))
            {
                return;
            }

            // The progress has one step per point plus one for saving. After saving, the progress
            // is set straight to the total.
            var progressForm = new ProgressForm("Export TFLX", "Export points data:" + Environment.NewLine, selectedCount + 1);

            try
            {
                // The job is opened on the chosen path and disposed at the end of the using block.
                using (var job = new Brimeto.FieldLink.Job.JobService().OpenJob(file))
                {
                    // When no job is returned, nothing is written and no message is shown.
                    if (job != null)
                    {
                        foreach (var selectedPoint in SelectedPoints)
                        {
                            // Coordinates are written to the job file in meters, whatever the
                            // display units.
                            var x = selectedPoint.X.ConvertTo(LengthUnits.Meters);
                            var y = selectedPoint.Y.ConvertTo(LengthUnits.Meters);
                            var z = selectedPoint.Z.ConvertTo(LengthUnits.Meters);

                            // Every type other than the two control names is exported as a design
                            // point.
                            var pointType = Brimeto.FieldLink.Data.PointType.Design;
                            // Both the legacy type name "Control" and the new type name "Control
                            // Point" map to the control point type.
                            if (string.Equals(selectedPoint.Type, "Control", StringComparison.OrdinalIgnoreCase) ||
                                string.Equals(selectedPoint.Type, "Control Point", StringComparison.OrdinalIgnoreCase))
                            {
                                pointType = Brimeto.FieldLink.Data.PointType.Control;
                            }

                            var designPoint = Brimeto.FieldLink.Data.DesignPoint.Create(
                                selectedPoint.Name,
                                x, y, z,
                                job.DefaultLayer,
                                selectedPoint.Description,
                                pointType);
                            // A point for which Create returns null is skipped, and the export
                            // continues with the next point.
                            if (designPoint != null)
                            {
                                job.Add(designPoint);
                            }

                            progressForm.Increment();
                        }

                        // Save is called once, after all points have been added.
                        job.Save();
                        progressForm.Current = progressForm.Total;
                    }
                }

                // Returning inside the try block still runs finally, which closes the progress
                // form.
                return;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, $"Failed to export file: {file}");

                BradeLiaMessageDlg.Show(
                    "Export TFLX",
                    $"Failed to export file: {file}",
                    "Export TFLX",
                    string.Empty,
                    string.Empty,
                    "OK",
                    TextAlignment.Left);
            }
            finally
            {
                progressForm.Close();
            }
        }

        public override void ChangeFieldPointName(FieldPointViewModel fieldPoint, string newName)
        {
            // The model change happens in its own transaction before the base class updates the
            // grid state.
            TransactionUtils.WrapInTransaction(Document, () => fieldPoint.ChangeName(newName), "Change Field Point Name");

            base.ChangeFieldPointName(fieldPoint, newName);
        }

        /// <summary>
        /// Moves family points to the coordinates now held in their view models, then refreshes the
        /// moved points. Each point's Location supplies the target position.
        /// </summary>
        public override void ChangedFieldPointCoordinates(IEnumerable<FieldPointViewModel> fieldPoints, int coordinateType, string newCoordinate)
        {
            if (fieldPoints.Any())
            {
                // Location is held in display units. Dividing by this factor gives internal units
                // before the coordinate transform.
                double conversionFactor = new Length().Conversions[Settings.LengthUnits];

                var pointsToUpdate = new List<FieldPointFamilyViewModel_Revit>();
                TransactionUtils.WrapInTransaction(Document,
                () =>
                {
                    // The OfType filter drops hanger points, so only family points can be moved
                    // here.
                    foreach (var fieldPoint in fieldPoints.OfType<FieldPointFamilyViewModel_Revit>())
                    {
                        // Nested points are skipped because their position follows their host.
                        if (!fieldPoint.Nested)
                        {
                            try
                            {
                                // For example, if InitialCoordinates is (10, 0, 0) and the
                                // transformed target is (12, 0, 0), the element is moved by (2, 0,
                                // 0).
                                var pt = CurrentCoordinateSystem.GetTransformedPoint(Point.Multiply(fieldPoint.Location, 1d / conversionFactor));
                                // The move is the difference between the new transformed position
                                // and the coordinates recorded at load. Points that fail to move
                                // are skipped silently.
                                ElementTransformUtils.MoveElement(Document, fieldPoint.PointInstance.Id, pt.AsXYZ() - fieldPoint.InitialCoordinates);
                                // Only points whose move succeeded are collected for the refresh
                                // below.
                                pointsToUpdate.Add(fieldPoint);
                            }
                            catch { }
                        }
                    }
                },
                "Change Field Point Coordinates");

                if (pointsToUpdate.Any())
                {
                    foreach (var fieldPoint in pointsToUpdate)
                    {
                        // Only moved points are refreshed, after the transaction has ended, so
                        // they read their committed positions.
                        fieldPoint.UpdatePoint(
                            Document, fieldPoint.PointInstance, CurrentCoordinateSystem, CurrentPrecision, Settings.LengthUnits, fieldPoint.VersionType, FieldPointCategory.Traditional);
                    }

                    // The view and the filters are refreshed only when at least one point moved.
                    PointsView.Refresh();

                    UpdateFilterCollections();
                }
            }
        }

        /// <summary>
        /// Applies one description to every given point inside a single transaction. An empty input
        /// opens no transaction.
        /// </summary>
        public override void ChangedFieldPointDescriptions(IEnumerable<FieldPointViewModel> fieldPoints, string newDescription)
        {
            if (fieldPoints.Any())
            {
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    foreach (var fieldPoint in fieldPoints)
                    {
                        fieldPoint.ChangeDescription(newDescription);
                    }
                },
                "Change Field Point Descriptions");
            }
        }

        /// <summary>
        /// New-version points have their family type swapped to the named type of the chosen
        /// family. Old-version points change their type through ChangeType.
        /// </summary>
        public override void ChangedFieldPointTypes(IEnumerable<FieldPointViewModel> fieldPoints, FieldPointCategory category, bool isNewVersion, string newType)
        {
            // An empty type or "None" is ignored, and no change is made.
            if (fieldPoints.Any() && !string.IsNullOrEmpty(newType) && !string.Equals(newType, "None", StringComparison.OrdinalIgnoreCase))
            {
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    if (isNewVersion)
                    {
                        // The family file is chosen by category: traditional points use the field
                        // point family, and all others the robotic family.
                        var familyName = (category == FieldPointCategory.Traditional ? "m_FieldPoint" : "m_BrateRio_Robotics_Point") + ".rfa";
                        FamilySymbol fieldPointSymbol = null;
                        TransactionUtils.WrapInTransaction(Document, () =>
                        {
                            // GetFamilySymbol receives the family file name with its extension,
                            // unlike TryFindFamilySymbol in UpdateFieldPoints, which receives the
                            // bare family name.
                            fieldPointSymbol = FamilyUtils.GetFamilySymbol(Document, familyName, newType);
                        },
                        "Load Field Point Family");

                        // When no symbol is found, no point changes type and no message is shown.
                        if (fieldPointSymbol != null)
                        {
                            foreach (var fieldPoint in fieldPoints)
                            {
                                // Only family points that have an instance can take a new symbol.
                                // Hanger points are passed over in this branch.
                                if (fieldPoint is FieldPointFamilyViewModel_Revit fieldPointFamily && fieldPointFamily.PointInstance != null)
                                {
                                    // Setting Symbol changes the instance's type in place, so the
                                    // element keeps its id. The view model's Type is then set to
                                    // match.
                                    fieldPointFamily.PointInstance.Symbol = fieldPointSymbol;
                                    fieldPointFamily.Type = newType;
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var fieldPoint in fieldPoints)
                        {
                            fieldPoint.ChangeType(newType);
                        }
                    }
                },
                "Change Field Point Types");
            }
        }

        /// <summary>
        /// Like the other batch edits below, this runs one transaction per call and does nothing
        /// when the list is empty.
        /// </summary>
        public override void ChangedFieldPointStatuses(IEnumerable<FieldPointViewModel> fieldPoints, FieldPointStatus newStatus)
        {
            if (fieldPoints.Any())
            {
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    foreach (var fieldPoint in fieldPoints)
                    {
                        fieldPoint.ChangeStatus(newStatus);
                    }
                },
                "Change Field Point Statuses");
            }
        }

        /// <summary>
        /// The given date string is written as it is. Unlike export, no new timestamp is generated
        /// here.
        /// </summary>
        public override void ChangeFieldPointExportedDates(IEnumerable<FieldPointViewModel> fieldPoints, string newExportedDate)
        {
            if (fieldPoints.Any())
            {
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    foreach (var fieldPoint in fieldPoints)
                    {
                        fieldPoint.ChangeExportedDate(newExportedDate);
                    }
                },
                "Change Field Point Exported Dates");
            }
        }

        /// <summary>
        /// Each point applies the layer change itself through ChangeLayer, inside the one shared
        /// transaction.
        /// </summary>
        public override void ChangeFieldPointLayers(IEnumerable<FieldPointViewModel> fieldPoints, string newLayer)
        {
            if (fieldPoints.Any())
            {
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    foreach (var fieldPoint in fieldPoints)
                    {
                        fieldPoint.ChangeLayer(newLayer);
                    }
                },
                "Change Field Point Layers");
            }
        }

        /// <summary>
        /// The three custom parameter edits follow the same pattern, and each calls its own method
        /// on every point.
        /// </summary>
        public override void ChangeFieldPointCustomParams1(IEnumerable<FieldPointViewModel> fieldPoints, string newCustomParam1)
        {
            if (fieldPoints.Any())
            {
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    foreach (var fieldPoint in fieldPoints)
                    {
                        fieldPoint.ChangeCustomParam1(newCustomParam1);
                    }
                },
                "Change Field Point Custom Parameters 1");
            }
        }

        public override void ChangeFieldPointCustomParams2(IEnumerable<FieldPointViewModel> fieldPoints, string newCustomParam2)
        {
            if (fieldPoints.Any())
            {
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    foreach (var fieldPoint in fieldPoints)
                    {
                        fieldPoint.ChangeCustomParam2(newCustomParam2);
                    }
                },
                "Change Field Point Custom Parameters 2");
            }
        }

        public override void ChangeFieldPointCustomParams3(IEnumerable<FieldPointViewModel> fieldPoints, string newCustomParam3)
        {
            if (fieldPoints.Any())
            {
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    foreach (var fieldPoint in fieldPoints)
                    {
                        fieldPoint.ChangeCustomParam3(newCustomParam3);
                    }
                },
                "Change Field Point Custom Parameters 3");
            }
        }

        public override void ChangedFieldPointCustomProperties(IEnumerable<FieldPointViewModel> fieldPoints, string customPropertyName, string newCustomPropertyValue)
        {
        }

        /// <summary>
        /// Lets the user pick a CSV, DAT or TXT file and review it in the import dialog. Only the
        /// rows left selected there are imported.
        /// </summary>
        public override void ImportFieldPoints()
        {
            string filePath = string.Empty;
            string fileFilter = "CSV files (*.csv)|*.csv|DAT files (*.dat)|*.dat|TXT files (*.txt)|*.txt";
            using (var openFileDialog = new OpenFileDialog { Title = "Field Points Import:", Filter = fileFilter })
            {
                var dialogResult = openFileDialog.ShowDialog();
                if (dialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                filePath = openFileDialog.FileName;
            }

            // A chosen path that does not exist ends the import without a message.
            if (!File.Exists(filePath))
            {
                return;
            }

            var importViewModel = new PointManagerImportViewModel_Revit(UIApplication, Dispatcher, filePath, Points, CoordinateSystems);
            var importView = new PointManagerImportView(importViewModel);
            importView.ShowDialog();
            // Nothing is imported unless the dialog returned true and at least one row is
            // selected.
            if (importView.DialogResult == true && importViewModel.SelectedPoints.Any())
            {
                ImportFieldPoints(importViewModel.SelectedPoints);
            }
        }

        /// <summary>
        /// Each imported row either updates the family point with the same name or creates a new
        /// point. Hanger points are never matched.
        /// </summary>
        public override void ImportFieldPoints(IEnumerable<FieldPointImportedViewModel> importedPoints)
        {
            if (importedPoints.Any())
            {
                double conversionFactor = new Length().Conversions[Settings.LengthUnits];
                // All creates and updates are grouped so that the whole import appears as a single
                // undo step.
                TransactionUtils.WrapInTransactionGroup(Document, () =>
                {
                    foreach (var importedPoint in importedPoints)
                    {
                        // Imported rows are matched to existing family points by exact,
                        // case-sensitive name. The first match wins, so duplicate names in the
                        // model mean only one point is updated.
                        var fieldPoint = Points.OfType<FieldPointFamilyViewModel_Revit>().FirstOrDefault(p => string.Equals(p.Name, importedPoint.Name));
                        if (fieldPoint != null)
                        {
                            updateFieldPoint(fieldPoint, importedPoint, conversionFactor);
                        }
                        else
                        {
                            createNewFieldPoint(importedPoint, conversionFactor);
                        }
                    }
                },
                "Import Field Points");

                // Filters are refreshed after the group has closed. By then Points already holds
                // any rows that createNewFieldPoint added.
                UpdateFilterCollections();
            }
        }

        /// <summary>
        /// Reads a custom column value from a family point's instance through the column's property
        /// key. A hanger point, a missing key, a missing property or a missing value each give
        /// null.
        /// </summary>
        protected override string GetCustomPropertyValue(FieldPointViewModel fieldPoint, PointManagerCustomColumnViewModel customColumnInfo)
        {
            var fieldPointInstance = (fieldPoint as FieldPointFamilyViewModel_Revit)?.PointInstance;
            if (fieldPointInstance == null)
            {
                return null;
            }

            var propertyKey = (customColumnInfo as PointManagerCustomColumnViewModel_Revit).PropertyKey;
            var propertDefinition = propertyKey == null ? null : PropertyKeyInterpreter.GetElementPropertyDefinition(propertyKey);

            return propertDefinition?.GetProperty(fieldPointInstance)?.DisplayValue;
        }

        /// <summary>
        /// Rebuilds Points from scratch for the current source: first the family field points, then
        /// the active point records from hangers, then name validation, the filters and the loaded
        /// event.
        /// </summary>
        protected override void ReloadFieldPoints()
        {
            if (PointSource == FieldPointSource.None)
            {
                return;
            }

            // Points is cleared before collecting, so the grid empties when the source holds no
            // points.
            Points.Clear();

            var fieldPointInstances = new List<FamilyInstance>();
            if (PointSource == FieldPointSource.Selection)
            {
                // Every field point instance in the model is collected once up front, so nested
                // points can be matched to selected hosts without a new query per host.
                var genericAnnotations = new FilteredElementCollector(Document).OfClass(typeof(FamilyInstance)).OfType<FamilyInstance>().Where(p => p.IsFieldPoint()).ToList();

                foreach (var _instance in ElementSelections.GetSelectedElements(UIDocument).OfType<FamilyInstance>().ToList())
                {
                    if (_instance.IsFieldPoint())
                    {
                        fieldPointInstances.Add(_instance);
                    }
                    else
                    {
                        // When a selected element is not a field point, field points nested in it
                        // as sub-components are collected instead. Host and nested instance are
                        // matched by integer element id.
                        var nested = genericAnnotations.Where(p => p.SuperComponent is FamilyInstance y && y.Id.GetValue_Integer() == _instance.Id.GetValue_Integer());
                        if (nested.Any())
                        {
                            fieldPointInstances.AddRange(nested);
                        }
                    }
                }
            }
            else if (PointSource == FieldPointSource.ActiveView)
            {
                fieldPointInstances = new FilteredElementCollector(Document, UIDocument.ActiveView.Id)
                    .OfClass(typeof(FamilyInstance))
                    .OfType<FamilyInstance>()
                    .Where(p => p.IsFieldPoint())
                    .ToList();
            }
            else
            {
                fieldPointInstances = new FilteredElementCollector(Document)
                .OfClass(typeof(FamilyInstance))
                .OfType<FamilyInstance>()
                .Where(p => p.IsFieldPoint())
                .ToList();
            }

            if (fieldPointInstances.Any())
            {
                foreach (var fieldPointInstance in fieldPointInstances)
                {
                    // The family name decides version and category. The two known new families map
                    // to New with their own category, and any other family is treated as Old and
                    // Legacy.
                    var symbolFamilyName = fieldPointInstance.Symbol.FamilyName;

                    var versionType = FieldPointVersionType.Old;
                    FieldPointCategory category = FieldPointCategory.Legacy;
                    if (string.Equals(symbolFamilyName, "m_FieldPoint"))
                    {
                        versionType = FieldPointVersionType.New;
                        category = FieldPointCategory.Traditional;
                    }
                    else if (string.Equals(symbolFamilyName, "m_BrateRio_Robotics_Point"))
                    {
                        versionType = FieldPointVersionType.New;
                        category = FieldPointCategory.BrateRioRobotics;
                    }

                    FieldPointFamilyViewModel_Revit point;
                    // A field point nested in another family instance is built with that host
                    // passed in. Free points use the constructor without a host.
                    if (fieldPointInstance.SuperComponent is FamilyInstance hostElement)
                    {
                        point = new FieldPointFamilyViewModel_Revit(Document, fieldPointInstance, hostElement, CurrentCoordinateSystem, CurrentPrecision, Settings.LengthUnits, versionType, category);
                    }
                    else
                    {
                        point = new FieldPointFamilyViewModel_Revit(Document, fieldPointInstance, CurrentCoordinateSystem, CurrentPrecision, Settings.LengthUnits, versionType, category);
                    }
                    // Each point starts out selected in the grid if its element is selected in the
                    // model.
                    point.IsSelected = UIDocument.Selection.GetElementIds().Contains(fieldPointInstance.Id);

                    Points.Add(point);
                }
            }

            // Direct shapes
            IEnumerable<DirectShape> directShapePoints;
            if (PointSource == FieldPointSource.Selection)
            {
                // In selection mode only selected direct shapes that are hangers contribute. No
                // search for nested elements is made for them.
                directShapePoints = ElementSelections.GetSelectedElements(UIDocument).OfType<DirectShape>().Where(d => d.IsHanger()).ToList();
            }
            else if (PointSource == FieldPointSource.ActiveView)
            {
                directShapePoints = new FilteredElementCollector(Document, UIDocument.ActiveView.Id)
                    .OfClass(typeof(DirectShape))
                    .OfType<DirectShape>()
                    .Where(d => d.IsHanger())
                    .ToList();
            }
            else
            {
                // For the model source, GetAllDirectShapeHangers supplies the hangers of the whole
                // document.
                directShapePoints = Document.GetAllDirectShapeHangers();
            }

            if (!directShapePoints.IsNullOrEmpty())
            {
                // The model selection is read once for all hangers here, while the family loop
                // above reads it again for each point.
                var selectedIds = UIDocument.Selection.GetElementIds();

                foreach (var hanger in directShapePoints)
                {
                    // The parameter is looked up by its shared parameter GUID. A hanger without
                    // it, or with blank text, contributes no points.
                    var hangerParameter = hanger.get_Parameter(PropDefs.BIMPro.m_hanger_points.Guid);
                    if (hangerParameter == null)
                    {
                        continue;
                    }

                    var jsonString = hangerParameter.AsString();
                    if (string.IsNullOrWhiteSpace(jsonString))
                    {
                        continue;
                    }

                    // Stored data is a JSON list of point records. Records that are null or
                    // inactive are skipped in this method and in loadFieldPoints.
                    var pointsData = JsonConvert.DeserializeObject<List<PointData>>(jsonString);
                    if (pointsData == null || !pointsData.Any())
                    {
                        continue;
                    }

                    foreach (var pointData in pointsData)
                    {
                        if (pointData == null || !pointData.IsActive)
                        {
                            continue;
                        }

                        // Each active record becomes its own grid row. A hanger with three active
                        // records gives three rows, all sharing that hanger element.
                        var directSapeSinglePoint = new FieldPointDirectShapeViewModel_Revit(Document, hanger, hangerParameter, pointsData, pointData, CurrentCoordinateSystem, CurrentPrecision, Settings.LengthUnits);
                        // Every active point on a hanger shares the hanger element's selection
                        // state.
                        directSapeSinglePoint.IsSelected = selectedIds.Contains(hanger.Id);

                        Points.Add(directSapeSinglePoint);
                    }
                }
            }

            ValidateFieldPointNames();
            UpdateFilterCollections();

            // IsDataAlreadyLoaded is set only at the end, after the full rebuild has finished.
            IsDataAlreadyLoaded = true;
            OnDataLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Selects and shows the selected points' elements in the model. The ids are kept in a set
        /// because several hanger points share one element.
        /// </summary>
        private void selectElementsInModel(bool selectElements = true)
        {
            var selectedElementIds = new HashSet<ElementId>(SelectedPoints.Select(p => p.RevitElement.Id));
            if (selectedElementIds?.Count <= 0)
            {
                return;
            }

            if (selectElements)
            {
                // The selection is cleared first and then set, so the view registers it as a fresh
                // selection.
                UIDocument.Selection.SetElementIds(new List<ElementId>());
                // The cleared selection is replaced with the set of element ids gathered above.
                UIDocument.Selection.SetElementIds(selectedElementIds);
            }

            // In an assembly view the elements are only selected. No zoom is done and the
            // visibility overrides are left unchanged.
            if (UIDocument.ActiveView.IsAssemblyView)
            {
                return;
            }

            // Only elements present in the active view can be shown, so the selected ids are
            // intersected with the view's elements before zooming.
            var activeViewElementIds = new FilteredElementCollector(UIDocument.Document, UIDocument.ActiveView.Id).ToElementIds();
            var visibleSelectedElementIds = activeViewElementIds.Where(p => selectedElementIds.Contains(p)).ToList();
            if (visibleSelectedElementIds.Any())
            {
                // When none of the selected elements is in the active view, neither the zoom nor
                // the visibility update happens.
                UIDocument.ShowElements_Safe(visibleSelectedElementIds);

                updateVisibilityGraphics();
            }
        }

        private void updateVisibilityGraphicsByActionBtn()
        {
            updateVisibilityGraphics();
        }

        /// <summary>
        /// Applies isolate, then ghost, then section box to the selected elements in one
        /// transaction, for each mode whose flag is set.
        /// </summary>
        private void updateVisibilityGraphics()
        {
            // Nothing is done unless at least one of isolate, ghost or scope box is active.
            if (!IsIsolated && !IsGhosted && !IsScopeBoxed)
            {
                return;
            }

            var selectedFieldPointInstances = SelectedPoints.Select(p => p.RevitElement).ToList();
            // An empty selection leaves the current overrides in place instead of clearing them.
            if (selectedFieldPointInstances.Any())
            {
                TransactionUtils.WrapInTransaction(UIDocument.Document,
                    () =>
                    {
                        if (IsIsolated)
                        {
                            ViewController.VisibilityIsolate(selectedFieldPointInstances);
                        }

                        if (IsGhosted)
                        {
                            ViewController.VisibilityGhost(selectedFieldPointInstances);
                        }

                        if (IsScopeBoxed)
                        {
                            ViewController.SetSectionBox(selectedFieldPointInstances);
                        }
                    },
                    "Update Visibility Graphics");
            }
        }

        /// <summary>
        /// Fills AllFieldPointNames from the entire model, whatever PointSource is later set to, so
        /// duplicate checks and renumbering also see points outside the grid. It is called once
        /// from the constructor. Later edits keep the list in step by updating, re-keying or
        /// removing entries by hand.
        /// </summary>
        private void loadFieldPoints()
        {
            var fieldPointInstances = new FilteredElementCollector(Document)
                .OfClass(typeof(FamilyInstance))
                .OfType<FamilyInstance>()
                .Where(p => p.IsFieldPoint())
                .ToList();

            if (fieldPointInstances.Any())
            {
                foreach (var fieldPointInstance in fieldPointInstances)
                {
                    // New-version families store the name in the new name parameter. Old families
                    // store it in the legacy parameter, where double quotes are removed.
                    string name = fieldPointInstance.Symbol.FamilyName == "m_FieldPoint" ||
                        fieldPointInstance.Symbol.FamilyName == "m_BrateRio_Robotics_Point" ?
                        fieldPointInstance.get_Parameter(PropDefs.BIMPro.m_point_name_new.Guid)?.AsString() :
                        fieldPointInstance.get_Parameter(PropDefs.BIMPro.m_name.Guid)?.AsString()?.Replace("\"", string.Empty);

                    // A missing name parameter gives a null name, and the entry is still added.
                    AllFieldPointNames.Add(new PointValidationInfo(fieldPointInstance.UniqueId, name));
                }
            }

            var hangers = Document.GetAllDirectShapeHangers();
            foreach (var hanger in hangers)
            {
                var jsonString = hanger.get_Parameter(PropDefs.BIMPro.m_hanger_points.Guid)?.AsString();
                if (string.IsNullOrWhiteSpace(jsonString))
                {
                    continue;
                }

                var pointsData = JsonConvert.DeserializeObject<List<PointData>>(jsonString);
                if (pointsData == null || !pointsData.Any())
                {
                    continue;
                }

                foreach (var pointData in pointsData)
                {
                    if (pointData == null || !pointData.IsActive)
                    {
                        continue;
                    }

                    // Hanger records have no element of their own. Each record's key is built from
                    // the hanger's UniqueId and the record's Id.
                    AllFieldPointNames.Add(new PointValidationInfo(
                        PointManagerHelper.GenerateItemGuid(hanger.UniqueId, pointData.Id),
                        pointData.Name));
                }
            }
        }

        private string mapNewPointType(string oldPointType)
        {
            // An empty type or "None" maps to the control point type. Any other type becomes
            // "<type> Point", which has to match a type name in the new family.
            if (string.IsNullOrWhiteSpace(oldPointType) || oldPointType.Equals("None"))
            {
                return $"{FieldPointType.Control} Point";
            }

            // For example, an old type "Control" becomes "Control Point".
            return oldPointType + " Point";
        }

        private void renumberFieldPoints(
            IEnumerable<FieldPointViewModel> fieldPoints, RenumberFieldPointsViewModel renumberViewModel)
        {
            // Family-instance points and hanger (DirectShape) points are named under separate
            // prefix, start and separator settings, so they are renumbered in two independent
            // passes.
            var points = fieldPoints.Where(p => p.InstanceType != FieldPointInstanceType.DirectShape);
            if (points.Any())
            {
                renumberFieldPointName(points,
                    renumberViewModel.TraditionalPointPrefix,
                    renumberViewModel.TraditionalPointStartNumber,
                    renumberViewModel.UseTraditionalPointNameSeparator,
                    renumberViewModel.TraditionalPointSelectedSeparator);
            }

            var hangers = fieldPoints.Where(p => p.InstanceType == FieldPointInstanceType.DirectShape);
            if (hangers.Any())
            {
                if (renumberViewModel.UseHangerNameAsPrefix)
                {
                    // With the hanger name as prefix, each host hanger is renumbered as its own
                    // group, so numbering starts over for every hanger.
                    foreach (var group in hangers.GroupBy(p => p.Host))
                    {
                        if (renumberViewModel.UseHangerRodNumberAsStartNumber)
                        {
                            // For example, a rod whose points have ids 3, 4 and 5 is numbered from
                            // 3, unless existing names with the same prefix raise the start, as
                            // renumberFieldPointName describes.
                            var rodPoints = group.OrderBy(p => p.OwnerId).ThenBy(p => p.IdParameter);
                            // Hanger points are ordered by owner and then by id. When the lowest
                            // id is 0 the numbering starts at 1, so a rod whose first point has id
                            // 0 is not numbered from 0.
                            var sourceNumber = rodPoints.First().IdParameter == 0 ? 1 : rodPoints.First().IdParameter;
                            // The group key, which is the host value, is used as the name prefix.
                            renumberFieldPointName(rodPoints, group.Key, sourceNumber.ToString(), renumberViewModel.UseHangerPointNameSeparator,
                                renumberViewModel.HangerPointSelectedSeparator);
                        }
                        else
                        {
                            renumberFieldPointName(group, group.Key, renumberViewModel.HangerPointStartNumber,
                                renumberViewModel.UseHangerPointNameSeparator, renumberViewModel.HangerPointSelectedSeparator);
                        }
                    }
                }
                else
                {
                    renumberFieldPointName(hangers,
                        renumberViewModel.HangerPointPrefix,
                        renumberViewModel.HangerPointStartNumber,
                        renumberViewModel.UseHangerPointNameSeparator,
                        renumberViewModel.HangerPointSelectedSeparator);
                }
            }
        }

        private void renumberFieldPointName(
            IEnumerable<FieldPointViewModel> selectedFieldPoints,
            string initialPrefix,
            string initialStartNumberString,
            bool useNameSeparator,
            string nameSeparator)
        {
            // Deferred, so it reads the points' current names each time it is enumerated. Names
            // assigned earlier in this run are therefore seen by later checks.
            IEnumerable<string> selectedFieldPointNames = selectedFieldPoints.Select(point => point.Name);

            // If the start number cannot be parsed it becomes 0, so numbering then starts at 0.
            int.TryParse(initialStartNumberString, out int initialStartNumber);

            // With the separator off, prefix and number are joined directly. For example, prefix A
            // and number 5 give "A5", while a separator "-" gives "A-5".
            string separator = useNameSeparator ? nameSeparator : string.Empty;

            // Holds the names already used outside the selection with this prefix and separator.
            // It is lazy, so its contents follow the renames made during this run.
            IEnumerable<string> existingPointNames = GetExistingFieldPointNames(selectedFieldPointNames, initialPrefix, separator);
            // When other points outside the selection already use this prefix and separator,
            // numbering continues one past their highest suffix and the typed start number is
            // ignored. For example, existing "A-3" and "A-7" make the first renamed point "A-8".
            int nextItemNumber = existingPointNames.Any() == true ? GetPointNameMaxSuffix(existingPointNames) + 1 : initialStartNumber;

            // Gap filling always starts at the typed start number, while the other path starts one
            // past the highest existing suffix.
            if (Settings.FillNumberGaps)
            {
                UpdatePointNamesFillingGaps(selectedFieldPoints, existingPointNames, initialStartNumber, initialPrefix, separator);
            }
            else
            {
                UpdatePointNames(selectedFieldPoints, initialPrefix, separator, nextItemNumber);
            }
        }

        /// <summary>
        /// Keeps names whose prefix-with-separator part equals prefix plus separator, and drops any
        /// name currently held by a selected point. The points being renumbered therefore do not
        /// block their own numbers.
        /// </summary>
        private IEnumerable<string> GetExistingFieldPointNames(IEnumerable<string> selectedFieldPointNames, string prefix, string separator)
        {
            return AllFieldPointNames
                .Where(point => point.Name.GetNamePrefixWithSeparator() == prefix + separator &&
                    !selectedFieldPointNames.Any(selectedName => selectedName == point.Name))
                .Select(fp => fp.Name);
        }

        private void UpdatePointNamesFillingGaps(
            IEnumerable<FieldPointViewModel> selectedFieldPoints,
            IEnumerable<string> existingPointNames,
            int initialItemNumber,
            string initialPrefix,
            string separator)
        {
            // Each candidate name that is already taken by an unselected point is skipped, so the
            // selected points fill the free numbers from the start number upward. For example,
            // with start 1 and existing "A-2", three points become "A-1", "A-3" and "A-4".
            var pointsToRename = new Queue<FieldPointViewModel>(selectedFieldPoints);
            var nextItemNumber = initialItemNumber;

            while (pointsToRename.Any())
            {
                // Candidate names are built the same way as in UpdatePointNames.
                var nextPointName = $"{initialPrefix}{separator}{nextItemNumber}";

                // This check runs against a lazy query over AllFieldPointNames, and
                // ChangePointName updates that list while the loop runs. Each pass therefore sees
                // the names given earlier in the same run.
                if (!existingPointNames.Contains(nextPointName))
                {
                    var pointToRename = pointsToRename.Dequeue();
                    ChangePointName(pointToRename, nextPointName);
                }

                // The number advances on every pass, whether it was used or skipped, so each
                // number is tried only once.
                ++nextItemNumber;
            }
        }

        /// <summary>
        /// Numbers the points in their given order from maxSuffix upward without checking for
        /// clashes. For example, prefix P, separator "-" and maxSuffix 8 give "P-8", then "P-9",
        /// and so on.
        /// </summary>
        private void UpdatePointNames(IEnumerable<FieldPointViewModel> selectedFieldPoints, string initialPrefix, string separator, int maxSuffix)
        {
            foreach (var point in selectedFieldPoints)
            {
                var pointName = $"{initialPrefix}{separator}{maxSuffix}";
                ChangePointName(point, pointName);

                ++maxSuffix;
            }
        }

        /// <summary>
        /// Keeps the validation list in step with the model name. The lazy name queries used by the
        /// renumbering methods depend on this.
        /// </summary>
        private void ChangePointName(FieldPointViewModel point, string newPointName)
        {
            point.ChangeName(newPointName);
            UpdatePointValidationName(point.UniqueId, newPointName);
        }

        private int GetPointNameMaxSuffix(IEnumerable<string> points)
        {
            if (points == null)
            {
                return 0;
            }

            // A name that is a bare integer counts as its own suffix. Any other name falls back to
            // the suffix that GetNamePrefixSuffix extracts. Max throws on an empty sequence, but
            // the caller only calls this after Any() has returned true.
            return points.Max(pointName => { if (int.TryParse(pointName, out int intValue)) return intValue; pointName.GetNamePrefixSuffix(out string prefix, out int suffix); return suffix; });
        }

        /// <summary>
        /// Runs a pick loop in which the user clicks the selected points' elements in the wanted
        /// order. The selected elements are isolated while picking, and each picked element is
        /// ghosted.
        /// </summary>
        private IEnumerable<FieldPointViewModel_Revit> preparePointsToRenumberBySelectionOrder(RenumberFieldPointsViewModel renumberFieldPointsViewModel)
        {
            var pickedElementIds = new List<ElementId>();
            var fieldPoints = SelectedPoints.ToList();
            var selectedElements = fieldPoints.OfType<FieldPointViewModel_Revit>().Select(f => f.RevitElement).ToList();

            var sortedFields = new List<FieldPointViewModel_Revit>();

            try
            {
                var isFinished = false;
                var isCancelled = false;

                // The option bar supplies the Finish and Cancel buttons whose state ends the loop.
                RibbonController.ShowOptionsBar(_selectionOrderOptionBar, true);

                ViewController.VisibilityIsolate(selectedElements, true);

                do
                {
                    try
                    {
                        // Each PickObject call waits for one click. The loop repeats until Finish,
                        // Cancel or Escape ends it.
                        var newPick = UIDocument.Selection.PickObject(ObjectType.Element);
                        var ElementId = newPick?.ElementId;
                        if (ElementId != null)
                        {
                            // Picking an element that was already picked removes it from the order
                            // and clears its ghosting, so a second click undoes the first.
                            if (pickedElementIds.Contains(ElementId))
                            {
                                pickedElementIds.Remove(ElementId);

                                ViewController.ResetVisibilityGhostElement(ElementId);
                            }
                            else
                            {
                                pickedElementIds.Add(ElementId);
                                ViewController.VisibilityGhostElement(new List<ElementId> { ElementId });
                            }
                        }
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        // Escape ends picking as a cancel, and an empty list is returned.
                        isCancelled = true;
                        break;
                    }
                    catch (Exception)
                    {
                        // PickObject throws when the option bar's Finish or Cancel button ends the
                        // pick. The flag set by the bar tells the two apart, and any other flag
                        // value is treated as a cancel.
                        switch (_selectionOrderOptionBar.Flag)
                        {
                            case SelectionModeState.Finish:
                                // On Finish, selected points that were never picked are appended
                                // after the picked ones in their original selection order, so no
                                // selected point is left out of the renumbering.
                                if (pickedElementIds.Count != selectedElements.Count)
                                {
                                    foreach (var element in selectedElements)
                                    {
                                        if (!pickedElementIds.Contains(element.Id))
                                        {
                                            pickedElementIds.Add(element.Id);
                                        }
                                    }
                                }

                                isFinished = true;
                                break;
                            case SelectionModeState.Cancel:
                            default:
                                isCancelled = true;
                                break;
                        }
                    }
                } while (!isFinished && !isCancelled);

                if (isCancelled)
                {
                    return sortedFields;
                }

                // Finish with nothing picked yields an empty list only when there were no selected
                // elements to append.
                if (isFinished && pickedElementIds.Any())
                {
                    // For example, picking elements B and then A, with C never picked, gives the
                    // order B, A, C.
                    foreach (var elementId in pickedElementIds)
                    {
                        // One hanger element can carry several points. All of them take that
                        // element's place in the pick order, sorted among themselves by id.
                        var selectedfields = fieldPoints.Where(p => p.RevitElement != null && p.RevitElement.Id == elementId);
                        if (selectedfields.Count() != 0)
                        {
                            foreach (var item in selectedfields.OrderBy(p => p.IdParameter))
                            {
                                sortedFields.Add(item);
                            }
                        }
                    }
                }

                return sortedFields;
            }
            finally
            {
                // Isolation, ghosting and the option bar are always restored, whether picking
                // finished, was cancelled or threw.
                ViewController.ResetAll();
                RibbonController.HideOptionsBar();
            }
        }

        /// <summary>
        /// Orders the selected points along a direction built from the active view's right and up
        /// axes for the chosen numbering direction. The parameter is used only for its
        /// NumberingDirection.
        /// </summary>
        private IEnumerable<FieldPointViewModel_Revit> preparePointsToRenumberBySequence(RenumberFieldPointsViewModel renumberFieldPointsViewModel)
        {
            var sortDirection = Vector3.Zero;
            Vector3 upDirection = UIDocument.ActiveView.UpDirection.AsVector3();
            Vector3 rightDirection = UIDocument.ActiveView.RightDirection.AsVector3();

            switch (renumberFieldPointsViewModel.NumberingDirection)
            {
                case FieldPointRenumberDirection.LeftToRight:
                    sortDirection = rightDirection;
                    break;
                case FieldPointRenumberDirection.TopLeftToBottomRight:
                    // Each diagonal direction adds two view axes without normalising them. The
                    // result still sorts correctly, because only its direction matters for
                    // ordering.
                    sortDirection = rightDirection + upDirection.Negate();
                    break;
                case FieldPointRenumberDirection.TopToBottom:
                    sortDirection = upDirection.Negate();
                    break;
                case FieldPointRenumberDirection.TopRightToBottomLeft:
                    // For example, in a plan view with right (1, 0, 0) and up (0, 1, 0),
                    // TopRightToBottomLeft gives (-1, -1, 0).
                    sortDirection = rightDirection.Negate() + upDirection.Negate();
                    break;
                case FieldPointRenumberDirection.RightToLeft:
                    sortDirection = rightDirection.Negate();
                    break;
                case FieldPointRenumberDirection.BottomRightToTopLeft:
                    sortDirection = rightDirection.Negate() + upDirection;
                    break;
                case FieldPointRenumberDirection.BottomToTop:
                    sortDirection = upDirection;
                    break;
                case FieldPointRenumberDirection.BottomLeftToTopRight:
                    sortDirection = upDirection + rightDirection;
                    break;
                default:
                    sortDirection = Vector3.Zero;
                    break;
            }

            // Points are projected into view space as single-precision floats. Very large model
            // coordinates can lose precision and tie in the sort order.
            return SelectedPoints
                .SortInDirection(sortDirection, p => new Vector3((float)p.X.Value, (float)p.Y.Value, (float)p.Z.Value))
                .ToList();
        }

        /// <summary>
        /// Places the tag family chosen by the user on the points whose element category matches
        /// the tag's point category. The tag type is the first symbol in the mapped tag category
        /// whose family name equals TagName.
        /// </summary>
        private void setSelectedAnnotationTag(IEnumerable<FieldPointViewModel_Revit> fieldPoints, FieldPointTag_Revit pointTag)
        {
            var tagCategory = BuiltInCategory.INVALID;

            // This category value is remapped by hand to another built-in category because it has
            // no entry in the shared element-to-tag mapping.
            if (pointTag.PointCategory == (BuiltInCategory)(-2000002))
            {
                tagCategory = (BuiltInCategory)(-2005022);
            }
            else if (TagUtils.ElementTagCategoryMappings.ContainsKey(pointTag.PointCategory))
            {
                tagCategory = TagUtils.ElementTagCategoryMappings[pointTag.PointCategory];
            }

            if (tagCategory != BuiltInCategory.INVALID)
            {
                var tagSymbol = new List<FamilySymbol>(
                    new FilteredElementCollector(Document)
                    .OfClass(typeof(FamilySymbol))
                    .OfCategory(tagCategory)
                    .OfType<FamilySymbol>())
                    .FirstOrDefault(t => t.FamilyName == pointTag.TagName);

                if (tagSymbol != null)
                {
                    // Points whose elements are no longer valid are left out, and so are points of
                    // any other category.
                    var elements = fieldPoints.Where(x => x.RevitElement.IsValidObject && x.RevitElementCategory == pointTag.PointCategory).ToList();
                    if (elements.Any())
                    {
                        setTagsBySelectionTagName(elements, tagSymbol);
                    }
                }
            }
        }

        /// <summary>
        /// Places the document's default tag type for each mapped tag category on the points of the
        /// matching element category, all inside one transaction group.
        /// </summary>
        private void setDefaultAnnotationTag(IEnumerable<FieldPointViewModel_Revit> fieldPoints)
        {
            // Turns each distinct element category of the points into its tag category. The set
            // removes duplicates when two element categories share one tag category.
            var categoriesWithValidTags = new HashSet<BuiltInCategory>(
            fieldPoints
                .Select(p => p.RevitElementCategory)
                .Distinct()
                .Where(x => x != BuiltInCategory.INVALID && TagUtils.ElementTagCategoryMappings.ContainsKey(x))
                .Select(x => TagUtils.ElementTagCategoryMappings[x]));
            if (!categoriesWithValidTags.Any())
            {
                return; // There are no default tags for all these categories
            }

            // One query with an OR of category filters fetches the candidate tag types for every
            // needed category at once.
            var multipleCategoryFilter = new LogicalOrFilter(
                categoriesWithValidTags
                    .Select(x => new ElementCategoryFilter(x))
                    .ToList<ElementFilter>());
            var candidateTagSymbols = new FilteredElementCollector(Document)
                .WherePasses(multipleCategoryFilter)
                .OfClass(typeof(FamilySymbol))
                .OfType<FamilySymbol>()
                .ToList();

            using (TransactionGroup trans = new TransactionGroup(Document, "Setting Tags"))
            {
                try
                {
                    trans.Start();
                    foreach (var category in categoriesWithValidTags)
                    {
                        // A tag category with no default family type set in the document is
                        // skipped, and its points get no tag.
                        ElementId defaultCategoryId = Document.GetDefaultFamilyTypeId(new ElementId(category));
                        if (defaultCategoryId != ElementId.InvalidElementId)
                        {
                            var tagSymbol = candidateTagSymbols.FirstOrDefault(x => x.Id == defaultCategoryId);
                            if (tagSymbol != null)
                            {
                                // The tag category is mapped back to its element category so that
                                // only points of that element category receive this default tag.
                                BuiltInCategory elementCategory = TagUtils.TagElementCategoryMappings[(BuiltInCategory)tagSymbol.Category.Id.GetValue_Integer()];
                                if (elementCategory != BuiltInCategory.INVALID)
                                {
                                    var elements = fieldPoints.Where(x => x.RevitElement.IsValidObject && x.RevitElementCategory == elementCategory).ToList();
                                    if (elements.Any())
                                    {
                                        setTagsBySelectionTagName(elements, tagSymbol);
                                    }
                                }
                            }
                        }
                    }

                    // Assimilate joins the tag transactions made for each category into one undo
                    // step.
                    trans.Assimilate();
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e, "Unable to create tags for field points,");

                    trans.RollBack();
                }
            }
        }

        /// <summary>
        /// Builds a grid to place tag annotations
        /// </summary>
        private BIMProViewGrid buildViewGridFromDataModel(List<BIMProElement_Revit> bimProElements, string tagName, View activeView)
        {
            if (!bimProElements.Any() || activeView == null)
            {
                return null;
            }

            // The grid is centred on the merged bounding box of all elements. If merging gives
            // null, no grid is built.
            var overallBoundingBox = GeometryUtils_4_4_2_2.MergeBBoxes(bimProElements.Select(x =>
                                                                    x.Element.get_BoundingBox(null)));
            if (overallBoundingBox == null)
            {
                return null;
            }

            // Every symbol whose full name matches the requested tag name is measured. The caller
            // passes the family name and the type name joined by ": ".
            var tagSymbols = new FilteredElementCollector(Document)
                    .OfClass(typeof(FamilySymbol))
                    .OfType<FamilySymbol>()
                    .Where(p => string.Equals(tagName, BIMProFamilyName.GetFullName(p.FamilyName, p.Name)))
                    .Select(p => new FamilySymbolSize(p))
                    .ToList();

            if (tagSymbols.IsNullOrEmpty())
            {
                return null;
            }

            var maxHeight = 0.0;
            var maxWidth = 0.0;
            foreach (var tag in tagSymbols)
            {
                // Cell size is the largest scaled tag size among all types of the matching family,
                // so every tag type fits in one cell.
                maxHeight = Math.Max(maxHeight, tag.GetScaledHeight(activeView.Scale));
                maxWidth = Math.Max(maxWidth, tag.GetScaledWidth(activeView.Scale));
            }

            // Arbitrarily increase dimensions by 15mm
            maxHeight += 0.05;
            maxWidth += 0.05;
            // The cell width and height are the padded maxima, so every cell fits the largest tag
            // at this view scale.
            var viewGrid = new BIMProViewGrid(
                activeView,
                GeometryUtils_4_4_2_2.GetBBoxCenter(overallBoundingBox),
                maxWidth,
                maxHeight);
            viewGrid.AssignContents(bimProElements);
            return viewGrid;
        }

        /// <summary>
        /// Builds tag-placement elements for the points, locks an unlocked 3D view when needed,
        /// lays out a grid and places the tags, all in one transaction.
        /// </summary>
        private void setTagsBySelectionTagName(List<FieldPointViewModel_Revit> elements, FamilySymbol tagSymbol)
        {
            var elementPool = new BIMProElementPool(Document);

            var view = UIDocument.ActiveView;

            var conversionFactor = new Length().Conversions[Settings.LengthUnits];
            // Each point is paired with its model position, derived from its display-unit Location
            // in the same way as elsewhere. Points for which no tag element was created are
            // dropped.
            var prepElements = new List<(BIMProElement_Revit, XYZ)>(
                elements.Select(
                    x =>
                    {
                        var proElement = BIMProElement_Revit.Create(
                            x.RevitElement,
                            elementPool,
                            CategoryHelpers.QuickTagsCategories);
                        if (proElement != null)
                        {
                            // Family points are marked with the point form and hanger points with
                            // the hanger form.
                            proElement.FormType = x.InstanceType == FieldPointInstanceType.Family ?
                                BradeLia.Common.Enumerations.FormType.Point : BradeLia.Common.Enumerations.FormType.Hanger;
                        }

                        XYZ locationPt = CurrentCoordinateSystem.GetTransformedPoint(Point.Multiply(x.Location, 1d / conversionFactor)).AsXYZ();

                        return (proElement, locationPt);
                    })
                .Where(p => p.Item1 != null));

            if (prepElements.IsNullOrEmpty())
            {
                return; // Nothing to tag
            }

            using (Transaction t = new Transaction(Document, "Setting Tags"))
            {
                t.Start();
                try
                {
                    // A 3D view must be locked before tags can be placed in it. The view is
                    // renamed first to a name that GetNextValidViewName returns, then saved and
                    // locked, and Regenerate makes the lock take effect before the grid is built.
                    if (view is View3D viewIso3D && viewIso3D.IsLocked == false)
                    {
                        var completeNewName = GetNextValidViewName(Document, viewIso3D.Name);
                        if (!string.Equals(completeNewName, viewIso3D.Name))
                        {
                            viewIso3D.Name = completeNewName;
                        }
                        viewIso3D.SaveOrientationAndLock();

                        Document.Regenerate();
                    }

                    // A null grid, caused by no elements, no view, no bounding box or no matching
                    // tag type, ends in a rollback.
                    var viewGrid = buildViewGridFromDataModel(
                        prepElements.Select(e => e.Item1).ToList(),
                        tagSymbol.FamilyName + ": " + tagSymbol.Name,
                        view);
                    if (viewGrid != null)
                    {
                        var qtRule = new QuickTagRule()
                        {
                            AddLeader = true,
                            AddLeaderElbow = true,
                            AddLeaderGap = true,
                            TagName = tagSymbol.Name,
                            AnnotationPlacementType = AnnotationPlacementType.AvoidOverlaps
                        };
                        // The tag transaction is committed only when at least one tag was placed.
                        // Otherwise it is rolled back, which also undoes the view rename and lock
                        // above.
                        if (TagUtils.AddQuickTagNodeTags(prepElements, viewGrid, tagSymbol, qtRule).Any())
                        {
                            t.Commit();
                            return;
                        }
                    }

                    t.RollBack();
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e, "Unable to create tags for field points,");

                    t.RollBack();
                }
            }
        }

        /// <summary>
        /// Applies one imported row to an existing family point. An old point matched by a
        /// new-version row is recreated. Any other point is edited in place and moved when it is
        /// not nested.
        /// </summary>
        private void updateFieldPoint(FieldPointFamilyViewModel_Revit sourceFieldPoint, FieldPointImportedViewModel importedFieldPoint, double conversionFactor)
        {
            // An old-version point that is matched by a new-version import is replaced: it is
            // deleted and recreated from the new family. Nested points keep their current location
            // and their id and owner, while other points take the imported location.
            if (sourceFieldPoint.VersionType == FieldPointVersionType.Old && importedFieldPoint.VersionType == FieldPointVersionType.New)
            {
                FamilySymbol fieldPointSymbol = null;
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    // The type is mapped the same way as in UpdateFieldPoints, so an imported type
                    // "Control" loads the "Control Point" type.
                    fieldPointSymbol = FamilyUtils.GetFamilySymbol(Document, "m_FieldPoint.rfa", mapNewPointType(importedFieldPoint.ImportedType));
                },
                "Load Field Point Family");

                if (fieldPointSymbol != null)
                {
                    if (!fieldPointSymbol.IsActive)
                    {
                        TransactionUtils.WrapInTransaction(Document, () => fieldPointSymbol.Activate(), "Activate Field Point Family Symbol");
                    }

                    FamilyInstance fieldPointInstance = null;

                    TransactionUtils.WrapInTransaction(Document, () =>
                    {
                        Document.Delete(sourceFieldPoint.PointInstance.Id);

                        // The imported row is switched to the current length units before its
                        // location is read.
                        importedFieldPoint.UpdateLengtUnits(Settings.LengthUnits);

                        // Nested points cannot be moved independently of their host, so they keep
                        // their existing location.
                        var point = sourceFieldPoint.Nested ? sourceFieldPoint.Location : importedFieldPoint.Location;

                        var pt = CurrentCoordinateSystem.GetTransformedPoint(Point.Multiply(point, 1d / conversionFactor));
                        fieldPointInstance = Document.Create.NewFamilyInstance(pt.AsXYZ(), fieldPointSymbol, StructuralType.NonStructural);
                        if (fieldPointInstance != null)
                        {
                            // The name, description and status come from the existing point, not
                            // from the imported row. Only the location can come from the import.
                            PropDefs.BIMPro.m_point_name_new
                                .GetProperty(fieldPointInstance)
                                ?.WriteValue(sourceFieldPoint.Name, false);

                            PropDefs.BIMPro.m_point_description_new
                                .GetProperty(fieldPointInstance)
                                ?.WriteValue(sourceFieldPoint.Description, false);

                            PropDefs.BIMPro.m_point_status_new
                                .GetProperty(fieldPointInstance)
                                ?.WriteValue(sourceFieldPoint.Status.GetDescription(), false);

                            // Id and owner are copied only for nested points. A free point
                            // recreated here gets no id or owner values written.
                            if (sourceFieldPoint.Nested)
                            {
                                PropDefs.BIMPro.m_point_id_new
                                    .GetProperty(fieldPointInstance)
                                    ?.WriteValue(sourceFieldPoint.IdParameter, false);

                                PropDefs.BIMPro.m_owner_id_new
                                    .GetProperty(fieldPointInstance)
                                    ?.WriteValue(sourceFieldPoint.OwnerId, false);
                            }
                        }
                    },
                    "Update Field Point");

                    if (fieldPointInstance != null)
                    {
                        // The existing row object is handed the new instance, the new version and
                        // the traditional category.
                        sourceFieldPoint.UpdatePoint(
                            Document, fieldPointInstance, CurrentCoordinateSystem, CurrentPrecision, Settings.LengthUnits, FieldPointVersionType.New, FieldPointCategory.Traditional);
                    }
                }
            }
            else
            {
                var positionChanged = false;
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    // The type is copied only when both sides are the same version, since old and
                    // new families use different type names.
                    if (sourceFieldPoint.VersionType == importedFieldPoint.VersionType &&
                        !string.Equals(sourceFieldPoint.Type, importedFieldPoint.ImportedType))
                    {
                        sourceFieldPoint.ChangeType(importedFieldPoint.ImportedType);
                    }

                    if (sourceFieldPoint.Status != importedFieldPoint.ImportedStatus)
                    {
                        sourceFieldPoint.ChangeStatus(importedFieldPoint.Status);
                    }

                    sourceFieldPoint.ChangeDescription(importedFieldPoint.ImportedDescription);

                    if (!sourceFieldPoint.Nested)
                    {
                        importedFieldPoint.UpdateLengtUnits(sourceFieldPoint.Units);

                        // The imported location is first converted to the point's own units, and
                        // dividing by the unit's conversion factor gives internal units.
                        var pt = CurrentCoordinateSystem.GetTransformedPoint(Point.Multiply(importedFieldPoint.Location, 1d / conversionFactor));
                        ElementTransformUtils.MoveElement(Document, sourceFieldPoint.PointInstance.Id, pt.AsXYZ() - sourceFieldPoint.InitialCoordinates);

                        positionChanged = true;
                    }
                },
                "Update Field Point");

                // Only a moved point is passed to UpdatePoint here. Type, status and description
                // edits are written without that call.
                if (positionChanged)
                {
                    sourceFieldPoint.UpdatePoint(
                        Document, sourceFieldPoint.PointInstance, CurrentCoordinateSystem, CurrentPrecision, Settings.LengthUnits, sourceFieldPoint.VersionType, FieldPointCategory.Traditional);
                }
            }
        }

        /// <summary>
        /// Creates a new traditional field point from an imported row and adds it to Points. The
        /// type is mapped through mapNewPointType, and the name, description and status are written
        /// from the row.
        /// </summary>
        private void createNewFieldPoint(FieldPointImportedViewModel importedFieldPoint, double conversionFactor)
        {
            FamilySymbol fieldPointSymbol = null;
            TransactionUtils.WrapInTransaction(Document, () =>
            {
                fieldPointSymbol = FamilyUtils.GetFamilySymbol(Document, "m_FieldPoint.rfa", mapNewPointType(importedFieldPoint.ImportedType));
            },
            "Load Field Point Family");

            if (fieldPointSymbol != null)
            {
                if (!fieldPointSymbol.IsActive)
                {
                    TransactionUtils.WrapInTransaction(Document, () => fieldPointSymbol.Activate(), "Activate Field Point Family Symbol");
                }

                FamilyInstance fieldPointInstance = null;
                TransactionUtils.WrapInTransaction(Document, () =>
                {
                    importedFieldPoint.UpdateLengtUnits(Settings.LengthUnits);

                    // After the unit switch above, ImportedLocation is divided by the factor to
                    // get internal units and then transformed into model coordinates.
                    var pt = CurrentCoordinateSystem.GetTransformedPoint(Point.Multiply(importedFieldPoint.ImportedLocation, 1d / conversionFactor));

                    fieldPointInstance = Document.Create.NewFamilyInstance(pt.AsXYZ(), fieldPointSymbol, StructuralType.NonStructural);
                    if (fieldPointInstance != null)
                    {
                        PropDefs.BIMPro.m_point_name_new
                                .GetProperty(fieldPointInstance)
                                ?.WriteValue(importedFieldPoint.Name, false);

                        PropDefs.BIMPro.m_point_description_new
                                .GetProperty(fieldPointInstance)
                                ?.WriteValue(importedFieldPoint.ImportedDescription, false);

                        PropDefs.BIMPro.m_point_status_new
                                .GetProperty(fieldPointInstance)
                                ?.WriteValue(importedFieldPoint.ImportedStatus.GetDescription(), false);
                    }
                },
                "Create Field Point");

                if (fieldPointInstance != null)
                {
                    // A grid row is added only when the instance was created.
                    Points.Add(new FieldPointFamilyViewModel_Revit(Document, fieldPointInstance, CurrentCoordinateSystem, CurrentPrecision, Settings.LengthUnits, FieldPointVersionType.New, FieldPointCategory.Traditional));
                }
            }
        }

        /// <summary>
        /// Only failures with warning severity are deleted. Failures of any other severity are left
        /// as they are.
        /// </summary>
        private void application_FailuresProcessing(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor fa = e.GetFailuresAccessor();
            if (fa != null)
            {
                // The messages are copied into a list before any of them is deleted.
                List<FailureMessageAccessor> failureMessages = fa.GetFailureMessages().ToList();

                foreach (FailureMessageAccessor fme in failureMessages)
                {
                    if (fme != null && fme.GetSeverity() == FailureSeverity.Warning)
                    {
                        fa.DeleteWarning(fme);
                    }
                }

                failureMessages.Clear();
            }
        }

        /// <summary>
        /// Builds the header row and the data rows for the plain delimited export from the grid
        /// column settings.
        /// </summary>
        private IEnumerable<string> prepareDataForTraditionalExportFile(IEnumerable<FieldPointViewModel_Revit> pointsToExport, string delimiter)
        {
            // The order of this array is the column order in the file. Name is always exported,
            // and the other columns follow their grid visibility.
            var possiblePropertiesToExportWithVisibility = new(string propertyName, bool isVisible)[]
            {
                (nameof(FieldPointViewModel_Revit.Name), true),
                (nameof(FieldPointViewModel_Revit.X), Settings.IsXColumnVisible),
                (nameof(FieldPointViewModel_Revit.Y), Settings.IsYColumnVisible),
                (nameof(FieldPointViewModel_Revit.Z), Settings.IsZColumnVisible),
                (nameof(FieldPointViewModel_Revit.Type), Settings.IsTypeColumnVisible),
                (nameof(FieldPointViewModel_Revit.Description), Settings.IsDescriptionColumnVisible),
                (nameof(FieldPointViewModel_Revit.Status), Settings.IsStatusColumnVisible),
                (nameof(FieldPointViewModel_Revit.ExportedDate), Settings.IsExportedDateColumnVisible),
                (nameof(FieldPointViewModel_Revit.Layer), Settings.IsLayerColumnVisible),
                (nameof(FieldPointViewModel_Revit.CustomParameter1), Settings.IsCustomParameter1ColumnVisible),
                (nameof(FieldPointViewModel_Revit.CustomParameter2), Settings.IsCustomParameter2ColumnVisible),
                (nameof(FieldPointViewModel_Revit.CustomParameter3), Settings.IsCustomParameter3ColumnVisible)
            };

            var exportFileData = new List<string>();

            // Only public instance properties of FieldPointViewModel that carry a Description
            // attribute are considered. A listed property without one gives an empty field in
            // every row, while its header falls back to the property name.
            IEnumerable<PropertyInfo> allDataProperties = typeof(FieldPointViewModel).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                                                                .Where(prop => Attribute.IsDefined(prop, typeof(DescriptionAttribute)));

            var exportedColumnHeaders = new List<string>();
            foreach (var propertyToExport in possiblePropertiesToExportWithVisibility)
            {
                if (!propertyToExport.isVisible)
                {
                    continue;
                }

                var propertyInfo = allDataProperties.FirstOrDefault(p => string.Equals(p.Name, propertyToExport.propertyName));
                // The header comes from the property's Description attribute and falls back to the
                // property name.
                var columnName = propertyInfo?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? propertyToExport.propertyName;
                if (propertyToExport.propertyName.Equals(nameof(FieldPointViewModel_Revit.X)) ||
                    propertyToExport.propertyName.Equals(nameof(FieldPointViewModel_Revit.Y)) ||
                    propertyToExport.propertyName.Equals(nameof(FieldPointViewModel_Revit.Z)))
                {
                    // Coordinate headers get the unit abbreviation in parentheses. For example, a
                    // description "X" with abbreviation "m" gives "X (m)".
                    columnName = $"{columnName} ({Length.Abbreviations[Settings.LengthUnits]})";
                }

                exportedColumnHeaders.Add(columnName);
            }
            // The header row is always added, even when the point list is empty.
            exportFileData.Add(string.Join(delimiter, exportedColumnHeaders));

            foreach (var pointToExport in pointsToExport)
            {
                var rowFields = new List<string>();

                foreach (var propertyToExport in possiblePropertiesToExportWithVisibility)
                {
                    if (!propertyToExport.isVisible)
                    {
                        continue;
                    }

                    string rowFieldValue = string.Empty;
                    var property = allDataProperties.FirstOrDefault(p => string.Equals(p.Name, propertyToExport.propertyName));
                    if (property != default)
                    {
                        // When zero-Z export is on, Z is written as a fixed "0.000" regardless of
                        // units or precision.
                        if (Settings.ZeroZExport && property.Name == nameof(FieldPointViewModel_Revit.Z))
                        {
                            rowFields.Add("0.000");
                            continue;
                        }

                        var value = property.GetValue(pointToExport);
                        if (value != null)
                        {
                            if (value is string strValue)
                            {
                                rowFieldValue = strValue;
                            }
                            else if (value is Enum enumValue)
                            {
                                // An enum value without a description falls back to its name.
                                rowFieldValue = enumValue.GetDescription() ?? enumValue.ToString();
                            }
                            else if (value is Length lengthValue)
                            {
                                rowFieldValue = lengthValue.DisplayValue;
                            }
                            else
                            {
                                rowFieldValue = value.ToString();
                            }
                        }
                    }

                    rowFields.Add(rowFieldValue);
                }

                // rowFields is never empty, because the Name column is always visible and always
                // adds a field.
                if (rowFields.Any())
                {
                    exportFileData.Add(string.Join(delimiter, rowFields));
                }
            }

            return exportFileData;
        }

        /// <summary>
        /// Builds the robotics CSV: a fixed header block, a unit row and a column row, followed by
        /// one row per point.
        /// </summary>
        private IEnumerable<string> prepareDataForBrateRioRoboticsExportFile(IEnumerable<FieldPointViewModel_Revit> pointsToExport, string delimiter, string currentDateTime)
        {
            var decimalLengthUnits = LengthUnits.DecimalFeet;
            var decimalLengthUnitsSmall = LengthUnits.DecimalInches;
            // Metric documents export in meters and millimeters, all others in feet and inches.
            // Drill sizes use the smaller unit.
            if (Document.DisplayUnitSystem == DisplayUnit.METRIC)
            {
                decimalLengthUnits = LengthUnits.Meters;
                decimalLengthUnitsSmall = LengthUnits.Millimeters;
            }


            // The unit row lines up column by column with the column row below it. Type is an
            // enum, content is text, x and y use the large unit, yaw uses degrees, diameter and
            // depth use the small unit, and extra_info is text.
            var exportFileData = new List<string>()
            {
                $"syntax{delimiter}ar101",
                $"name{delimiter}Template",
                "author",
                $"last_updated_stamp{delimiter}UTC{delimiter}{currentDateTime}",
                "",
                $"unit{delimiter}enum{delimiter}text{delimiter}{Length.Abbreviations[decimalLengthUnits]}{delimiter}{Length.Abbreviations[decimalLengthUnits]}{delimiter}deg{delimiter}{Length.Abbreviations[decimalLengthUnitsSmall]}{delimiter}{Length.Abbreviations[decimalLengthUnitsSmall]}{delimiter}text",
                $"id{delimiter}type{delimiter}content{delimiter}x{delimiter}y{delimiter}yaw{delimiter}diameter{delimiter}depth{delimiter}extra_info"
            };

            foreach (var point in pointsToExport)
            {
                // Only X and Y are written, because this layout has no Z column.
                var pointTypeValue = prepareRoboticsExportPointType(point.Category, point.Type);
                // The content and yaw columns are always written as 0.
                var rowFields = $"{point.Name}{delimiter}{pointTypeValue}{delimiter}0{delimiter}{point.X.ConvertTo(decimalLengthUnits)}{delimiter}{point.Y.ConvertTo(decimalLengthUnits)}{delimiter}0{delimiter}{point.DrillDiameter.ConvertTo(decimalLengthUnitsSmall)}{delimiter}{point.DrillDepth.ConvertTo(decimalLengthUnitsSmall)}{delimiter}{point.Description}";
                exportFileData.Add(rowFields);
            }

            return exportFileData;
        }

        /// <summary>
        /// Robotic points always export as "DR-01", and control points of either version as
        /// "CP-01". Any other type is written unchanged.
        /// </summary>
        private string prepareRoboticsExportPointType(FieldPointCategory category, string initialType)
        {
            if (category == FieldPointCategory.BrateRioRobotics)
            {
                return "DR-01";
            }

            if (category == FieldPointCategory.Legacy && string.Equals(initialType, "Control", StringComparison.OrdinalIgnoreCase))
            {
                return "CP-01";
            }

            if (category == FieldPointCategory.Traditional && string.Equals(initialType, "Control Point", StringComparison.OrdinalIgnoreCase))
            {
                return "CP-01";
            }

            return initialType;
        }

        private class SelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                // Only generic-model instances of the named family pass this filter. References
                // are never accepted.
                return (element is FamilyInstance)
                         && (element as FamilyInstance).Symbol != null
                         && (element as FamilyInstance).Category != null
                         && (element as FamilyInstance).Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_GenericModel
                         && ((FamilyInstance)element).Symbol.FamilyName == "FabPro_FieldPoint";
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }
    }
}
