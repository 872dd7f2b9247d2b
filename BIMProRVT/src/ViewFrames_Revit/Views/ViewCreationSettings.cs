/*
 * Holds the options shared by every view creation setting: colour, view template, sheet placement,
 * title, and optional boundaries and scale. The constructor sets the defaults.
 * GetViewCreationSettingByView picks the setting for an existing view by matching the end of the
 * view name against each setting's TitleSuffix. SetBoundaries fills the four nullable limits that
 * custom placement checks for.
 */
using System;
using ViewFrames;
using System.Xml.Serialization;
using ObroLix.HELPERS.Families;
using System.Linq;
using ViewFrames.Sheets;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;

namespace ViewFrames_Revit.Views
{
    public abstract class ViewCreationSettings
    {
        private string _viewTemplateName;
        public ViewColorOptions ColorOption { get; set; }
        public bool ApplyViewTemplate { get; set; }
        public SheetPositionType Placement { get; set; }      
        public bool ShowTitle { get; set; }
        public string TitleSuffix { get; set; }
        internal FamilySymbolSize ViewTitleSize { get; set; }
        /// <summary>
        /// Null or whitespace is stored and returned as "&lt;None&gt;", so this property never
        /// yields an empty value. For example, assigning "  " stores "&lt;None&gt;".
        /// </summary>
        public string ViewTemplateName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this._viewTemplateName))
                {
                    return "<None>";
                }
                return this._viewTemplateName;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    this._viewTemplateName = "<None>";
                    return;
                }
                this._viewTemplateName = value;
            }
        }
       
        /// <summary>
        /// These limits stay null until set, and the elevation wrapper's OrientationDisplay treats
        /// any null limit as missing custom bounds.
        /// </summary>
        public double? MinX { get; set; }
        public double? MaxX { get; set; }
        public double? MinY { get; set; }
        public double? MaxY { get; set; }
        public int? BoneyardScale { get; set; }

        protected internal ViewCreationSettings()
        {
            ApplyViewTemplate = false;
            ColorOption = ViewColorOptions.NoColor;
            Placement = SheetPositionType.Left;
            ShowTitle = true;
            TitleSuffix = string.Empty;
            ViewTemplateName = "<None>";
        }
        /// <summary>
        /// Returns the first setting, in list order, whose TitleSuffix ends the view name, ignoring
        /// case. It returns null if none match or the view is none of the three types. For example,
        /// a view named "Spool Front" with elevation suffixes "Back" then "front" gets the second
        /// setting.
        /// </summary>
        internal static ViewCreationSettings GetViewCreationSettingByView(SpoolSheetSettings settings, BIMProView bimproView)
        {
            ViewCreationSettings setting = null;

            if (bimproView is BIMProViewElevation)
            {
                setting = settings.ElevationViewSettings.FirstOrDefault(p => bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));
            }
            else if (bimproView is BIMProViewIsometric)
            {
                setting = settings.IsometricViewSettings.FirstOrDefault(p => bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));
            }
            else if (bimproView is BIMProViewPlan)
            {
                setting = settings.PlanViewSettings.FirstOrDefault(p => bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));
            }

            return setting;
        }


        /// <summary>
        /// Set the boundaries of X and Y
        /// </summary>
        internal void SetBoundaries((double minX, double maxX, double minY, double maxY)? bounds)
        {
            // bounds must have a value, because reading Value on a null nullable throws
            // InvalidOperationException.
            this.MinX = bounds.Value.minX;
            this.MaxX = bounds.Value.maxX;
            this.MinY = bounds.Value.minY;
            this.MaxY = bounds.Value.maxY;          
        }
    }
}
