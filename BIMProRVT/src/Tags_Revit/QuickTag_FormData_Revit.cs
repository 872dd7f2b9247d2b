/*
 * Supplies the quick tag form with data from the open Revit document: known tag family names and
 * the parameters found on elements in scope. Tag names are gathered in the constructor. The
 * element pool and the parameter list are built lazily on first use, from the elements returned by
 * Selections.GetSelectedOrActiveViewElements. TagExists and ParameterExists check against these
 * two lists.
 */
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Views;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using Tags.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Category = Autodesk.Revit.DB.Category;

namespace Tags_Revit
{
    internal class QuickTag_FormData_Revit: IQuickTagFormData
    {
        internal List<QuickTagRule> QuickTagRules { get; set; }
        public List<string> ModelTags { get; set; }
        internal Lazy<List<PropertyView>> _modelParameters { get; set; }
        public List<PropertyView> ModelParameters 
        { 
            get => _modelParameters.Value; 
            // Setting replaces the lazy source with one that returns the given list, so the
            // element pool is not needed to read parameters afterwards.
            set => _modelParameters = new Lazy<List<PropertyView>>(() => value); 
        }

        private BIMProElementPool _elementPool;
        internal BIMProElementPool ElementPool
        {
            get
            {
                // Built once on first access; it stays null when there is no UIDocument.
                if (_elementPool == null && _uiDoc != null)
                {
                    var selectedOrViewElements = Selections.GetSelectedOrActiveViewElements(_uiDoc);
                    _elementPool = new BIMProElementPool(_uiDoc.Document,
                        ElementDataPool.Include.Parameters, selectedOrViewElements);
                }

                return _elementPool;
            }
        }

        private UIDocument _uiDoc { get; set; }

        public QuickTag_FormData_Revit(UIDocument uiDocument, List<QuickTagRule> rules)
        {
            _uiDoc = uiDocument;
            QuickTagRules = rules;
            ModelTags = initializeTagCollection();
            // Deferred so that elements are collected and read only if ModelParameters is used;
            // the results are sorted by property name.
            _modelParameters = new Lazy<List<PropertyView>>(() => ElementPool.ElementDataPool.UniqueProperties
                .Select(x => new PropertyView(x, null)).OrderBy(x => x.PropertyName).ToList());
        }

        public bool TagExists(string tagName)
        {
            return ModelTags.Contains(tagName);
        }

        public bool ParameterExists(PropertyView view)
        {
            // Matches by name only, so any parameter with the same name counts as existing.
            return ModelParameters.Any(x => x.PropertyName == view.PropertyName);
        }
        
        private List<string> initializeTagCollection()
        {
            // These four names always come first in the returned list, in this order.
            var tags = new List<string>()
        {
            "RalriNo_MepTag_FittingMark: RalriNo_MepTag_FittingMark",
            "RalriNo_MepTag_JointMark: RalriNo_MepTag_JointMark",
            "RalriNo_MepTag_Size: RalriNo_MepTag_Size",
            "RalriNo_MepTag_StraightMark: RalriNo_MepTag_StraightMark"
        };

            var allLoadedFamilyTagsNames = new List<string>();
            allLoadedFamilyTagsNames = new FilteredElementCollector(_uiDoc.Document)
                .OfClass(typeof(FamilySymbol))
                .Cast<FamilySymbol>()
                .Where(x => CategoryHelpers.SpoolAnnotationTagsCategories
                    .Contains(x.Category.BuiltInCategory))
                .Select(x => BIMProFamilyName.GetFullName(x.FamilyName, x.Name))
                .Distinct()
                .ToList();

            allLoadedFamilyTagsNames = allLoadedFamilyTagsNames ?? new List<string>();
            // Loaded families that match one of the four defaults are dropped so each name appears
            // once; the rest follow in collector order.
            allLoadedFamilyTagsNames.RemoveAll(item => tags.Contains(item));

            tags.AddRange(allLoadedFamilyTagsNames);

            return tags;
        }
    }
}
