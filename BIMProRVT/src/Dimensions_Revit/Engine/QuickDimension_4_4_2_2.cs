/*
 * Places dimensions and angle annotations in the active view for the current selection. RunMethod
 * reads the selection, loads dimension settings from XML into a data model and turns the selection
 * into pool elements. It can then show a dialog, and in one transaction it runs angle annotations,
 * system dimensions, grid-to-grid and layout dimensions in that order. All steps share one lazily
 * built element pool. A failure in the annotation or system step rolls the transaction back and
 * adds a line to Messages.
 */
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Views;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;
using Dimensions.UI.Windows;
using Elements;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Grid=Autodesk.Revit.DB.Grid;

namespace Dimensions_Revit.Engine
{
    public class QuickDimension_4_4_2_2
    {
        private IBradeliaCommand_Revit Command;
        internal UIDocument ActiveUIDoc;
        private bool RunHeadless = false;


        private Document Doc;

        private BIMProElementPool _elementPool;
        /// <summary>
        /// Built on first read from Doc and reused afterwards, so every placement step looks
        /// elements up in the same pool; stays null while Doc is null.
        /// </summary>
        internal BIMProElementPool ElementPool 
        {
            get
            {
                if (_elementPool == null && Doc != null)
                {
                    _elementPool = new BIMProElementPool(Doc);
                }
                return _elementPool;
            } 
        }

        internal List<string> Messages { get; set; } = new List<string>();

        /// <summary>
        /// ActiveUIDoc comes from the command, while Doc is passed separately and is what
        /// ElementPool and the helpers use.
        /// </summary>
        public QuickDimension_4_4_2_2(IBradeliaCommand_Revit command, bool headless, Document doc)
        {
            ActiveUIDoc = command.ActiveUIDoc;
            Command = command;
            RunHeadless = headless;
            Doc = doc;
        }

        internal Result RunMethod()
        {
            Log.Instance.Info("QuickDimension start");

            List<Element> _selectedElmts = ElementSelections.GetSelectedElements(ActiveUIDoc, true);

            SettingsXML<DimensionSettings_4_4_2_2> _settingsXML = new SettingsXML<DimensionSettings_4_4_2_2>(Command.SettingsFolderPath, null, "DimensionSettings", true);
            DimensionDataModel_Revit_4_4_2_2 _dataModel = new DimensionDataModel_Revit_4_4_2_2(ActiveUIDoc.Document, _settingsXML.XMLSettings);
            // With point-to-point dimensions on, elements are collected by shortest-path traversal
            // of the active view starting from the selection. Otherwise each selected element is
            // looked up in the pool and only ITraversable_Revit results are kept.
            var _selectedBIMProElements = _dataModel.PointToPointDimensions ? 
                                          ObroLix.HELPERS.Selections.
                                          GetActiveViewElementsByShortestPathTraversal(ElementPool, Doc, _selectedElmts, ElementId.InvalidElementId) : 
                                          _selectedElmts.Select(x => ElementPool[x]).OfType<ITraversable_Revit>().ToList();

            // Default rules are built only when no settings file exists at the generic path.
            // Otherwise the rules loaded from XML are kept.
            if (!File.Exists(_settingsXML.FilePath_Generic))
            {
                _dataModel.Rules = getDefaultSettings(_selectedBIMProElements, _dataModel);
            }

            // Headless runs skip the dialog and go straight to placement with the current rules.
            // Closing the dialog without Run returns Succeeded without changing the model, though
            // settings may already have been saved.
            if (!RunHeadless)
            {
                RunQuickDimensionDlg dlg = new RunQuickDimensionDlg(_dataModel);
                dlg.ShowDialog();

                if (dlg.Save)
                {
                    _settingsXML.SerializeToXML();
                }

                if (!dlg.Run)
                {
                    return Result.Succeeded;
                }
            }

            // Nothing is placed when both selection lists are empty or no rule is selected.
            if ((_selectedBIMProElements.Count == 0 && _selectedElmts.Count == 0) || _dataModel != null && !_dataModel.SelectedRules.Any())
            {
                return Result.Succeeded;
            }

            using (Transaction transaction = new Transaction(ActiveUIDoc.Document, "Quick Dimension"))
            {
                transaction.Start();

                // Angle annotations and system dimensions can throw out to this handler and undo
                // the whole transaction. The grid and layout steps catch their own errors, so a
                // failure there still commits the earlier results.
                try
                {    
                    // Only BIMProElement_Revit items reach the angle and system factories; other
                    // traversable items are dropped here.
                    List<BIMProElement_Revit> filteredElements = _selectedBIMProElements.OfType<BIMProElement_Revit>().ToList();
                    var _viewAsSketchable = new SketchableView_4_4_2_2(ActiveUIDoc.ActiveView);

                    AngleAnnotation_Factory_4_4_2_2 AngleFactory = new AngleAnnotation_Factory_4_4_2_2(filteredElements, _dataModel.SelectedRules, Doc, ElementPool);
                    AngleFactory.PlaceAnnotations(_viewAsSketchable.View);


                    DimensionBuild_Director_4_4_2_2 SystemDimensions = new DimensionBuild_Director_4_4_2_2(filteredElements, _dataModel.SelectedRules.ToList(), Doc, ElementPool, true, true);
                    SystemDimensions.PlaceDimensions(_viewAsSketchable);


                    PlaceGridToGridDimensions(_dataModel.SelectedRules, _selectedElmts);

                    PlaceLayoutDimensions(_dataModel.SelectedRules, _selectedElmts);

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.RollBack();
                    Log.Instance.Error(ex);
                    // The error is recorded for the caller, but the method still returns
                    // Succeeded.
                    Messages.Add(ex.Message + "  " + ex.StackTrace);
                }
            }

            Log.Instance.Info("QuickDimension end");
            return Result.Succeeded;
        }

        private ObservableCollection<IDimensionRule_4_4_2_2> getDefaultSettings(List<ITraversable_Revit> _selectedBIMProElements, DimensionDataModel_Revit_4_4_2_2 _dataModel)
        {
            // Hangers serve as datums only when at least one selected element has the HangerBearer
            // form type.
            bool UseHangersAsDatums = _selectedBIMProElements.Any(p => p.FormType == FormType.HangerBearer);

            BRADELIA_DimensionBuilderOptions_4_4_2_2 systemDimOptions = new BRADELIA_DimensionBuilderOptions_4_4_2_2(_dataModel.AngularDimensionType, _dataModel.LinearDimensionType)
            {
                UseHangersAsDatums = UseHangersAsDatums,
                AddBelowText = true,
                AllowSingleElementSets = true,
                DimensionHangers = true,
                OLetsOnly = false,
                OLetDimensionType = DimensionedEndOfStraight.BothEnds.GetDescription(),
                DimensionTypeName = string.Empty,
                OverallDimensionOption = OverallDimensionOptions.AllDirections
            };

            // The options are converted through Doc into the rule list that fills the data model.
            return new ObservableCollection<IDimensionRule_4_4_2_2>(systemDimOptions.ConvertToDataModel(Doc).Rules);
        }

        private List<Dimension> PlaceLayoutDimensions(IEnumerable<IDimensionRule_4_4_2_2> selectedRules, List<Element> selectedElements)
        {
            try
            {
                //Filter Elements
                List<BIMProElement_Revit> _translatedElmnts = selectedElements.Select(x => BIMProElement_Revit.Create(x, ElementPool)).OfType<BIMProElement_Revit>().ToList();
                // Only elements the helper reports as colinear and parallel are kept, unwrapped
                // back to Revit elements for placement.
                List<Element> _filteredElements = DimensionHelpers_4_4_2_2.GetColinearAndParallel(Doc, _translatedElmnts)
                                                                          .Select(p => p.Element).ToList();


                // Each layout rule adds its own dimensions, and the results are flattened into one
                // list. The command's active view is used if present, otherwise the UI document's.
                return selectedRules.OfType<DimensionRule_Layout_4_4_2_2>().SelectMany(x => DimensionHelpers_4_4_2_2.AddLayoutDimensions(Command?.ActiveView ?? ActiveUIDoc?.ActiveView, _filteredElements, x.GetDimensionType(Doc).DimensionType)).ToList();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, $"Failed to Place {BradeLiaDimensions.Layout.GetDescription()} Dimensions");

                return new List<Dimension>();
            }
        }

        private List<Dimension> PlaceGridToGridDimensions(IEnumerable<IDimensionRule_4_4_2_2> rules, IEnumerable<Element> elements)
        { 
            List<Grid> _grids;
            try
            {
                // Grids come from the raw selection, not the traversal result. A rule whose
                // dimension type resolves to null passes null to the helper.
                _grids = elements.OfType<Grid>().ToList(); 

                return rules.OfType<DimensionRule_GridToGrid_4_4_2_2>().SelectMany(_rule => DimensionHelpers_4_4_2_2.AddGridToGridDimension(_grids, Doc, Command?.ActiveView ?? ActiveUIDoc?.ActiveView, _rule.GetDimensionType(Doc)?.DimensionType)).ToList(); 
            }
            catch (Exception ex)
            {
                // Errors are logged and an empty list is returned, so a grid failure does not roll
                // back the transaction.
                Log.Instance.Error(ex, $"Failed to Place {BradeLiaDimensions.GridToGrid.GetDescription()} Dimensions");

                return new List<Dimension>();
            }
        } 
    } 
}
