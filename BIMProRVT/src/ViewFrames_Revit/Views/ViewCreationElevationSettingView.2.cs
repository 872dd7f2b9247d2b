/*
 * Backs a data-bound settings view for one ViewCreationElevationSetting. The static lists supply
 * the text choices for placement, orientation and colour. Each display property turns a chosen
 * description back into its enum value and writes it straight into the setting object, while plain
 * flags and text pass through unchanged. Every edit lands on the instance given to the
 * constructor, so GetSetting just hands that same object back. Only the placement, colour,
 * view-template name and template-list properties raise PropertyChanged; the others write
 * silently.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.MODELS;
using ObroLix.UTILITIES;
using ObroLix.VIEWS.CONTROLS;
using ViewFrames;
using ViewFrames.Sheets;
using ViewFrames.ViewObjects;
using static ViewFrames.Sheets.SheetPositionType;
using BradeLia.Net.Extensions.Primitives;

namespace ViewFrames_Revit.Views
{
    class ViewCreationElevationSettingView : ViewCreationSettingsView, INotifyPropertyChanged
    {
        private UnitFormatter _unitFormatter;
        private List<string> _viewTemplateOptionsDisplay;
        /// <summary>
        /// The setting being edited; every property reads and writes it directly, so it must be
        /// assigned before any property is read.
        /// </summary>
        private ViewCreationElevationSetting _setting;

        /// <summary>
        /// Builds a new list on each read; the order here is the order the choices are offered, and
        /// PlacementDisplay matches each entry back to its position.
        /// </summary>
        public static List<string> SheetPositionOptionsDisplay
        {
            get
            {
                return new List<string>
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
        /// Entries must match the descriptions that OrientationDisplay compares against, or a
        /// choice falls back to BestFit.
        /// </summary>
        public static List<string> OrientationOptionsDisplay
        {
            get
            {
                return new List<string>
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

        /// <summary>
        /// Filled from the names given to the constructor; ViewTemplateNameDisplay checks the
        /// stored name against this list.
        /// </summary>
        public List<string> ViewTemplateOptionsDisplay
        {
            get => _viewTemplateOptionsDisplay;
            set
            {
                _viewTemplateOptionsDisplay = value;
                onChanged("ViewTemplateOptionsDisplay");
            }
        }

        /// <summary>
        /// Lists NoColor, ByService and BySpool only; a stored None is shown as NoColor by
        /// ColorOptionDisplay.
        /// </summary>
        public static List<string> ColorOptionsDisplay
        {
            get
            {
                return new List<string>
                {
                    ViewColorOptions.NoColor.GetDescription(),
                    ViewColorOptions.ByService.GetDescription(),
                    ViewColorOptions.BySpool.GetDescription()
                };
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so setters run before binding
        /// just store their value.
        /// </summary>
        private void onChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// ApplyViewTemplate, ShowTitle and TitleSuffix pass straight through to the setting
        /// without a change notice.
        /// </summary>
        public bool ApplyViewTemplate
        {
            get => _setting.ApplyViewTemplate;
            set => _setting.ApplyViewTemplate = value;
        }

        public string PlacementDisplay
        {
            // Shows the description of the stored position, so a Custom placement shows the bare
            // Custom description.
            get => _setting.Placement.GetDescription();
            // Compares the chosen text with each position's description in turn; text matching
            // none stores None, and a null value throws at the first Equals call.
            set
            {
                var placementValue = SheetPositionType.None;
                if(value.Equals(SheetPositionType.Bottom.GetDescription()))
                {
                    placementValue = SheetPositionType.Bottom;
                }
                else if(value.Equals(SheetPositionType.BottomLeft.GetDescription()))
                {
                    placementValue = SheetPositionType.BottomLeft;
                }
                else if (value.Equals(SheetPositionType.BottomRight.GetDescription()))
                {
                    placementValue = SheetPositionType.BottomRight;
                }
                else if (value.Equals(SheetPositionType.Center.GetDescription()))
                {
                    placementValue = SheetPositionType.Center;
                }
                else if (value.Equals(SheetPositionType.Left.GetDescription()))
                {
                    placementValue = SheetPositionType.Left;
                }
                else if (value.Equals(SheetPositionType.Right.GetDescription()))
                {
                    placementValue = SheetPositionType.Right;
                }
                else if (value.Equals(SheetPositionType.Top.GetDescription()))
                {
                    placementValue = SheetPositionType.Top;
                }
                else if (value.Equals(SheetPositionType.TopLeft.GetDescription()))
                {
                    placementValue = SheetPositionType.TopLeft;
                }
                else if (value.Equals(SheetPositionType.TopRight.GetDescription()))
                {
                    placementValue = SheetPositionType.TopRight;
                }
                else if(value.StartsWith(SheetPositionType.Custom.GetDescription()))
                {
                    placementValue = SheetPositionType.Custom;
                }
                else
                {
                    placementValue = SheetPositionType.None;
                }

                _setting.Placement = placementValue;
                onChanged("PlacementDisplay");
            }
        }

        public bool ShowTitle
        {
            get => _setting.ShowTitle;
            set => _setting.ShowTitle = value;
        }

        public string TitleSuffix
        {
            get => _setting.TitleSuffix;
            set => _setting.TitleSuffix = value;
        }

        public string ViewTemplateNameDisplay
        {
            get
            {
                // A blank name, or one not among the template options, is replaced by "<None>" and
                // written back into the setting, so reading this property can change the stored
                // name. It needs ViewTemplateOptionsDisplay to be non-null.
                if (string.IsNullOrWhiteSpace(_setting.ViewTemplateName)
                    || !ViewTemplateOptionsDisplay.Contains(_setting.ViewTemplateName))
                {
                    _setting.ViewTemplateName = "<None>";
                }
                return _setting.ViewTemplateName;
            }
            set
            {
                _setting.ViewTemplateName = value;
                onChanged("ViewTemplateNameDisplay");
            }
        }

        public string ColorOptionDisplay
        {
            get
            {
                // A stored None is rewritten to NoColor here, so merely displaying the value
                // changes the setting.
                if(_setting.ColorOption == ViewColorOptions.None)
                {
                    _setting.ColorOption = ViewColorOptions.NoColor;
                }

                return _setting.ColorOption.GetDescription();
            }
            set
            {
                // Starts at None, so text matching no description stores None, which the getter
                // then shows as NoColor. The checks are separate ifs; with distinct descriptions
                // at most one matches.
                var colorOptionValue = ViewColorOptions.None;

                if (value.Equals(ViewColorOptions.NoColor.GetDescription()))
                {
                    colorOptionValue = ViewColorOptions.NoColor;
                }
                if (value.Equals(ViewColorOptions.ByService.GetDescription()))
                {
                    colorOptionValue = ViewColorOptions.ByService;
                }
                if (value.Equals(ViewColorOptions.BySpool.GetDescription()))
                {
                    colorOptionValue = ViewColorOptions.BySpool;
                }
                _setting.ColorOption = colorOptionValue;
                onChanged("ColorOptionDisplay");
            }
        }

        /// <summary>
        /// These four flags write straight into the setting and raise no change notice.
        /// </summary>
        public bool HasContinuationTexts
        {
            get => _setting.HasContinuationTexts; 
            set => _setting.HasContinuationTexts = value; 
        }

        public bool HasDimensions
        { 
            get => _setting.HasDimensions;
            set => _setting.HasDimensions = value; 
        }

        public bool HasNodeTags
        {
            get => _setting.HasNodeTags;
            set => _setting.HasNodeTags = value;
        }

        public bool HasSizeTags
        {
            get => _setting.HasSizeTags;
            set => _setting.HasSizeTags = value;
        }

        public string OrientationDisplay
        {
            get
            {
                // Reading the orientation also checks placement: a Custom placement missing any of
                // MinX, MaxX, MinY or MaxY is reset to Right. Custom therefore survives only when
                // all four bounds are set.
                if (_setting.Placement == ViewFrames.Sheets.SheetPositionType.Custom)
                {
                    if (!_setting.MaxX.HasValue
                    || !_setting.MinX.HasValue
                    || !_setting.MaxY.HasValue
                    || !_setting.MinY.HasValue)
                    {
                        _setting.Placement = ViewFrames.Sheets.SheetPositionType.Right;
                    }
                }
                return _setting.Orientation.GetDescription();
            }
            set
            {
                // Unmatched text stores BestFit, the same default the setting's constructor uses;
                // unlike placement, this setter raises no PropertyChanged.
                var orientationOptionValue = ViewOrientationOptions.BestFit;

                if (value.Equals(ViewOrientationOptions.Back.GetDescription()))
                {
                    orientationOptionValue = ViewOrientationOptions.Back;
                }
                else if(value.Equals(ViewOrientationOptions.BestFit.GetDescription()))
                {
                    orientationOptionValue = ViewOrientationOptions.BestFit;
                }
                else if (value.Equals(ViewOrientationOptions.Front.GetDescription()))
                {
                    orientationOptionValue = ViewOrientationOptions.Front;
                }
                else if (value.Equals(ViewOrientationOptions.Left.GetDescription()))
                {
                    orientationOptionValue = ViewOrientationOptions.Left;
                }
                else if (value.Equals(ViewOrientationOptions.PerpendicularElevation.GetDescription()))
                {
                    orientationOptionValue = ViewOrientationOptions.PerpendicularElevation;
                }
                else if (value.Equals(ViewOrientationOptions.Right.GetDescription()))
                {
                    orientationOptionValue = ViewOrientationOptions.Right;
                }
                else
                {
                    orientationOptionValue = ViewOrientationOptions.BestFit;
                }
                _setting.Orientation = orientationOptionValue;
            }
        }

        public ViewCreationElevationSettingView(Document doc, ViewCreationElevationSetting setting, List<string> viewTemplateNames)
        {
            // The template list goes through its property setter, which raises PropertyChanged; no
            // handler is attached during construction, so this only stores the list.
            _setting = setting;
            ViewTemplateOptionsDisplay = viewTemplateNames;
            _unitFormatter = new UnitFormatter(doc);
        }

        public ViewCreationElevationSetting GetSetting()
        {
            // Returns the same instance passed in, already holding every edit made through the
            // properties; no copy is made.
            return _setting;
            
        }
    }
}
