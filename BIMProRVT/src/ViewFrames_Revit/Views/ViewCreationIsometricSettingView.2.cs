/*
 * Wraps a ViewCreationIsometricSetting for a settings form. Static lists supply the descriptions a
 * user picks from, and each *Display property converts between a chosen description and the enum
 * or name stored on the wrapped setting. Every read and write goes straight to the one setting
 * object given to the constructor, so GetSetting returns that same edited instance rather than a
 * copy. Setters for placement, template name, colour, orientation and the template list raise
 * PropertyChanged, while the plain bool and suffix pass-throughs do not. Some getters also repair
 * the stored value before returning it, writing a fallback into the setting without raising a
 * change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ObroLix.HELPERS;
using BradeLia.Net.Extensions.Primitives;
using Autodesk.Revit.DB;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Views
{
    internal class ViewCreationIsometricSettingView : ViewCreationSettingsView, INotifyPropertyChanged
    {
        /// <summary>
        /// Built fresh on every read, so a caller that alters the returned list changes nothing
        /// shared. The order here is the order shown, and each entry is a string that the
        /// PlacementDisplay setter matches against.
        /// </summary>
        public static List<String> SheetPositionOptionsDisplay
        {
            get
            {
                return new List<string>()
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
                        SheetPositionType.Custom.GetDescription()
                    };
            }
        }

        /// <summary>
        /// Ten orientations, each a description the OrientationDisplay setter recognises; a new
        /// list is made on each read.
        /// </summary>
        public static List<String> OrientationOptionsDisplay
        {
            get
            {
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

        /// <summary>
        /// Only three colour choices are offered and ViewColorOptions.None is left out, because
        /// ColorOptionDisplay turns a stored None into NoColor on read.
        /// </summary>
        public static List<String> ColorOptionsDisplay
        {
            get
            {
                return new List<string>()
                    {
                        ViewFrames.ViewColorOptions.NoColor.GetDescription(),
                        ViewFrames.ViewColorOptions.ByService.GetDescription(),
                        ViewFrames.ViewColorOptions.BySpool.GetDescription()
                    };
            }
        }


        private ObroLix.HELPERS.UnitFormatter _unitFormatter;
        private List<String> _viewTemplateOptionsDisplay;
        /// <summary>
        /// Names offered for the template picker. The ViewTemplateNameDisplay getter checks the
        /// stored name against this list, so the list must be assigned before that getter runs,
        /// which the constructor does.
        /// </summary>
        public List<String> ViewTemplateOptionsDisplay
        {
            get
            {
                return _viewTemplateOptionsDisplay;
            }
            set
            {
                _viewTemplateOptionsDisplay = value;
                onChanged("ViewTemplateOptionsDisplay");
            }
        }
        private ViewCreationIsometricSetting _setting;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property and does nothing when no handler is
        /// attached. The string passed in must match the property name exactly for a binding to
        /// refresh.
        /// </summary>
        private void onChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Writes straight to the setting and raises no change notification, as do ShowTitle,
        /// TitleSuffix and the Has* flags below.
        /// </summary>
        public bool ApplyViewTemplate
        {
            get
            {
                return _setting.ApplyViewTemplate;
            }
            set
            {
                _setting.ApplyViewTemplate = value;
            }
        }

        public String PlacementDisplay
        {
            get
            {
                // Custom placement is kept only when all four bounds are present. If any of MaxX,
                // MinX, MaxY or MinY lacks a value, the stored placement is overwritten with Left,
                // so reading this property can change the setting, and no PropertyChanged is
                // raised for that change.
                if (_setting.Placement == SheetPositionType.Custom)
                {
                    if (!_setting.MaxX.HasValue || !_setting.MinX.HasValue || !_setting.MaxY.HasValue || !_setting.MinY.HasValue)
                    {
                        _setting.Placement = SheetPositionType.Left;
                    }
                }
                return _setting.Placement.GetDescription();
            }
            set
            {
                SheetPositionType sel = SheetPositionType.None;
                // Each fixed position is matched by exact description, tried in this order. A null
                // value throws at this first Equals call, and text matching none of them, None's
                // own description included, ends as None.
                if (value.Equals(SheetPositionType.Bottom.GetDescription()))
                {
                    sel = SheetPositionType.Bottom;
                }
                else if (value.Equals(SheetPositionType.BottomLeft.GetDescription()))
                {
                    sel = SheetPositionType.BottomLeft;
                }
                else if (value.Equals(SheetPositionType.BottomRight.GetDescription()))
                {
                    sel = SheetPositionType.BottomRight;
                }
                else if (value.Equals(SheetPositionType.Center.GetDescription()))
                {
                    sel = SheetPositionType.Center;
                }
                else if (value.Equals(SheetPositionType.Left.GetDescription()))
                {
                    sel = SheetPositionType.Left;
                }
                else if (value.Equals(SheetPositionType.Right.GetDescription()))
                {
                    sel = SheetPositionType.Right;
                }
                else if (value.Equals(SheetPositionType.Top.GetDescription()))
                {
                    sel = SheetPositionType.Top;
                }
                else if (value.Equals(SheetPositionType.TopLeft.GetDescription()))
                {
                    sel = SheetPositionType.TopLeft;
                }
                else if (value.Equals(SheetPositionType.TopRight.GetDescription()))
                {
                    sel = SheetPositionType.TopRight;
                }
                else if (value.StartsWith(SheetPositionType.Custom.GetDescription()))
                {
                    // Custom is matched by prefix rather than equality, so a display string that
                    // starts with Custom's description and carries extra text after it still
                    // selects Custom; no bounds are set here.
                    sel = SheetPositionType.Custom;
                }
                else
                {
                    sel = SheetPositionType.None;
                }
                // The setting is written before notifying, so a bound control that re-reads
                // PlacementDisplay passes through the getter's bounds check. For example, choosing
                // Custom with MinY unset reads back as Left.
                _setting.Placement = sel;
                onChanged("PlacementDisplay");
            }
        }

        public bool ShowTitle
        {
            get
            {
                return _setting.ShowTitle;
            }
            set
            {
                _setting.ShowTitle = value;
            }
        }

        public string TitleSuffix
        {
            get
            {
                return _setting.TitleSuffix;
            }
            set
            {
                _setting.TitleSuffix = value;
            }
        }

        public string ViewTemplateNameDisplay
        {
            get
            {
                // A blank name, or one not found in ViewTemplateOptionsDisplay by List.Contains
                // (exact and case-sensitive), is replaced in the setting by "<None>". For example,
                // a stored "Iso A" with options {"<None>", "Iso B"} reads back as "<None>" and
                // stays that way.
                if (String.IsNullOrWhiteSpace(_setting.ViewTemplateName) || !ViewTemplateOptionsDisplay.Contains(_setting.ViewTemplateName))
                {
                    _setting.ViewTemplateName = "<None>";
                }
                return _setting.ViewTemplateName;
            }
            set
            {
                // Any text is stored as given; it is checked against the options only on the next
                // read of the getter.
                _setting.ViewTemplateName = value;
                onChanged("ViewTemplateNameDisplay");
            }
        }

        public String ColorOptionDisplay
        {
            get
            {
                // A stored None is promoted to NoColor on read and written back into the setting
                // without a notification.
                if (_setting.ColorOption == ViewFrames.ViewColorOptions.None)
                {
                    _setting.ColorOption = ViewFrames.ViewColorOptions.NoColor;
                }

                return _setting.ColorOption.GetDescription();
            }
            set
            {
                // Text matching none of the three descriptions leaves None stored, which the
                // getter then reads back as NoColor.
                ViewFrames.ViewColorOptions sel = ViewFrames.ViewColorOptions.None;
                if (value.Equals(ViewFrames.ViewColorOptions.NoColor.GetDescription()))
                {
                    sel = ViewFrames.ViewColorOptions.NoColor;
                }
                if (value.Equals(ViewFrames.ViewColorOptions.ByService.GetDescription()))
                {
                    sel = ViewFrames.ViewColorOptions.ByService;
                }
                if (value.Equals(ViewFrames.ViewColorOptions.BySpool.GetDescription()))
                {
                    sel = ViewFrames.ViewColorOptions.BySpool;
                }
                _setting.ColorOption = sel;
                onChanged("ColorOptionDisplay");
            }
        }

        /// <summary>
        /// Continuation texts, dimensions and node tags are the only annotation flags exposed for
        /// isometric views; the plan view adds column dimensions, north arrows and size tags.
        /// </summary>
        public bool HasContinuationTexts
        {
            get
            {
                return _setting.HasContinuationTexts;
            }
            set
            {
                _setting.HasContinuationTexts = value;
            }
        }

        public bool HasDimensions
        {
            get
            {
                return _setting.HasDimensions;
            }
            set
            {
                _setting.HasDimensions = value;
            }
        }

        public bool HasNodeTags
        {
            get
            {
                return _setting.HasNodeTags;
            }
            set
            {
                _setting.HasNodeTags = value;
            }
        }

        public string OrientationDisplay
        {
            get
            {
                // Returns the stored orientation's description as is; unlike placement and colour,
                // no fallback is applied on read.
                return _setting.Orientation.GetDescription();
            }
            set
            {
                // SE is both the starting value and the else result, so any text not matching one
                // of the ten descriptions stores SE.
                ViewOrientationOptions sel = ViewOrientationOptions.SE;
                if (value.Equals(ViewOrientationOptions.E.GetDescription()))
                {
                    sel = ViewOrientationOptions.E;
                }
                else if (value.Equals(ViewOrientationOptions.N.GetDescription()))
                {
                    sel = ViewOrientationOptions.N;
                }
                else if (value.Equals(ViewOrientationOptions.NE.GetDescription()))
                {
                    sel = ViewOrientationOptions.NE;
                }
                else if (value.Equals(ViewOrientationOptions.NW.GetDescription()))
                {
                    sel = ViewOrientationOptions.NW;
                }
                else if (value.Equals(ViewOrientationOptions.S.GetDescription()))
                {
                    sel = ViewOrientationOptions.S;
                }
                else if (value.Equals(ViewOrientationOptions.SE.GetDescription()))
                {
                    sel = ViewOrientationOptions.SE;
                }
                else if (value.Equals(ViewOrientationOptions.SW.GetDescription()))
                {
                    sel = ViewOrientationOptions.SW;
                }
                else if (value.Equals(ViewOrientationOptions.W.GetDescription()))
                {
                    sel = ViewOrientationOptions.W;
                }
                else if (value.Equals(ViewOrientationOptions.BestFit.GetDescription()))
                {
                    sel = ViewOrientationOptions.BestFit;
                }
                else if (value.Equals(ViewOrientationOptions.PerpendicularElevation.GetDescription()))
                {
                    sel = ViewOrientationOptions.PerpendicularElevation;
                }
                else
                {
                    sel = ViewOrientationOptions.SE;
                }
                _setting.Orientation = sel;
                onChanged("OrientationDisplay");
            }
        }

        /// <summary>
        /// Keeps a reference to the caller's setting rather than a copy, so every property edit
        /// lands on that object. The template list is assigned through its property, which raises
        /// PropertyChanged, but no handler can be attached yet at this point. doc is used only to
        /// build the unit formatter.
        /// </summary>
        public ViewCreationIsometricSettingView(Document doc, ViewCreationIsometricSetting setting, List<String> viewTemplateNames)
        {
            _setting = setting;
            ViewTemplateOptionsDisplay = viewTemplateNames;
            _unitFormatter = new UnitFormatter(doc);
        }

        /// <summary>
        /// Returns the same instance passed to the constructor, carrying every edit made through
        /// this view.
        /// </summary>
        internal ViewCreationIsometricSetting GetSetting()
        {
            return _setting;
        }
    }
}
