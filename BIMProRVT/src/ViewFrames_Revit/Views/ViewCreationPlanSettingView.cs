/*
 * Adapts a plan view-creation setting for data binding, passing every flag and the orientation
 * straight through to the wrapped object, so GetSetting returns it with all edits applied. The
 * overrides give the base class the setting and its Custom fallback. Orientation travels as
 * description text. The setter maps that text back to one of four enum values by exact comparison
 * and raises a change notification after each set.
 */
using System;
using System.Collections.Generic;
using ViewFrames;
using ViewFrames.Sheets;
using ObroLix.HELPERS.Families;
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.Primitives;

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// Binding wrapper over a plan setting; Custom placement falls back to Center here.
    /// </summary>
    internal class ViewCreationPlanSettingView : ViewCreationSettingsView
    {
        /// <summary>
        /// Set once by the constructor, and BaseSetting and GetSetting both return this same
        /// reference. A null setting makes every accessor throw.
        /// </summary>
        private ViewCreationPlanSetting _setting;
        protected override ViewCreationSettings BaseSetting
        {
            get
            {
                return this._setting;
            }
        }
        protected override SheetPositionType CustomFallbackPlacement
        {
            get
            {
                return SheetPositionType.Center;
            }
        }
        public static List<string> OrientationOptionsDisplay
        {
            get
            {
                // A new list is built on each read. Default comes first, and it is also the value
                // the setter falls back to.
                return new List<string>()
                {
                    ViewOrientationOptions.Default.GetDescription(),
                    ViewOrientationOptions.BestFit.GetDescription(),
                    ViewOrientationOptions.HorizontalOnSheet.GetDescription(),
                    ViewOrientationOptions.VerticalOnSheet.GetDescription()
                };
            }
        }
        public string OrientationDisplay
        {
            get
            {
                // Shows the description of the stored orientation, whether or not it is one of the
                // four listed options.
                return this._setting.Orientation.GetDescription();
            }
            set
            {
                // The value must be non-null, because value.Equals is called on it. For example,
                // VerticalOnSheet's description stores VerticalOnSheet, while an empty string or
                // any other text stores Default.
                ViewOrientationOptions orientation;
                // Default has no own branch: its text and any unknown text both give Default.
                if (value.Equals(ViewOrientationOptions.BestFit.GetDescription()))
                {
                    orientation = ViewOrientationOptions.BestFit;
                }
                else if (value.Equals(ViewOrientationOptions.HorizontalOnSheet.GetDescription()))
                {
                    orientation = ViewOrientationOptions.HorizontalOnSheet;
                }
                else if (value.Equals(ViewOrientationOptions.VerticalOnSheet.GetDescription()))
                {
                    orientation = ViewOrientationOptions.VerticalOnSheet;
                }
                else
                {
                    orientation = ViewOrientationOptions.Default;
                }
                this._setting.Orientation = orientation;
                // Raised after storing, so the bound control re-reads the normalised text, such as
                // Default after unknown input.
                onChanged("OrientationDisplay");
            }
        }
        /// <summary>
        /// Column dimensions exist only on this wrapper. Like the other flags, this one raises no
        /// change notification.
        /// </summary>
        public bool HasColumnDimensions
        {
            get
            {
                return this._setting.HasColumnDimensions;
            }
            set
            {
                this._setting.HasColumnDimensions = value;
            }
        }
        public bool HasContinuationTexts
        {
            get
            {
                return this._setting.HasContinuationTexts;
            }
            set
            {
                this._setting.HasContinuationTexts = value;
            }
        }
        public bool HasDimensions
        {
            get
            {
                return this._setting.HasDimensions;
            }
            set
            {
                this._setting.HasDimensions = value;
            }
        }
        public bool HasNodeTags
        {
            get
            {
                return this._setting.HasNodeTags;
            }
            set
            {
                this._setting.HasNodeTags = value;
            }
        }
        /// <summary>
        /// Exposed in the singular but stored in the plural HasNorthArrows field.
        /// </summary>
        public bool HasNorthArrow
        {
            get
            {
                return this._setting.HasNorthArrows;
            }
            set
            {
                this._setting.HasNorthArrows = value;
            }
        }
        public bool HasSizeTags
        {
            get
            {
                return this._setting.HasSizeTags;
            }
            set
            {
                this._setting.HasSizeTags = value;
            }
        }
        /// <summary>
        /// No argument is checked here. The template names go to the base-class
        /// ViewTemplateOptionsDisplay property without change by this class.
        /// </summary>
        public ViewCreationPlanSettingView(Autodesk.Revit.DB.Document doc, ViewCreationPlanSetting setting, List<string> viewTemplateNames)
        {
            this._setting = setting;
            this.ViewTemplateOptionsDisplay = viewTemplateNames;
            this.initUnitFormatter(doc);
        }
        /// <summary>
        /// Returns the live instance, not a copy, so further edits through this view keep changing
        /// it.
        /// </summary>
        public ViewCreationPlanSetting GetSetting()
        {
            return this._setting;
        }
    }
}
