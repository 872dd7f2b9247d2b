/*
 * A ribbon-style toggle button whose click flips IsChecked and refreshes the glyph and fill it
 * shows. Its appearance settings are dependency properties with defaults, while Glyph and
 * FillColor are computed from IsChecked and announced through INotifyPropertyChanged. The control
 * is its own DataContext, so its XAML binds straight to these properties. Only btnClick raises the
 * change notifications for Glyph and FillColor.
 */
using BradeLia.Logging.Analytics;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CydeVio.UserControls
{
    /// <summary>
    /// Interaction logic for RibbonToggle.xaml
    /// </summary>
    public sealed partial class RibbonToggle : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Shown through Glyph while IsChecked is false; GlyphToggled is shown once it is true.
        /// </summary>
        public static readonly DependencyProperty GlyphUntoggledProperty = DependencyProperty.Register(
            nameof(GlyphUntoggled), typeof(string), typeof(RibbonToggle), new PropertyMetadata("\uF19E"));

        public static readonly DependencyProperty TextTopProperty = DependencyProperty.Register(
            nameof(TextTop), typeof(string), typeof(RibbonToggle), new PropertyMetadata());

        public static readonly DependencyProperty TextBottomProperty = DependencyProperty.Register(
            nameof(TextBottom), typeof(string), typeof(RibbonToggle), new PropertyMetadata());

        /// <summary>
        /// Held as a string rather than a Brush and returned by FillColor when checked; its default
        /// comes from Theme.PrimaryColor.
        /// </summary>
        public static readonly DependencyProperty BackgroundToggledProperty = DependencyProperty.Register(
            nameof(BackgroundToggled), typeof(string), typeof(RibbonToggle), new PropertyMetadata(Theme.PrimaryColor));

        public static readonly DependencyProperty GlyphToggled2VisibilityProperty = DependencyProperty.Register(
            nameof(GlyphToggled2Visibility), typeof(Visibility), typeof(RibbonToggle), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty GlyphFontUntoggledProperty = DependencyProperty.Register(
            nameof(GlyphFontUntoggled), typeof(string), typeof(RibbonToggle), new PropertyMetadata(Icons.Font));

        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register(
            nameof(TextMargin), typeof(string), typeof(RibbonToggle), new PropertyMetadata("0,0,0,0"));


        public static readonly DependencyProperty GlyphToggledFontProperty = DependencyProperty.Register(
            nameof(GlyphToggledFont), typeof(string), typeof(RibbonToggle), new PropertyMetadata(Icons.Font));

        public static readonly DependencyProperty GlyphToggledFont2Property = DependencyProperty.Register(
            nameof(GlyphToggledFont2), typeof(string), typeof(RibbonToggle), new PropertyMetadata(Icons.Font));

        public static readonly DependencyProperty GlyphToggled2Property = DependencyProperty.Register(
            nameof(GlyphToggled2), typeof(string), typeof(RibbonToggle), new PropertyMetadata("\uEC11"));

        public static readonly DependencyProperty GlyphToggledProperty = DependencyProperty.Register(
            nameof(GlyphToggled), typeof(string), typeof(RibbonToggle), new PropertyMetadata("\uF19F"));

        public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register(
            nameof(ButtonBackground), typeof(Brush), typeof(RibbonToggle), new PropertyMetadata());

        /// <summary>
        /// The CLR setter of IsChecked has a side effect, but WPF bindings and direct SetValue
        /// calls change this value without running that setter.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            nameof(IsChecked), typeof(bool), typeof(RibbonToggle), new PropertyMetadata(false));


        /// <summary>
        /// DataContext is set to the control itself so the bindings in its XAML resolve against its
        /// own properties.
        /// </summary>
        public RibbonToggle()
        {
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Raises PropertyChanged for propertyName and then for each name in alsoNotify, in order;
        /// with no subscribers nothing is raised. CallerMemberName fills propertyName only when the
        /// caller leaves it out.
        /// </summary>
        internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "", params string[] alsoNotify)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                foreach (var item in alsoNotify)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(item));
                }
            }
        }


        public string GlyphUntoggled
        {
            get { return (string)GetValue(GlyphUntoggledProperty); }
            set { SetValue(GlyphUntoggledProperty, value); }
        }

        public string TextTop
        {
            get { return (string)GetValue(TextTopProperty); }
            set { SetValue(TextTopProperty, value); }
        }

        public string TextBottom
        {
            get { return (string)GetValue(TextBottomProperty); }
            set { SetValue(TextBottomProperty, value); }
        }

        /// <summary>
        /// Handlers are attached directly to the inner buttonCtrl's Click, so they receive that
        /// button as sender rather than this control.
        /// </summary>
        public event RoutedEventHandler ButtonClick
        {
            add
            {
                buttonCtrl.Click += value;
            }

            remove
            {
                buttonCtrl.Click -= value;
            }
        }


        /// <summary>
        /// Flips IsChecked through its CLR setter and then announces Glyph and FillColor; neither
        /// is a dependency property, so their bindings would not refresh otherwise.
        /// </summary>
        void btnClick(object sender, RoutedEventArgs e)
        {
            IsChecked = !IsChecked;
            NotifyPropertyChanged(nameof(Glyph), nameof(FillColor));
        }

        public string Glyph
        {
            get
            {
                if (!IsChecked)
                {
                    return GlyphUntoggled;
                }

                return GlyphToggled;
            }
        }

        /// <summary>
        /// #00FFFFFF has a zero alpha, so an unchecked toggle shows no fill.
        /// </summary>
        public string FillColor
        {
            get
            {
                if (!IsChecked)
                {
                    return "#00FFFFFF";
                }

                return BackgroundToggled;
            }
        }

        public string BackgroundToggled
        {
            get
            {
                return (string)GetValue(BackgroundToggledProperty);
            }
            set { SetValue(BackgroundToggledProperty, value); }
        }

        public Visibility GlyphToggled2Visibility
        {
            get { return (Visibility)GetValue(GlyphToggled2VisibilityProperty); }
            set { SetValue(GlyphToggled2VisibilityProperty, value); }
        }

        public string GlyphFontUntoggled
        {
            get
            {
                return (string)GetValue(GlyphFontUntoggledProperty);
            }
            set { SetValue(GlyphFontUntoggledProperty, value); }
        }

        public string TextMargin
        {
            get { return (string)GetValue(TextMarginProperty);; }
            set { SetValue(TextMarginProperty, value); }
        }

        public string GlyphToggledFont
        {
            get { return (string)GetValue(GlyphToggledFontProperty);; }
            set { SetValue(GlyphToggledFontProperty, value); }
        }

        public string GlyphToggledFont2
        {
            get { return (string)GetValue(GlyphToggledFont2Property);; }
            set { SetValue(GlyphToggledFont2Property, value); }
        }

        public string GlyphToggled2
        {
            get { return (string)GetValue(GlyphToggled2Property);; }
            set { SetValue(GlyphToggled2Property, value); }
        }

        public string GlyphToggled
        {
            get { return (string)GetValue(GlyphToggledProperty); }
            set { SetValue(GlyphToggledProperty, value); }
        }

        public Brush ButtonBackground
        {
            get { return (Brush)GetValue(ButtonBackgroundProperty); }
            set { SetValue(ButtonBackgroundProperty, value); }
        }

        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);

                // A ResultTracker labelled with TextTop and TextBottom joined (for example "Show"
                // and "All" give "ShowAll") is created and disposed at the end of the setter, on
                // every set, including one that leaves the value unchanged.
                using var tracker = new ResultTracker($"{TextTop}{TextBottom}");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        public override string ToString()
        {
            // Example: TextTop "Show" with no TextBottom gives "RibbonButton: Show", with the
            // trailing space removed by Trim.
            return $"RibbonButton: {TextTop} {TextBottom}".Trim();
        }
    }
}
