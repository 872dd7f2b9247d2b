using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// A flat summary of an elevation's view name, template name and annotation counts.
    /// </summary>
    internal class BIMProViewElevationModel
    {
        #region Public properties
        /// <summary>
        /// The name of the elevation view
        /// </summary>
        public string ViewportName { get; set; }

        /// <summary>
        /// The name of the view template applied to the elevation view
        /// </summary>
        public string ViewTemplateName { get; set; }

        /// <summary>
        /// The parameter the view template should be applied to
        /// </summary>
        public string ViewTemplateParameter { get; set; }

        /// <summary>
        /// Number of Continuation tags
        /// </summary>
        public int ContinuationTagsCount { get; set; }

        /// <summary>
        /// Number of Dimension tags
        /// </summary>
        public int DimensionsCount { get; set; }

        /// <summary>
        /// Number of Node tags
        /// </summary>
        public int NodeTagsCount { get; set; }

        /// <summary>
        /// Number of Size tags
        /// </summary>
        public int SizeTagsCount { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Leaves the names null and all counts zero.
        /// </summary>
        public BIMProViewElevationModel()
		{
		}

        internal BIMProViewElevationModel(BIMProViewElevation bimProViewElevation)
        {
            // Requires SketchableView and its View to be set; they are read here without checks.
            ViewportName = bimProViewElevation.SketchableView.View.Name;

            // The template is looked up through the Viewport's document. With no Viewport, or no
            // element for the template Id, the name falls back to "<None>".
            View viewTemplate = bimProViewElevation?.Viewport?.Document?.GetElement(bimProViewElevation.SketchableView.View.ViewTemplateId) as View;
            if (viewTemplate == null)
            { 
                ViewTemplateName = "<None>"; 
            }
            else
            {
                ViewTemplateName = viewTemplate.Name;
            }

            // All four lists must be non-null, or these counts throw.
            ContinuationTagsCount = bimProViewElevation.ContinuationTextNotes.Count();
            DimensionsCount = bimProViewElevation.Dimensions.Count();
            NodeTagsCount = bimProViewElevation.NodeTags.Count();
            SizeTagsCount = bimProViewElevation.SizeTags.Count();
        }
        #endregion
    }
}
