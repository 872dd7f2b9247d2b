/*
 * Exposes an elevation creation setting to an editing surface. Each property reads or writes
 * straight through to the wrapped ViewCreationElevationSetting, and GetSetting hands back that
 * same instance with the edits applied. Orientation travels as a description string:
 * GetDescription produces it from the enum value, and the setter maps it back by comparison.
 * Reading OrientationDisplay also checks custom placement and switches to the right side when any
 * boundary is missing.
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
    internal class ViewCreationElevationSettingView : ViewCreationSettingsView
    {
        private ViewCreationElevationSetting _setting;
        protected override ViewCreationSettings BaseSetting
        {
            get
            {
                return this._setting;
            }
        }
        /// <summary>
        /// Right is also the placement that the OrientationDisplay getter switches to when custom
        /// placement lacks a boundary.
        /// </summary>
        protected override SheetPositionType CustomFallbackPlacement
        {
            get
            {
                return SheetPositionType.Right;
            }
        }
        public static List<string> OrientationOptionsDisplay
        {
            get
            {
                // A new list is built on each read, in this order, and the OrientationDisplay
                // setter maps these same strings back to their enum values.
                return new List<string>()
                {
                    ViewOrientationOptions.BestFit.GetDescription(),
                    ViewOrientationOptions.PerpendicularElevation.GetDescription(),
                    ViewOrientationOptions.Front.GetDescription(),
                    ViewOrientationOptions.Back.GetDescription(),
                    ViewOrientationOptions.Left.GetDescription(),
                    ViewOrientationOptions.Right.GetDescription()
                };
            }
        }
        public string OrientationDisplay
        {
            get
            {
                // The getter has a side effect. With Custom placement and any of MinX, MaxX, MinY
                // or MaxY null, Placement is changed to Right before the orientation text is
                // returned. For example, Custom with only MinX and MaxX set becomes Right.
                if (this._setting.Placement == SheetPositionType.Custom)
                {
                    if (this._setting.MaxX == null || this._setting.MinX == null || this._setting.MaxY == null || this._setting.MinY == null)
                    {
                        this._setting.Placement = SheetPositionType.Right;
                    }
                }
                return this._setting.Orientation.GetDescription();
            }
            set
            {
                ViewOrientationOptions orientation;
                // Matching uses exact, case-sensitive string equality against each description,
                // and value must not be null because Equals is called on it.
                if (value.Equals(ViewOrientationOptions.Back.GetDescription()))
                {
                    orientation = ViewOrientationOptions.Back;
                }
                else if (value.Equals(ViewOrientationOptions.Front.GetDescription()))
                {
                    orientation = ViewOrientationOptions.Front;
                }
                else if (value.Equals(ViewOrientationOptions.Left.GetDescription()))
                {
                    orientation = ViewOrientationOptions.Left;
                }
                else if (value.Equals(ViewOrientationOptions.Right.GetDescription()))
                {
                    orientation = ViewOrientationOptions.Right;
                }
                else if (value.Equals(ViewOrientationOptions.PerpendicularElevation.GetDescription()))
                {
                    orientation = ViewOrientationOptions.PerpendicularElevation;
                }
                else
                {
                    // Any string that matches none of the five descriptions above, including the
                    // BestFit text itself, ends up as BestFit.
                    orientation = ViewOrientationOptions.BestFit;
                }
                this._setting.Orientation = orientation;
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
        /// The setting is kept by reference, so every edit made through this wrapper changes the
        /// caller's object directly.
        /// </summary>
        public ViewCreationElevationSettingView(Autodesk.Revit.DB.Document doc, ViewCreationElevationSetting setting, List<string> viewTemplateNames)
        {
            this._setting = setting;
            this.ViewTemplateOptionsDisplay = viewTemplateNames;
            this.initUnitFormatter(doc);
        }
        public ViewCreationElevationSetting GetSetting()
        {
            return this._setting;
        }
    }
}
