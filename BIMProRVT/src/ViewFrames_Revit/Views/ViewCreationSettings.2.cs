/*
 * Holds per-view sheet placement settings: whether to apply a view template, where the view goes
 * on the sheet, its title and suffix, and optional X/Y bounds. A static lookup finds the entry for
 * a view by the view's kind and by its name's ending.
 */
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using ObroLix.VIEWS;
using Newtonsoft.Json;
using System;
using System.Linq;
using ViewFrames.Sheets;
using ViewFrames_Revit.Sheets;

namespace ViewFrames_Revit.Views
{
    public abstract class ViewCreationSettings
    {
        #region Fields
        private string _viewTemplateName;
        #endregion

        #region Public
        public bool ApplyViewTemplate { get; set; }
        public SheetPositionType Placement { get; set; }
        public bool ShowTitle { get; set; }
        public string TitleSuffix { get; set; }
        internal FamilySymbolSize ViewTitleSize { get; set; }
        /// <summary>
        /// Blank or whitespace input is stored as "&lt;None&gt;", and a blank backing field also
        /// reads back as "&lt;None&gt;", so callers never get null or empty.
        /// </summary>
        public string ViewTemplateName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_viewTemplateName)) return "<None>";
                else return _viewTemplateName;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value)) _viewTemplateName = "<None>";
                else _viewTemplateName = value;
            }
        }

        /// <summary>
        /// These stay null until SetBoundaries fills all four at once.
        /// </summary>
        public double? MinX { get; set; }
        public double? MaxX { get; set; }
        public double? MinY { get; set; }
        public double? MaxY { get; set; }
        #endregion

        #region Constructors
        protected internal ViewCreationSettings()
        {
            ApplyViewTemplate = false;
            Placement = SheetPositionType.Left;
            ShowTitle = true;
            TitleSuffix = string.Empty;
            ViewTemplateName = "<None>";
        }
        /// <summary>
        /// Picks the elevation, isometric or plan list by the view's runtime type and returns the
        /// first entry whose TitleSuffix ends the view name, ignoring case; a view named "Spool A -
        /// ISO" matches suffix "iso". Returns null when no entry matches or the view is another
        /// type.
        /// </summary>
        internal static ViewCreationSettings GetViewCreationSettingByView(SpoolSheetSettings settings, BIMProView bimproView)
        {
            ViewCreationSettings viewCreationSettings = null;
            if (bimproView is BIMProViewElevation) viewCreationSettings = settings.ElevationViewSettings.FirstOrDefault(p => bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));
            else if (bimproView is BIMProViewIsometric) viewCreationSettings = settings.IsometricViewSettings.FirstOrDefault(p => bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));
            else if (bimproView is BIMProViewPlan) viewCreationSettings = settings.PlanViewSettings.FirstOrDefault(p => bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase));

            return viewCreationSettings;
        }
        #endregion
        #region Internal
        /// <summary>
        /// The bounds argument must be non-null: reading Value on an empty nullable throws
        /// InvalidOperationException before any property is set.
        /// </summary>
        internal void SetBoundaries((double minX, double maxX, double minY, double maxY)? bounds)
        {
            MinX = bounds.Value.minX;
            MaxX = bounds.Value.maxX;
            MinY = bounds.Value.minY;
            MaxY = bounds.Value.maxY;
        }
        #endregion
    }
}
