/*
 * Adds isometric options on top of the shared creation settings: three annotation flags that start
 * off, and an orientation that defaults to SE rather than BestFit.
 */
using ViewFrames;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Views
{
    public class ViewCreationIsometricSetting : ViewCreationSettings
    {
        public bool HasContinuationTexts { get; set; }

        public bool HasDimensions { get; set; }

        public bool HasNodeTags { get; set; }

        public ViewOrientationOptions Orientation { get; set; }

        public ViewCreationIsometricSetting()
        {
            HasContinuationTexts = false;
            HasDimensions = false;
            HasNodeTags = false;
            Orientation = ViewOrientationOptions.SE;
        }
    }
}
