using System;
using System.Linq;
using Autodesk.Revit.DB;

/**
 * Used to represent an isometric view in active memory. 
 *
 * The pertinent information is extracted from the BIMProViewIsometric 
 * object and asigned to its corresponding member variable.
 */

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// Summary of an isometric view that keeps only names and annotation counts.
    /// </summary>
    class BIMProViewIsometricModel
    {
        public string ViewportName { get; set; }
        public string ViewTemplateName { get; set; }
        public string ViewTemplateParameter { get; set; }
        public int ContinuationTagsCount { get; set; }
        public int DimensionsCount { get; set; }
        public int NodeTagsCount { get; set; }


        public BIMProViewIsometricModel()
        {

        }

        /// <summary>
        /// Dereferences SketchableView.View and each annotation list without null checks, so these
        /// must be set; the parameterless constructor of BIMProViewIsometric guarantees the lists.
        /// </summary>
        internal BIMProViewIsometricModel(BIMProViewIsometric bimProViewIsometric)
        {
            // the name of the View
            ViewportName = bimProViewIsometric.SketchableView.View.Name;

            // the name of the View Template
            if (bimProViewIsometric?.Viewport?.Document?.GetElement(bimProViewIsometric.SketchableView.View.ViewTemplateId)
                as View is View viewTemplate)
            {
                // Reached only when a Viewport with a Document is present and the template id
                // resolves to a View.
                ViewTemplateName = viewTemplate.Name;
            }
            else
            {
                // Also used when there is no viewport, so an existing template still reports as
                // "<None>".
                ViewTemplateName = "<None>";
            }


            // configure the count for continuation tags
            ContinuationTagsCount = bimProViewIsometric.ContinuationTextNotes.Count();

            // configure the count for dimensions
            DimensionsCount = bimProViewIsometric.Dimensions.Count();

            // configure the count for node tags
            NodeTagsCount = bimProViewIsometric.NodeTags.Count();
        }
    }
}
