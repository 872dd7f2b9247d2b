/*
 * Keeps the single view model behind the hanger properties dockable pane and refills it from the
 * current selection. CreateDockablePane runs once: it builds the view, the main view model and a
 * Revit external event, then registers the pane. UpdateDockablePane reads the selected elements
 * and either loads their hanger data into the shared view models or clears the selection flags.
 * The hanger view models are collected once and looked up by type. CreateDockablePane must run
 * before UpdateDockablePane, because the update writes to DirectPropertiesViewModel without a null
 * check.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.DirectDockablePane.Events;
using DirectShapeControl.DirectDockablePane.View;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeControl.UI;
using DirectShapeControl.UI.ViewModel;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Cache;
using ObroLix.HELPERS.Updaters;
using BradeLia.Maths.Units;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.DirectDockablePane
{
    public static class DirectHangerDockablePaneUtils
    {
        /// <summary>
        /// Materialized once with ToList, so every lookup returns the same instances and their
        /// state carries over from one selection to the next.
        /// </summary>
        private static readonly IEnumerable<IHangerViewModel> _viewModels;
        public static MainViewModel DirectPropertiesViewModel { get; private set; }

        /// <summary>
        /// Runs before the first use of any static member, so the list is filled before
        /// CreateDockablePane wires the trapeze save handler.
        /// </summary>
        static DirectHangerDockablePaneUtils()
        {
            _viewModels = Composition.CompositionContainer.GetExportedValues<IHangerViewModel>().ToList();
        }

        public static void CreateDockablePane(UIControlledApplication uiControlApp)
        {
            // A second call throws. The property is assigned only at the end of the method, so a
            // failed first call leaves it null.
            if (DirectPropertiesViewModel != null)
            {
                throw new InvalidOperationException("Hanger Dockable Panel already exists");
            }

            // Create Dockable panel
            var view = new HangerPropertiesView();

            // Event handling create
            var externalEventHandler = new SetDirectHangerParamsEvent();
            var exEvent = ExternalEvent.Create(externalEventHandler);

            var directPropModel = new MainViewModel();
            // Needs to be specified after model creation to avoid circular dependency
            setupTrapezeSettingsApplying(directPropModel);
            // This fresh instance is a placeholder; updateDockablePaneData later replaces it with
            // the shared instance for the selected hanger type.
            directPropModel.HangerSettingsViewModel = new TrapezeHangerViewModel();
            directPropModel.RodAttachmentSettings = new Model.Hangers.Rods.RodAttachmentSettings();

            // A property change only raises the external event, so Revit runs the handler later in
            // its own API context rather than during this call.
            directPropModel.DirectPropertyChanged += (object sender, EventArgs args) =>
            {
                exEvent.Raise();
            };

            view.DataContext = directPropModel;

            // Register dockable pane
            var id = new DockablePaneId(new Guid(Constants.UI.DOCKABLE_ID));
            // The GUID built here is the same one UpdateDockablePane and HideIfShown use to find
            // this pane again.
            uiControlApp.RegisterDockablePane(id, Constants.UI.PANE_TITLE, view);

            DirectPropertiesViewModel = directPropModel;
        }

        /// <summary>
        /// Returns without change when the feature is off or no document is active. If the
        /// selection mixes hanger types, selectionType is INVALID, so HasSelection becomes true but
        /// IsSelectionSameType false.
        /// </summary>
        public static void UpdateDockablePane(UIApplication uiApp, IList<ElementId> selectedIds, bool clearHangerCache = true)
        {
            if (!DirectShapeFeatureUpdater.IsFeatureEnabled || uiApp == null || uiApp.ActiveUIDocument == null)
            {
                return;
            }
            var dpid = new DockablePaneId(new Guid(Constants.UI.DOCKABLE_ID));
            var hdp = uiApp.GetDockablePane(dpid);

            // The query is lazy and reruns each time it is enumerated. Elements that are not
            // DirectShape become null entries instead of being dropped.
            var directShapes = selectedIds.Select(sId => uiApp.ActiveUIDocument.Document.GetElement(sId))
                                          .Select(el => el as DirectShape);

            var selectionType = HangerUtils.GetHangersType(directShapes);
            if (HangerUtils.AreHangers(directShapes))
            {
                // Fill the Hanger data of the dockable pane
                updateDockablePaneData(directShapes, selectionType);
                // Callers can pass false to keep cached hanger settings across a refresh.
                if (clearHangerCache)
                {
                    HangerSettingsCache.Instance(uiApp.ActiveUIDocument.Document).ClearCache();
                }

                // The pane is shown for a hanger selection, but the else branch never hides it.
                if (!hdp.IsShown())
                {
                    hdp.Show();
                }

                DirectPropertiesViewModel.HasSelection = true;
                DirectPropertiesViewModel.IsSelectionSameType = selectionType != HangerTypes.INVALID;
            }
            else
            {
                // With no hanger selection, both flags are cleared and the trapeze settings window
                // is disabled.
                DirectPropertiesViewModel.HasSelection = false;
                DirectPropertiesViewModel.IsSelectionSameType = false;
                TrapezeSettingsController.GetInstance().DisableSettingsWindow();
            }
        }

        //this method works only after hanger catalog is updated 
        private static IHangerViewModel GetByType(this IEnumerable<IHangerViewModel> viewModels, HangerTypes type)
        {
            // Returns null when no view model has the type; with duplicates, the first match wins.
            return viewModels.FirstOrDefault(vm => vm.ViewModelType == type);
        }

        internal static IHangerViewModel GetByType(HangerTypes type)
        {
            return _viewModels.GetByType(type);
        }

        internal static void HideIfShown()
        {
            var dpid = new DockablePaneId(new Guid(Constants.UI.DOCKABLE_ID));
            // With no UI application, hdp is null and nothing happens.
            var hdp = RevitRunTime.UiApp?.GetDockablePane(dpid);
            if (hdp != null && hdp.IsShown())
            {
                hdp.Hide();
            }
        }

        /// <summary>
        /// directShapes must not be empty, because First() throws on an empty sequence.
        /// </summary>
        private static void updateDockablePaneData(IEnumerable<DirectShape> directShapes, HangerTypes selectionType)
        {
            Document doc = directShapes.First().Document;
            var refPlanes = new FilteredElementCollector(doc)
                .OfClass(typeof(ReferencePlane))
                .ToElements()
                .Cast<ReferencePlane>()
                .ToList();

            var linkedModels = new FilteredElementCollector(doc)
                .OfClass(typeof(RevitLinkInstance))
                .ToElements()
                .Cast<RevitLinkInstance>()
                .ToList();

            var levels = new FilteredElementCollector(doc)
                .OfClass(typeof(Level))
                .ToElements()
                .Cast<Level>()
                .ToList();

            // The rod attachment lists are refilled from the document's reference planes, linked
            // models and levels. Each item carries the element's name and UniqueId.
            RodAttachmentSettingsController rodAttSettingsController = RodAttachmentSettingsController.GetInstance();
            rodAttSettingsController.UpdatePlaneList(refPlanes.Select(plane => new DefaultItem(plane.Name, plane.UniqueId)));
            rodAttSettingsController.UpdateLinkedModelList(linkedModels.Select(linkedModel => new DefaultItem(linkedModel.Name, linkedModel.UniqueId)));
            rodAttSettingsController.UpdateLevelList(levels.Select(level => new DefaultItem(level.Name, level.UniqueId)));

            // Lazy: GetHangerProperties runs again on each enumeration.
            var properties = directShapes.Select(ds => HangerParametersUtils.GetHangerProperties(ds));
            IHangerViewModel viewModel;
            if (selectionType != HangerTypes.INVALID)
            {
                // The shared instance is reused, and UpdateBySettings overwrites the values left
                // by the previous selection.
                viewModel = _viewModels.GetByType(selectionType);

                viewModel.Rule = HangerUtils.GetRule(directShapes);
                viewModel.UpdateBySettings(properties);

                if (viewModel is ISizeableViewModel sizeableViewModel)
                {
                    // Distinct sizes decide the text. For example, sizes 0.5 and 0.5 collapse to
                    // one value, shown in fractional foot-inches; sizes 0.5 and 0.75 show
                    // DIFFERENT_VALUES.
                    var sizes = directShapes.Select(ds => DirectShapeParameters.HangerSettingsParameters.GetHangerParameter(ds, DirectShapeParameters.HangerSettingsParameters.Hanger_Size).AsDoubleSafe()).Distinct().ToList();

                    var sizeStr = Constants.DIFFERENT_VALUES;
                    if (sizes.Count == 1)
                    {
                        sizeStr = new Length(sizes[0], LengthUnits.FractionalFootInches).DisplayValue;
                    }
                    sizeableViewModel.HangerSizeDisplayValue = sizeStr;
                }

                DirectPropertiesViewModel.HangerSettingsViewModel = viewModel; // IMPORTANT BEFORE CACHE
            }
            else
            {
                // With mixed types, only the rod attachment settings are shown, merged across the
                // selection by GetVariesValue.
                TrapezeSettingsController.GetInstance().DisableSettingsWindow();
                DirectPropertiesViewModel.RodAttachmentSettings = DirectShapeVariesParameterUtils
                                                                    .GetVariesValue(properties
                                                                        .Select(hangerSettings =>
                                                                            hangerSettings.RodAttachmentSettings));
            }
        }

        /// <summary>
        /// Routes a trapeze settings save to the main view model's ApplyCommand. The null check
        /// prevents a second subscription if this runs again.
        /// </summary>
        private static void setupTrapezeSettingsApplying(MainViewModel mainViewModel)
        {
            TrapezeHangerViewModel trapezeViewModel = _viewModels.GetByType(HangerTypes.TRAPEZE) as TrapezeHangerViewModel;

            if (trapezeViewModel.OnTrapezeSettingSave == null)
            {
                trapezeViewModel.OnTrapezeSettingSave += (_, args) =>
                {
                    mainViewModel.ApplyCommand.Execute(null);
                };
            }
        }
    }
}
