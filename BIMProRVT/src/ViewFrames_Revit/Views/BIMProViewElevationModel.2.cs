/*
 * Flattens an elevation into display values: its view name, its view template's name, and how many
 * continuation notes, dimensions, node tags and size tags it holds.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;


namespace ViewFrames_Revit.Views
{
    internal class BIMProViewElevationModel
    {
        public string ViewportName { get; set; }
        public string ViewTemplateName { get; set; }
        public string ViewTemplateParameter { get; set; }
        public int ContinuationTagsCount { get; set; }
        public int DimensionsCount { get; set; }
        public int NodeTagsCount { get; set; }
        public int SizeTagsCount { get; set; }

        public BIMProViewElevationModel()
        { }

        internal BIMProViewElevationModel(BIMProViewElevation bimProViewElevation)
        {
            ViewportName = bimProViewElevation.SketchableView.View.Name;
            // The template is looked up through the viewport's document, so an elevation without a
            // Viewport gets "<None>" even when its view has a template. The same happens when the
            // lookup does not return a View.
            if (!(bimProViewElevation?.Viewport?.Document?.GetElement(bimProViewElevation.SketchableView.View.ViewTemplateId) is View viewTemplate))
                ViewTemplateName = "<None>";
            else
                ViewTemplateName = viewTemplate.Name;
            // Counts are taken once, at construction; later changes to the elevation's lists are
            // not reflected.
            ContinuationTagsCount = bimProViewElevation.ContinuationTextNotes.Count();
            DimensionsCount = bimProViewElevation.Dimensions.Count();
            NodeTagsCount = bimProViewElevation.NodeTags.Count();
            SizeTagsCount = bimProViewElevation.SizeTags.Count();
        }
    }


}
