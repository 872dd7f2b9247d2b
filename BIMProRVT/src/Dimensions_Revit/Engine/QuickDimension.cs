/*
 * Collects the user's selection, works out which dimension rules apply, and places every kind of
 * quick dimension in one transaction. The constructor reads the selection and loads settings from
 * the command's settings folder. When PointToPointDimensions is set, it expands the selection by
 * shortest-path traversal; otherwise it maps each selected element through the element pool. Rules
 * come from the saved settings, or from defaults when the generic settings file is absent.
 * RunMethod then places angle annotations, element dimensions, grid-to-grid dimensions and layout
 * dimensions, commits once, and returns only the Dimension objects created.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;
using Dimensions_Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using ViewFrames_Revit;

namespace Dimensions_Revit.Engine

{
    public class QuickDimension
    {
        /// <summary>
        /// Created lazily by ElementPool once Doc is set, so the constructor and every placement
        /// step share one pool.
        /// </summary>
        private ObroLix.HELPERS.Creation.BIMProElementPool _elementPool;

        private Autodesk.Revit.UI.UIDocument ActiveUIDoc;
        private Autodesk.Revit.DB.Document Doc;
        private List<Dimensions.IDimensionRule> _rules { get; set; } = new List<Dimensions.IDimensionRule>();
        private List<Element> _selectedElements { get; set; } = new List<Element>();
        private List<ITraversable_Revit> _selectedBIMProElements { get; set; } = new List<ITraversable_Revit>();

        internal List<string> Messages { get; set; } = new List<string>();

        internal BIMProElementPool ElementPool
        {
            get
            {
                if (_elementPool == null && Doc != null)
                    _elementPool = new BIMProElementPool(Doc);
                return _elementPool;
            }
        }

        public QuickDimension(ObroLix.HELPERS.IBradeliaCommand_Revit command, Document doc)

        {
            ActiveUIDoc = command.ActiveUIDoc;
            Doc = doc;

            _selectedElements = ElementSelections.GetSelectedElements(ActiveUIDoc, true);

            SettingsXML<Dimensions.DimensionSettings> settings = new SettingsXML<Dimensions.DimensionSettings>(command.SettingsFolderPath);

            DimensionDataModel_Revit dataModel = new DimensionDataModel_Revit(ActiveUIDoc.Document, settings.XMLSettings);

            // The expanded set may contain elements the user did not select, taken from the
            // shortest path between the selected ones in the active view.
            _selectedBIMProElements = dataModel.PointToPointDimensions ? Selections.GetActiveViewElementsByShortestPathTraversal(ElementPool, Doc, _selectedElements, ElementId.InvalidElementId) : _selectedElements.Select(x => ElementPool[x]).OfType<ITraversable_Revit>().ToList();
          
            // Defaults are built after the selection is resolved because they depend on whether it
            // contains a hanger bearer.
            if (!System.IO.File.Exists(settings.FilePath_Generic)) dataModel.Rules = getDefaultSettings(_selectedBIMProElements,dataModel);

            // On an empty selection or no selected rules, the constructor returns early and _rules
            // stays the empty list it was initialised with.
            if (_selectedBIMProElements.Count == 0 || dataModel != null && !dataModel.SelectedRules.Any())
                return;
            _rules = dataModel?.SelectedRules?.Select(p => p.DimensionRule).ToList();
        }

        internal List<Dimension> RunMethod()
        {
            List<Element> _newElements = new List<Element>();

            bool hangersOnly = _selectedBIMProElements.Any(p => Elements.FormTypes.IsHanger(p.FormType));
            bool hasHangerBearer = _selectedBIMProElements.Any(p => p.FormType == FormType.HangerBearer);

            // All placement steps share this transaction, so the annotations and dimensions are
            // committed together, or rolled back together when an exception reaches the catch.
            using (Transaction t = new Transaction(ActiveUIDoc.Document, "Quick Dimension"))
            {
                t.Start();
                try
                {
                    List<BIMProElement_Revit> _activeProElements = _selectedBIMProElements.OfType<BIMProElement_Revit>().ToList();
                    SketchableView_Revit _activeView = new SketchableView_Revit(ActiveUIDoc.ActiveView);

                    AngleAnnotation_Factory annotationFactory = new AngleAnnotation_Factory(_activeProElements, _rules, Doc, ElementPool);
                    var annotations = annotationFactory.PlaceAnnotations(_activeView.View);

                    if (annotations.Count > 0)
                        _newElements.AddRange(annotations);

                    var director = new DimensionBuild_Director_Revit(_activeProElements, _rules, Doc, ElementPool, true, true);

                    var allDims = director.PlaceDimensions(_activeView);
                    if (allDims.Count > 0)
                        _newElements.AddRange(allDims);

                    // The grid and layout steps work from the raw selected Revit elements rather
                    // than the traversed set. Each catches and logs its own exceptions and returns
                    // an empty list, so a failure in either keeps earlier results in the
                    // transaction.
                    var gridsAndCoords = PlaceGridToGridDimensions(_rules, _selectedElements);
                    if (gridsAndCoords.Count > 0)
                        _newElements.AddRange(gridsAndCoords);

                    var layouts = PlaceLayoutDimensions(_rules, _selectedElements);
                    if (layouts.Count > 0)
                        _newElements.AddRange(layouts);

                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.RollBack();
                    Log.Instance.Error(ex);
                    Messages.Add(ex.Message + "  " + ex.StackTrace);
                }
            }

            // Angle annotations are added to the working list but filtered out here unless they
            // are Dimension instances.
            return _newElements.OfType<Dimension>().ToList();
        }

      



        /// <summary>
        /// The options use hangers as datums only when the selection holds a hanger bearer. They
        /// also add below text, allow single-element sets, dimension hangers, dimension o-lets at
        /// both ends and produce overall dimensions in all directions, using the data model's
        /// angular and linear dimension types. The options are converted to a data model, and its
        /// rules become the default rule list.
        /// </summary>
        private ObservableCollection<IDimensionRule_ViewModel> getDefaultSettings(List<ITraversable_Revit> _selectedBIMProElements,DimensionDataModel_Revit _dataModel)
        {
            var Double_5L_Output1 = new Dimensions.BRADELIA_DimensionBuilderOptions(_dataModel.AngularDimensionType,_dataModel.LinearDimensionType)

            { UseHangersAsDatums = _selectedBIMProElements.Any(p => p.FormType == FormType.HangerBearer), AddBelowText = true, AllowSingleElementSets = true, DimensionHangers = true, OLetsOnly = false, OLetDimensionType = DimensionedEndOfStraight.BothEnds.GetDescription(), DimensionTypeName = string.Empty, OverallDimensionOption = Dimensions.Common.Enumerations.OverallDimensionOptions.AllDirections }.ConvertToDataModel(Doc);
            return new ObservableCollection<IDimensionRule_ViewModel>(Double_5L_Output1.Rules);
        }

        private List<Dimension> PlaceLayoutDimensions(IEnumerable<Dimensions.IDimensionRule> selectedRules, List<Element> selectedElements)
        {
            try
            {

                // OfType drops any result that is not a BIMProElement_Revit, including nulls. Only
                // elements that GetColinearAndParallel keeps are passed on, and each layout rule
                // adds its own layout dimensions with that rule's dimension type.
                var BIMPRoElements = selectedElements.Select(x =>BIMProElement_Revit.Create(x,ElementPool)).OfType<ObroLix.HELPERS.BIMProElement_Revit>().ToList();
                var _filteredElements = DimensionHelpers.GetColinearAndParallel(Doc, BIMPRoElements).Select(p => p.Element).ToList();
                return selectedRules.OfType<DimensionRule_Layout>().SelectMany(x => DimensionHelpers.AddLayoutDimensions(ActiveUIDoc?.ActiveView, _filteredElements, Doc.GetDimensionType(x.DimensionType))).ToList(); //Add Layout Dims
            }
            catch (Exception e)
            {
                Log.Instance.Error(e, "Failed to Place " + BradeLiaDimensions.Layout.GetDescription() + " Dimensions");
                return new List<Dimension>();
            }
        }
        private List<Dimension> PlaceGridToGridDimensions(IEnumerable<Dimensions.IDimensionRule> rules, IEnumerable<Element> elements)
        {
            try
            {
                var _grids = elements.OfType<Autodesk.Revit.DB.Grid>().ToList();
                // Only Grid elements from the selection are used, and each grid-to-grid rule adds
                // dimensions with its own dimension type.
                return rules.OfType<DimensionRule_GridToGrid>().SelectMany(_rule => DimensionHelpers.AddGridToGridDimension(_grids, Doc, ActiveUIDoc?.ActiveView, Doc.GetDimensionType(_rule.DimensionType))).ToList(); //Add Grid Dims
            }
            catch (Exception e)
            {
                Log.Instance.Error(e, "Failed to Place " + BradeLiaDimensions.GridToGrid.GetDescription() + " Dimensions");
                return new List<Dimension>();
            }
        }
    }
}
