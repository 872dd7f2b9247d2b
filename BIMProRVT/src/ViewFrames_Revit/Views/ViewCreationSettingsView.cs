/*
 * A view-model base that shows a ViewCreationSettings object, supplied by each subclass through
 * BaseSetting, as display strings for UI binding. Most properties read and write the settings
 * directly. The placement and colour properties convert between enum values and their
 * GetDescription text, and use a default value when a string matches nothing. Setting the
 * placement clears the boneyard scale unless the new placement is Boneyard, then raises change
 * events for the placement, boneyard flag and scale properties, because the scale list and the
 * selected scale depend on it. The getters for the template name and the colour write defaults
 * back into the settings when the stored value is blank, unknown or None.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ViewFrames;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Views
{
    internal abstract class ViewCreationSettingsView : INotifyPropertyChanged
    {
        /// <summary>
        /// Every bound property reads or writes through this object, so a subclass has to return a
        /// settings instance before any binding reads them.
        /// </summary>
        protected abstract ViewCreationSettings BaseSetting { get; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onChanged(string prop) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop)); }

        /// <summary>
        /// The placement shown when the stored Placement is Custom but a bound is missing;
        /// subclasses can override it.
        /// </summary>
        protected virtual SheetPositionType CustomFallbackPlacement => SheetPositionType.Left;

        /// <summary>
        /// The list is rebuilt on each read. Each entry is the same description the
        /// PlacementDisplay setter compares against, so picking any item maps back to its enum
        /// value.
        /// </summary>
        public static List<string> ViewportPositionOptionsDisplay => new List<string>
        {
            SheetPositionType.None.GetDescription(),
            SheetPositionType.Bottom.GetDescription(),
            SheetPositionType.BottomLeft.GetDescription(),
            SheetPositionType.BottomRight.GetDescription(),
            SheetPositionType.Center.GetDescription(),
            SheetPositionType.Left.GetDescription(),
            SheetPositionType.Right.GetDescription(),
            SheetPositionType.Top.GetDescription(),
            SheetPositionType.TopLeft.GetDescription(),
            SheetPositionType.TopRight.GetDescription(),
            SheetPositionType.Custom.GetDescription(),
            SheetPositionType.Boneyard.GetDescription()
        };

        /// <summary>
        /// None is left out of this list; the ColorOptionDisplay getter replaces a stored None with
        /// NoColor, so the selection still shows as one of these entries.
        /// </summary>
        public static List<string> ColorOptionsDisplay =>
            new List<string> { ViewColorOptions.NoColor.GetDescription(), ViewColorOptions.ByService.GetDescription(),
                ViewColorOptions.BySpool.GetDescription() };

        private List<string> _viewTemplateOptionsDisplay;
        /// <summary>
        /// ViewTemplateNameDisplay calls Contains on this list when the stored name is not blank,
        /// so the list must be assigned before that getter runs.
        /// </summary>
        public List<string> ViewTemplateOptionsDisplay
        {
            get => _viewTemplateOptionsDisplay;
            set
            {
                _viewTemplateOptionsDisplay = value;
                this.onChanged(nameof(ViewTemplateOptionsDisplay));
            }
        }

        public bool ApplyViewTemplate
        {
            get => BaseSetting.ApplyViewTemplate;
            set => BaseSetting.ApplyViewTemplate = value;
        }

        public bool ShowTitle
        {
            get => BaseSetting.ShowTitle;
            set => BaseSetting.ShowTitle = value;
        }

        public string TitleSuffix
        {
            get => BaseSetting.TitleSuffix;
            set => BaseSetting.TitleSuffix = value;
        }

        public string PlacementDisplay
        {
            get
            {
                // A Custom placement with any of MinX, MaxX, MinY or MaxY unset is shown as the
                // fallback placement (Left by default), while the stored Placement stays Custom.
                if (BaseSetting.Placement == SheetPositionType.Custom)
                {
                    if (!(BaseSetting.MaxX.HasValue && BaseSetting.MinX.HasValue && BaseSetting.MaxY.HasValue && BaseSetting.MinY.HasValue))
                        return CustomFallbackPlacement.GetDescription();
                }
                return BaseSetting.Placement.GetDescription();
            }
            set
            {
                // Get the value from the display "value"
                SheetPositionType position;
                var newPosition = value;

                // Every description is compared exactly except Custom, which is matched by prefix
                // so that text such as "Custom: Min X = …" still maps to Custom. Any string that
                // matches nothing, including the None description, becomes None.
                if (newPosition.Equals(SheetPositionType.Bottom.GetDescription())) position = SheetPositionType.Bottom;
                else if (newPosition.Equals(SheetPositionType.BottomLeft.GetDescription())) position = SheetPositionType.BottomLeft;
                else if (newPosition.Equals(SheetPositionType.BottomRight.GetDescription())) position = SheetPositionType.BottomRight;
                else if (newPosition.Equals(SheetPositionType.Center.GetDescription())) position = SheetPositionType.Center;
                else if (newPosition.Equals(SheetPositionType.Left.GetDescription())) position = SheetPositionType.Left;
                else if (newPosition.Equals(SheetPositionType.Right.GetDescription())) position = SheetPositionType.Right;
                else if (newPosition.Equals(SheetPositionType.Top.GetDescription())) position = SheetPositionType.Top;
                else if (newPosition.Equals(SheetPositionType.TopLeft.GetDescription())) position = SheetPositionType.TopLeft;
                else if (newPosition.Equals(SheetPositionType.TopRight.GetDescription())) position = SheetPositionType.TopRight;
                else if (newPosition.StartsWith(SheetPositionType.Custom.GetDescription())) position = SheetPositionType.Custom;
                else if (newPosition.Equals(SheetPositionType.Boneyard.GetDescription())) position = SheetPositionType.Boneyard;
                else position = SheetPositionType.None;

                BaseSetting.Placement = position;

                // A boneyard scale only applies to a boneyard placement. For example, choosing
                // Boneyard with a stored scale and then Left leaves BoneyardScale null.
                if (position != SheetPositionType.Boneyard)
                    BaseSetting.BoneyardScale = null;

                // The scale list and the selected scale depend on IsBoneyard, so they are notified
                // here and the UI refreshes them after a placement change.
                this.onChanged(nameof(PlacementDisplay));
                this.onChanged(nameof(IsBoneyard));
                this.onChanged(nameof(ScaleDisplay));
                this.onChanged(nameof(ScaleOptionsDisplay));
            }
        }

        public string ViewTemplateNameDisplay
        {
            get
            {
                // The getter writes "<None>" into the settings when the name is blank or not in
                // the options, so the stored value matches what the UI shows.
                if (string.IsNullOrWhiteSpace(BaseSetting.ViewTemplateName)
                    || !ViewTemplateOptionsDisplay.Contains(BaseSetting.ViewTemplateName))
                    BaseSetting.ViewTemplateName = "<None>";
                return BaseSetting.ViewTemplateName;
            }
            set
            {
                BaseSetting.ViewTemplateName = value;
                this.onChanged(nameof(ViewTemplateNameDisplay));
            }
        }

        public string ColorOptionDisplay
        {
            get
            {
                // None is not offered in ColorOptionsDisplay, so it is replaced with NoColor
                // before it is shown.
                if (BaseSetting.ColorOption == ViewColorOptions.None)
                    BaseSetting.ColorOption = ViewColorOptions.NoColor;

                return BaseSetting.ColorOption.GetDescription();
            }
            set
            {
                var colorOption = value;
                ViewColorOptions color;
                if (colorOption.Equals(ViewColorOptions.NoColor.GetDescription())) color = ViewColorOptions.NoColor;
                else if (colorOption.Equals(ViewColorOptions.ByService.GetDescription())) color = ViewColorOptions.ByService;
                else if (colorOption.Equals(ViewColorOptions.BySpool.GetDescription())) color = ViewColorOptions.BySpool;
                else color = ViewColorOptions.None;

                BaseSetting.ColorOption = color;
                this.onChanged(nameof(ColorOptionDisplay));
            }
        }

        public bool IsBoneyard => BaseSetting.Placement == SheetPositionType.Boneyard;
        public List<string> ScaleOptionsDisplay
        {
            get
            {
                // "Auto scale" is always the first entry. Named scales from ScaleDisplayNames are
                // added only for a boneyard placement; otherwise the list holds just that one
                // entry.
                var options = new List<string>() { "Auto scale" };
                if (IsBoneyard) options.AddRange(ViewUtils.ScaleDisplayNames.Values);
                return options;
            }
        }
        public string ScaleDisplay
        {
            // The getter shows a scale name only when the placement is Boneyard and the stored
            // scale has an entry in ScaleDisplayNames; in every other case it falls back to "Auto
            // scale".
            get => BaseSetting.BoneyardScale.HasValue && IsBoneyard
                ? ViewUtils.ScaleDisplayNames.TryGetValue(BaseSetting.BoneyardScale.Value, out var scaleDisplay) ? scaleDisplay : "Auto scale"
                : "Auto scale";
            set
            {
                if (!IsBoneyard || value == "Auto scale")
                    BaseSetting.BoneyardScale = null;
                else
                {
                    // The scale is found by its display name. A name with no match yields the key
                    // type's default, which is stored as null, the same as auto scale.
                    var scale = ViewUtils.ScaleDisplayNames.FirstOrDefault(p => p.Value == value).Key;
                    BaseSetting.BoneyardScale = scale == default ? (int?)null : scale;
                }
                this.onChanged(nameof(ScaleDisplay));
            }
        }

        /// <summary>
        /// Writes the tuple items in order to MinX, MaxX, MinY and MaxY. The bounds argument needs
        /// a value, because .Value throws InvalidOperationException on null.
        /// </summary>
        internal static void SetBoundaries(ViewCreationSettings setting, (double, double, double, double)? bounds)
        {
            setting.MinX = bounds.Value.Item1;
            setting.MaxX = bounds.Value.Item2;
            setting.MinY = bounds.Value.Item3;
            setting.MaxY = bounds.Value.Item4;
        }

        /// <summary>
        /// Creates a UnitFormatter for the given document and keeps it in _unitFormatter.
        /// </summary>
        protected void initUnitFormatter(Document doc) { _unitFormatter = new UnitFormatter(doc); }

        private UnitFormatter _unitFormatter;
        /// <summary>
        /// Builds the Custom description followed by the four bounds, each formatted as a length.
        /// If the formatter is null or any of the setting's four bounds is unset, it returns just
        /// the Custom description.
        /// </summary>
        private static string getFormattedCustomBoundaries(ViewCreationSettings setting, UnitFormatter unitFormatter,
            double? minX, double? maxX, double? minY, double? maxY)
        {
            var text = SheetPositionType.Custom.GetDescription();
            if (unitFormatter == null) return text;
            if (!setting.MinX.HasValue) return text;
            if (!setting.MaxX.HasValue) return text;
            if (!setting.MinY.HasValue) return text;
            if (!setting.MaxY.HasValue) return text;

            var minXDisplay = unitFormatter.Display(minX.Value, ObroLix.HELPERS.UnitType.Length);
            var maxXDisplay = unitFormatter.Display(maxX.Value, ObroLix.HELPERS.UnitType.Length);
            var minYDisplay = unitFormatter.Display(minY.Value, ObroLix.HELPERS.UnitType.Length);
            var maxYDisplay = unitFormatter.Display(maxY.Value, ObroLix.HELPERS.UnitType.Length);

            // With all four bounds set, the result reads "Custom: Min X = a; Max X = b; Min Y = c;
            // Max Y = d". The PlacementDisplay setter matches Custom by prefix, so this text maps
            // back to Custom.
            text += $": Min X = {minXDisplay}; Max X = {maxXDisplay}; Min Y = {minYDisplay}; Max Y = {maxYDisplay}";
            return text;
        }
    }
}
