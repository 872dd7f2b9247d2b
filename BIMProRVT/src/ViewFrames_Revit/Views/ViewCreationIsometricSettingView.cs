/*
 * Adapts an isometric view-creation setting for data binding: every property reads and writes the
 * wrapped object directly, so the setting that GetSetting returns already holds all edits and
 * needs no copy-back step. The two overrides give the base class the wrapped setting and the
 * placement it uses for Custom. Orientation goes to and from the UI as description text. The
 * setter turns that text back into the enum by exact string comparison and then raises a change
 * notification.
 */
using System;
using System.Collections.Generic;
using ViewFrames;
using ViewFrames.Sheets;
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.Primitives;

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// Binding wrapper over an isometric setting; Custom placement falls back to Left here.
    /// </summary>
    internal class ViewCreationIsometricSettingView : ViewCreationSettingsView
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced. It is not null-checked, so a null
        /// setting makes every property below throw when accessed.
        /// </summary>
        private ViewCreationIsometricSetting _setting;
        /// <summary>
        /// Hands the base class this same instance, typed as the common settings type, so
        /// base-class edits land on the object that GetSetting returns.
        /// </summary>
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
                return SheetPositionType.Left;
            }
        }
        /// <summary>
        /// Dropdown order of isometric orientations; SE has no explicit branch in the setter and is
        /// reached through the fallback.
        /// </summary>
        public static List<string> OrientationOptionsDisplay
        {
            get
            {
                // Built fresh on every read, so changing a returned list does not affect later
                // reads. The eight compass points come first, then BestFit and
                // PerpendicularElevation.
                return new List<string>()
                {
                    ViewOrientationOptions.E.GetDescription(),
                    ViewOrientationOptions.N.GetDescription(),
                    ViewOrientationOptions.NE.GetDescription(),
                    ViewOrientationOptions.NW.GetDescription(),
                    ViewOrientationOptions.S.GetDescription(),
                    ViewOrientationOptions.SE.GetDescription(),
                    ViewOrientationOptions.SW.GetDescription(),
                    ViewOrientationOptions.W.GetDescription(),
                    ViewOrientationOptions.BestFit.GetDescription(),
                    ViewOrientationOptions.PerpendicularElevation.GetDescription()
                };
            }
        }
        public string OrientationDisplay
        {
            get
            {
                // Returns the description of whatever is stored, even an orientation that is not
                // in OrientationOptionsDisplay.
                return this._setting.Orientation.GetDescription();
            }
            set
            {
                // The value must not be null, because value.Equals is called on it first. For
                // example, NW's description matches the fourth branch and stores NW, while an
                // empty string matches no branch and stores SE.
                ViewOrientationOptions orientation;
                // Exact description matching; any text not listed, including SE's own, gives SE.
                if (value.Equals(ViewOrientationOptions.E.GetDescription()))
                {
                    orientation = ViewOrientationOptions.E;
                }
                else if (value.Equals(ViewOrientationOptions.N.GetDescription()))
                {
                    orientation = ViewOrientationOptions.N;
                }
                else if (value.Equals(ViewOrientationOptions.NE.GetDescription()))
                {
                    orientation = ViewOrientationOptions.NE;
                }
                else if (value.Equals(ViewOrientationOptions.NW.GetDescription()))
                {
                    orientation = ViewOrientationOptions.NW;
                }
                else if (value.Equals(ViewOrientationOptions.S.GetDescription()))
                {
                    orientation = ViewOrientationOptions.S;
                }
                else if (value.Equals(ViewOrientationOptions.SW.GetDescription()))
                {
                    orientation = ViewOrientationOptions.SW;
                }
                else if (value.Equals(ViewOrientationOptions.W.GetDescription()))
                {
                    orientation = ViewOrientationOptions.W;
                }
                else if (value.Equals(ViewOrientationOptions.BestFit.GetDescription()))
                {
                    orientation = ViewOrientationOptions.BestFit;
                }
                else if (value.Equals(ViewOrientationOptions.PerpendicularElevation.GetDescription()))
                {
                    orientation = ViewOrientationOptions.PerpendicularElevation;
                }
                else
                {
                    orientation = ViewOrientationOptions.SE;
                }
                // Stored before the notification, so listeners that read OrientationDisplay back
                // get the new value.
                this._setting.Orientation = orientation;
                // Raised so the bound control shows the normalised text when input fell back to
                // SE.
                onChanged("OrientationDisplay");
            }
        }
        /// <summary>
        /// The Boolean flags pass straight through and raise no change notification. Unlike the
        /// plan and elevation wrappers, this one has no size-tag flag.
        /// </summary>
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
        /// No argument is validated here, and doc is only passed on to initUnitFormatter.
        /// </summary>
        public ViewCreationIsometricSettingView(Autodesk.Revit.DB.Document doc, ViewCreationIsometricSetting setting, List<string> viewTemplateNames)
        {
            this._setting = setting;
            this.ViewTemplateOptionsDisplay = viewTemplateNames;
            this.initUnitFormatter(doc);
        }
        /// <summary>
        /// Internal here, while the plan and elevation wrappers make it public. It returns the live
        /// instance, so later edits through this view still change it.
        /// </summary>
        internal ViewCreationIsometricSetting GetSetting()
        {
            return this._setting;
        }
    }
}
