/*
 * Holds the per-view options for plan view creation as plain auto-properties. Placement, template
 * and title values read by the plan settings view come from the ViewCreationSettings base.
 */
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
        public ViewFrames.ViewColorOptions ColorOption { get; set; }

        /// <summary>
        /// New settings start with every annotation flag off, orientation Default and colour
        /// NoColor, so a fresh object reads back as a listed option in the plan settings view.
        /// </summary>
        public ViewCreationPlanSetting()
        {
            HasColumnDimensions = false;
            HasContinuationTexts = false;
            HasDimensions = false;
            HasNodeTags = false;
            HasNorthArrows = false;
            HasSizeTags = false;
            Orientation = ViewOrientationOptions.Default;
            ColorOption = ViewFrames.ViewColorOptions.NoColor;
        }
    }
}
