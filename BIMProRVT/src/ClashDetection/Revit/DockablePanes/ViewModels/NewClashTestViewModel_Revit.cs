using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ClashDetection.UI.Utils;
using ClashDetection.UI.ViewModels;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;

namespace ClashDetection.Revit.DockablePanes.ViewModels
{
    /// <summary>
    /// The new/edit clash test dialog for a document: the categories come from the clash
    /// detection category groups, the models are the document itself and its loaded links.
    /// </summary>
    public class NewClashTestViewModel_Revit : NewClashTestViewModel
    {
        private Document Document { get; set; }

        /// <summary>
        /// The base constructor reads the models before the document is known, so they are read
        /// again here, all selected.
        /// </summary>
        public NewClashTestViewModel_Revit(Document document)
        {
            Document = document;
            ReadRevitModels();
            ModelsSelectionChanged();
        }

        /// <summary>
        /// Edit mode: the categories whose ids are given and the models whose unique ids are
        /// given are selected.
        /// </summary>
        public NewClashTestViewModel_Revit(Document document, string iconSymbol, string name, IEnumerable<int> sourceCategoryIds, IEnumerable<int> targetCategoryIds, Length criticalSeverity, Length minorSeverity, IEnumerable<string> modelUniqueIds)
            : base(iconSymbol, name, criticalSeverity, minorSeverity, modelUniqueIds)
        {
            Document = document;
            ReadRevitModels();
            RevitModels.ForEach(c => c.IsSelected = modelUniqueIds.Any(id => string.Equals(c.UniqueId, id)));
            ModelsSelectionChanged();

            SourceCategories.ForEach(c => c.IsSelected = sourceCategoryIds.Contains(c.Id));
            TargetCategories.ForEach(c => c.IsSelected = targetCategoryIds.Contains(c.Id));
            CategoriesSelectionChanged();
        }

        /// <summary>
        /// Both sides get every category of every group; the BRATERIO group stands for the
        /// DirectShape hangers of its categories, the others for their ordinary elements.
        /// </summary>
        protected override void ReadCategories()
        {
            SourceCategories.Clear();
            TargetCategories.Clear();

            foreach (var group in CategoryHelpers.ClashDetectionCategoryGroups)
            {
                var categoryType = group.Key == ClashCategoryGroup.BrateRioMep ? ClashCategoryType.DirectShapeHanger : ClashCategoryType.Assembly;
                foreach (var category in group.Value)
                {
                    SourceCategories.Add(new ClashElementCategoryViewModel_Revit(category.Key, group.Key, category.Value, categoryType));
                    TargetCategories.Add(new ClashElementCategoryViewModel_Revit(category.Key, group.Key, category.Value, categoryType));
                }
            }
        }

        /// <summary>
        /// The document itself (keyed by its project information) and each link instance whose
        /// model is loaded; nothing until the document is set.
        /// </summary>
        protected override void ReadRevitModels()
        {
            RevitModels.Clear();
            if (Document == null)
                return;

            RevitModels.Add(new ClashDocumentViewModel(Document.Title, Document.ProjectInformation.UniqueId, false));

            var linkInstances = new FilteredElementCollector(Document).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>();
            foreach (var linkInstance in linkInstances)
            {
                var linkDocument = linkInstance.GetLinkDocument();
                if (linkDocument == null)
                    continue;

                RevitModels.Add(new ClashDocumentViewModel(linkDocument.Title, linkInstance.UniqueId));
            }
        }
    }
}
