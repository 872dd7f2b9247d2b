/*
 * Adds plan options on top of the shared creation settings. It has six annotation flags, all false
 * by default, and an orientation set to Default. Column dimensions and north arrows appear only in
 * this setting among the shown view types.
 */
using ViewFrames;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Views
{
    public class ViewCreationPlanSetting : ViewCreationSettings
    {
        public bool HasColumnDimensions { get; set; }

        public bool HasContinuationTexts { get; set; }

        public bool HasDimensions { get; set; }

        public bool HasNodeTags { get; set; }

        public bool HasNorthArrows { get; set; }

        public bool HasSizeTags { get; set; }

        public ViewOrientationOptions Orientation { get; set; }

        public ViewCreationPlanSetting()
        {
            HasColumnDimensions = false;
            HasContinuationTexts = false;
            HasDimensions = false;
            HasNodeTags = false;
            HasNorthArrows = false;
            HasSizeTags = false;
            Orientation = ViewOrientationOptions.Default;
        }
    }
}
