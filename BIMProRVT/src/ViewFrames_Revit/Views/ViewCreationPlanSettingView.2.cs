/*
 * Adapts a ViewCreationPlanSetting to a settings form. Static lists give the descriptions shown
 * for placement, orientation and colour, and the *Display properties convert a picked description
 * back to the enum or name stored on the wrapped setting. All edits go directly into the setting
 * object passed to the constructor, and GetSetting hands back that same object. Setters that
 * translate text, and the template list setter, raise PropertyChanged, while the bool and suffix
 * pass-throughs do not. Getters for placement, template name and colour may rewrite the stored
 * value with a fallback before returning it.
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
    internal class ViewCreationPlanSettingView : ViewCreationSettingsView, INotifyPropertyChanged
    {
        /// <summary>
        /// A new list is built on each read, in display order. Each entry is a value the
        /// PlacementDisplay setter recognises, with Custom matched by prefix.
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
        /// Only four orientations are offered for plans; the compass directions listed by the
        /// isometric view are not available here.
        /// </summary>
        public static List<String> OrientationOptionsDisplay
        {
            get
            {
                return new List<string>()
                    {
                        ViewOrientationOptions.Default.GetDescription(),
                        ViewOrientationOptions.BestFit.GetDescription(),
                        ViewOrientationOptions.HorizontalOnSheet.GetDescription(),
                        ViewOrientationOptions.VerticalOnSheet.GetDescription()
                    };
            }
        }

        private ObroLix.HELPERS.UnitFormatter _unitFormatter;
        private List<String> _viewTemplateOptionsDisplay;
        /// <summary>
        /// Must be non-null before ViewTemplateNameDisplay is read, because that getter calls
        /// Contains on this list; the constructor assigns it.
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
        private ViewCreationPlanSetting _setting;

        /// <summary>
        /// Offers NoColor, ByService and BySpool only; a stored None is shown as NoColor by
        /// ColorOptionDisplay.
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



        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies bound controls and does nothing without a subscriber. The string passed in must
        /// match the property name exactly.
        /// </summary>
        private void onChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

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
                // Custom is kept only when MaxX, MinX, MaxY and MinY all have values. Otherwise
                // the setting is rewritten to Center during the read, with no notification; the
                // isometric view uses Left at this point.
                if (_setting.Placement == SheetPositionType.Custom)
                {
                    if (!_setting.MaxX.HasValue || !_setting.MinX.HasValue || !_setting.MaxY.HasValue || !_setting.MinY.HasValue)
                    {
                        _setting.Placement = SheetPositionType.Center;
                    }
                }
                return _setting.Placement.GetDescription();
            }
            set
            {
                // Fixed positions are matched by exact description and Custom by prefix, so extra
                // trailing text still selects Custom. Anything else, None's description included,
                // stores None, and a null value throws at the first Equals.
                SheetPositionType sel = SheetPositionType.None;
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
                    sel = SheetPositionType.Custom;
                }
                else
                {
                    sel = SheetPositionType.None;
                }
                // Store, then notify, so a control that re-reads PlacementDisplay sees the result
                // after the Custom bounds check. Picking Custom with missing bounds therefore
                // reads back as Center.
                _setting.Placement = sel;
                onChanged("PlacementDisplay");
            }
        }

        public string OrientationDisplay
        {
            get
            {
                // No fallback is applied on read: the stored orientation's description is returned
                // as is.
                return _setting.Orientation.GetDescription();
            }
            set
            {
                // SE is both the starting value and the else result, so text matching none of the
                // four plan descriptions stores SE.
                ViewOrientationOptions sel = ViewOrientationOptions.SE;
                if (value.Equals(ViewOrientationOptions.Default.GetDescription()))
                {
                    sel = ViewOrientationOptions.Default;
                }
                else if (value.Equals(ViewOrientationOptions.BestFit.GetDescription()))
                {
                    sel = ViewOrientationOptions.BestFit;
                }
                else if (value.Equals(ViewOrientationOptions.HorizontalOnSheet.GetDescription()))
                {
                    sel = ViewOrientationOptions.HorizontalOnSheet;
                }
                else if (value.Equals(ViewOrientationOptions.VerticalOnSheet.GetDescription()))
                {
                    sel = ViewOrientationOptions.VerticalOnSheet;
                }
                else
                {
                    sel = ViewOrientationOptions.SE;
                }
                _setting.Orientation = sel;
                onChanged("OrientationDisplay");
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
                // An empty, whitespace or unlisted name is overwritten with "<None>", using
                // List.Contains, which is exact and case-sensitive. For example, "plan" against
                // options {"<None>", "Plan"} reads back as "<None>".
                if (String.IsNullOrWhiteSpace(_setting.ViewTemplateName) || !ViewTemplateOptionsDisplay.Contains(_setting.ViewTemplateName))
                {
                    _setting.ViewTemplateName = "<None>";
                }
                return _setting.ViewTemplateName;
            }
            set
            {
                // Any text is accepted here; it is checked against the options only on the next
                // read of the getter.
                _setting.ViewTemplateName = value;
                onChanged("ViewTemplateNameDisplay");
            }
        }


        public String ColorOptionDisplay
        {
            get
            {
                // A stored None is repaired to NoColor on read, with no notification.
                if (_setting.ColorOption == ViewFrames.ViewColorOptions.None)
                {
                    _setting.ColorOption = ViewFrames.ViewColorOptions.NoColor;
                }

                return _setting.ColorOption.GetDescription();
            }
            set
            {
                // The three tests are separate ifs. Text matching none of the descriptions stores
                // None, and the getter then reports NoColor.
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
        /// Like the other flags that follow, this is a plain pass-through to the setting that
        /// raises no PropertyChanged.
        /// </summary>
        public bool HasColumnDimensions
        {
            get
            {
                return _setting.HasColumnDimensions;
            }
            set
            {
                _setting.HasColumnDimensions = value;
            }
        }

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

        /// <summary>
        /// Exposed under the singular name HasNorthArrow but reads and writes the setting's
        /// HasNorthArrows, so a binding must use this singular name.
        /// </summary>
        public bool HasNorthArrow
        {
            get
            {
                return _setting.HasNorthArrows;
            }
            set
            {
                _setting.HasNorthArrows = value;
            }
        }

        public bool HasSizeTags
        {
            get
            {
                return _setting.HasSizeTags;
            }
            set
            {
                _setting.HasSizeTags = value;
            }
        }

        /// <summary>
        /// Stores the caller's setting by reference, so edits apply to it directly. The template
        /// list assignment raises PropertyChanged before any handler can be attached, and doc only
        /// builds the unit formatter.
        /// </summary>
        public ViewCreationPlanSettingView(Document doc, ViewCreationPlanSetting setting, List<String> viewTemplateNames)
        {
            _setting = setting;
            ViewTemplateOptionsDisplay = viewTemplateNames;
            _unitFormatter = new UnitFormatter(doc);
        }

        /// <summary>
        /// Returns the constructor's instance, holding every edit made through this view's
        /// properties.
        /// </summary>
        public ViewCreationPlanSetting GetSetting()
        {
            return _setting;
        }
    }
}
