using System;
using System.Linq;
using Autodesk.Revit.DB;

/**
 * Used to represent a plan view in active memory. 
 *
 * The pertinent information is extracted from the BIMProViewPlan 
 * object and asigned to its corresponding member variable.
 */

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// Summary of a plan view that keeps only names, annotation counts and whether a north arrow is
    /// present.
    /// </summary>
    class BIMProViewPlanModel
    {
        public string ViewportName { get; set; }
        public string ViewTemplateName { get; set; }
        public string ViewTemplateParameter { get; set; }
        public int ContinuationTagsCount { get; set; }
        public int DimensionsCount { get; set; }
        public int NodeTagsCount { get; set; }
        public int SizeTagsCount { get; set; }
        public int DimensionToGridsCount { get; set; }
        public bool HasNorthArrow { get; set; }


        public BIMProViewPlanModel()
        {

        }

        /// <summary>
        /// Requires SketchableView.View and all annotation lists to be non-null; a view built by
        /// BIMProViewPlan's constructors meets this.
        /// </summary>
        internal BIMProViewPlanModel(BIMProViewPlan bimProViewPlan)
        {
            // the name of the View
            ViewportName = bimProViewPlan.SketchableView.View.Name;

            // the name of the View Template
            if (bimProViewPlan?.Viewport?.Document?.GetElement(bimProViewPlan.SketchableView.View.ViewTemplateId)
                as View is View viewTemplate)
            {
                // Reached only when a Viewport with a Document is present and the template id
                // resolves to a View.
                ViewTemplateName = viewTemplate.Name;
            }
            else
            {
                // Also used when there is no viewport, even if the view has a template.
                ViewTemplateName = "<None>";
            }


            // configure the count for continuation tags
            ContinuationTagsCount = bimProViewPlan.ContinuationTextNotes.Count();

            // configure the count for dimensions
            DimensionsCount = bimProViewPlan.Dimensions.Count();

            // configure the count for node tags
            NodeTagsCount = bimProViewPlan.NodeTags.Count();

            // configure the count for size tags
            SizeTagsCount = bimProViewPlan.SizeTags.Count();

            // configure the count for dimension to grids (grid annotations)
            DimensionToGridsCount = bimProViewPlan.DimensionToGridAnnotations.Count();

            // A present north arrow is recorded only as a flag, never as a count.
            HasNorthArrow = false;

            if (!(bimProViewPlan.NorthArrow is null))
            {
                HasNorthArrow = true;
            }
        }
    }
}
