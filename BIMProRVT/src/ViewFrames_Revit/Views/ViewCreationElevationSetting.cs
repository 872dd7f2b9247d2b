/*
 * Adds elevation options on top of the shared creation settings: four annotation flags that all
 * start off, and an orientation that starts at BestFit.
 */
using ViewFrames;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Views
{
    public class ViewCreationElevationSetting : ViewCreationSettings
    {
        public bool HasContinuationTexts { get; set; }
        public bool HasDimensions { get; set; }
        public bool HasNodeTags { get; set; }
        public bool HasSizeTags { get; set; }
        public ViewOrientationOptions Orientation { get; set; }


        public ViewCreationElevationSetting()
        {
            HasContinuationTexts = false;
            HasDimensions = false;
            HasNodeTags = false;
            HasSizeTags = false;
            Orientation = ViewOrientationOptions.BestFit;
        }
    }
}
