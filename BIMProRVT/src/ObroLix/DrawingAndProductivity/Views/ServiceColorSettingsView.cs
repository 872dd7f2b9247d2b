/*
 * Adapts service and spool color settings for data binding in a list view.
 * ServiceColorSettingsView wraps each visible ServiceColorSetting in a ServiceColorSettingView,
 * and SpoolColorSettingsView wraps every SpoolColorSetting in a SpoolColorSettingView. Both keep
 * the original settings object and hand it back through GetSettings. Row views write edits
 * straight into the wrapped setting, so the object from GetSettings already holds the changes when
 * it is saved. ServiceColorSettingView parses the text of its color and transparency fields and
 * raises PropertyChanged so bound controls refresh, including the derived HexCode and Brush.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using BradeLia.Common.Interfaces;
using WinForms = System.Windows.Forms;
using WpfMedia = System.Windows.Media;

namespace ObroLix.DrawingAndProductivity.Views
{
    internal class ServiceColorSettingsView
    {
        private ServiceColorSettings _settings;
        public ObservableCollection<ServiceColorSettingView> SettingViews { get; set; }

        /// <summary>
        /// Chains to the parameterless constructor so SettingViews exists before the loop. Hidden
        /// settings, such as those GetXmlOrDefaultSettings marks for services missing from the
        /// document, get no row. They stay in _settings, so GetSettings still returns them.
        /// </summary>
        public ServiceColorSettingsView(ServiceColorSettings serviceColorSettings)
            : this()
        {
            _settings = serviceColorSettings;
            foreach (var _setting in _settings.Settings)
            {
                if (_setting.IsVisible)
                {
                    var _sv = new ServiceColorSettingView(_setting);
                    if (_sv != null)
                    {
                        this.SettingViews.Add(_sv);
                    }
                }
            }
        }

        public ServiceColorSettingsView()
        {
            SettingViews = new ObservableCollection<ServiceColorSettingView>();
        }

        /// <summary>
        /// Returns the same object passed in, not a copy, so edits made through the row views are
        /// already in it. It is null when built with the parameterless constructor.
        /// </summary>
        public ServiceColorSettings GetSettings()
        {
            return _settings;
        }
    }

    internal class ServiceColorSettingView : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call onChanged()
        /// without naming themselves. Nothing is raised while no handler is attached.
        /// </summary>
        void onChanged([CallerMemberName] string prop = "") { if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop)); }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Holds the wrapped ServiceColorSetting under the name SpoolColorSetting. The properties
        /// below read and write through it.
        /// </summary>
        internal ServiceColorSetting SpoolColorSetting { get; private set; }

        public string ServiceName
        {
            get
            {
                if (SpoolColorSetting == null || SpoolColorSetting.ServiceName == null) return string.Empty;
                else return SpoolColorSetting.ServiceName.ToString();

            }
            set
            {
                if (SpoolColorSetting == null) return;
                SpoolColorSetting.ServiceName = value;
                onChanged();
            }
        }
        public string R
        {
            get
            {
                if (SpoolColorSetting == null) return 0.ToString();
                return SpoolColorSetting.R.ToString();
            }
            set
            {
                if (SpoolColorSetting == null) return;
                int _temp;
                // Text that is not an integer, or an integer outside 0 to 255, is stored as 0:
                // "128" stores 128, while "300" and "abc" both store 0. HexCode and Brush are
                // raised too, because both are computed from R, G and B.
                if (int.TryParse(value, out _temp))
                {
                    if (_temp < 0 || _temp > 255)
                    {
                        _temp = 0;
                    }
                    SpoolColorSetting.R = _temp;
                }
                else
                {
                    SpoolColorSetting.R = 0;
                }

                onChanged("HexCode");
                onChanged("Brush");
                onChanged();
            }
        }
        public string G
        {
            get
            {
                if (SpoolColorSetting == null) return 0.ToString();
                return SpoolColorSetting.G.ToString();
            }
            set
            {
                if (SpoolColorSetting == null) return;
                int _temp;
                // Same parsing and range rule as R, applied to green.
                if (int.TryParse(value, out _temp))
                {
                    if (_temp < 0 || _temp > 255)
                    {
                        _temp = 0;
                    }
                    SpoolColorSetting.G = _temp;
                }
                else
                {
                    SpoolColorSetting.G = 0;
                }
                onChanged("HexCode");
                onChanged("Brush");
                onChanged();
            }
        }
        public string B
        {
            get
            {
                if (SpoolColorSetting == null) return 0.ToString();
                return SpoolColorSetting.B.ToString();
            }
            set
            {
                if (SpoolColorSetting == null) return;
                int _temp;
                // Same parsing and range rule as R, applied to blue.
                if (int.TryParse(value, out _temp))
                {
                    if (_temp < 0 || _temp > 255)
                    {
                        _temp = 0;
                    }
                    SpoolColorSetting.B = _temp;
                }
                else
                {
                    SpoolColorSetting.B = 0;
                }
                onChanged("HexCode");
                onChanged("Brush");
                onChanged();
            }
        }
        public string HexCode
        {
            get
            {
                // System.Drawing gives a color built from components a Name of its ARGB value in
                // lowercase hex with no leading '#'. For example, R=0, G=0, B=255 yields
                // "ff0000ff". FromArgb throws if a component lies outside 0 to 255.
                return Color.FromArgb(SpoolColorSetting.R, SpoolColorSetting.G, SpoolColorSetting.B).Name;
            }
        }
        public WpfMedia.Brush Brush
        {
            get
            {
                // A new brush is created on every read, with alpha fixed at 255 so the swatch is
                // always opaque.
                return new WpfMedia.SolidColorBrush(WpfMedia.Color.FromArgb(255,
                    (byte)SpoolColorSetting.R, (byte)SpoolColorSetting.G, (byte)SpoolColorSetting.B));
            }
        }
        public bool ColorLines
        {
            get
            {
                if (SpoolColorSetting == null) return false;
                return SpoolColorSetting.ColorLines;
            }
            set
            {
                if (SpoolColorSetting == null) return;
                SpoolColorSetting.ColorLines = value;
                onChanged();
            }
        }
        public bool ColorSurfaces
        {
            get
            {
                if (SpoolColorSetting == null) return false;
                return SpoolColorSetting.ColorSurfaces;
            }
            set
            {
                if (SpoolColorSetting == null) return;
                SpoolColorSetting.ColorSurfaces = value;
                onChanged();
            }
        }
        public string SurfaceTransparencyPercent
        {
            get
            {
                if (SpoolColorSetting == null) return (-1).ToString();
                return SpoolColorSetting.SurfaceTransparencyPercent.ToString();
            }
            set
            {
                if (SpoolColorSetting == null) return;
                int _transp;
                // Any integer is stored as parsed, without the 0 to 255 reset used for the color
                // fields. Text that is not an integer stores -1, and the getter also reports -1
                // when there is no wrapped setting.
                if (int.TryParse(value, out _transp))
                {
                    SpoolColorSetting.SurfaceTransparencyPercent = _transp;
                }
                else
                {
                    SpoolColorSetting.SurfaceTransparencyPercent = -1;
                }

                onChanged();
            }
        }
        public string ColorName
        {
            get
            {
                if (SpoolColorSetting == null || SpoolColorSetting.ColorName == null) return string.Empty;
                else return SpoolColorSetting.ColorName.ToString();

            }
            set
            {
                if (SpoolColorSetting == null) return;
                SpoolColorSetting.ColorName = value;
                onChanged();
            }
        }
        public bool IsChecked
        {
            get
            {
                if (SpoolColorSetting == null) return false;
                return SpoolColorSetting.IsChecked;
            }
            set
            {
                if (SpoolColorSetting == null) return;
                SpoolColorSetting.IsChecked = value;
                onChanged();
            }
        }
        public bool IsVisible
        {
            get
            {
                if (SpoolColorSetting == null) return false;
                return SpoolColorSetting.IsVisible;
            }
            set
            {
                if (SpoolColorSetting == null) return;
                SpoolColorSetting.IsVisible = value;
                onChanged();
            }
        }

        public ServiceColorSettingView(ServiceColorSetting spoolColorSetting)
        {
            // Keeps a reference, not a copy, so every setter changes the caller's setting
            // directly.
            SpoolColorSetting = spoolColorSetting;
        }
    }

    internal class SpoolColorSettingsView
    {
        private SpoolColorSettings _settings;
        public ObservableCollection<SpoolColorSettingView> SettingViews { get; set; }

        /// <summary>
        /// Unlike the service view, every setting gets a row, with no visibility filter.
        /// </summary>
        public SpoolColorSettingsView(SpoolColorSettings spoolColorSettings)
            : this()
        {
            _settings = spoolColorSettings;
            foreach (var _setting in _settings.Settings)
            {
                var _sv = new SpoolColorSettingView(_setting);
                if (_sv != null)
                {
                    this.SettingViews.Add(_sv);
                }
            }
        }

        public SpoolColorSettingsView()
        {
            SettingViews = new ObservableCollection<SpoolColorSettingView>();
        }

        /// <summary>
        /// Returns the object given to the constructor, including any edits made through the rows.
        /// </summary>
        public SpoolColorSettings GetSettings()
        {
            return _settings;
        }
    }

}
