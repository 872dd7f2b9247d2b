using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Maths.Units;
using BradeLia.UI.Extensions;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace DirectShapeControl.UI.Views.GlobalSettings
{
    /// <summary>
    /// Interaction logic for GlobalHangerSettingsWindow.xaml
    /// </summary>
    public partial class GlobalHangerSettingsWindow : BIMProWindow
    {
        public GlobalHangerSettingsWindow()
        {
            // The shared resource dictionary is merged before InitializeComponent so that the
            // XAML's resource lookups can resolve while it loads.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        private void LearnMoreButton_Click(object sender, RoutedEventArgs e)
        {
            string url = "https://anchors.braterio.com/anchors/products/mechanical-anchors/cast-in-anchor-inserts/bang-itplus_bridge_bar.php";
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                };

                // UseShellExecute is required so that a URL opens in the default browser rather
                // than being treated as an executable path.
                Process.Start(startInfo);
            }
            catch (Exception) { }
        }
    }
    public class DoubleValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double distance;

            // Here, 'value' is a string, so we try to parse it to double
            if (double.TryParse(value as string, out distance))
            {
                // If the value is a valid double, return a valid result
                return ValidationResult.ValidResult;
            }
            else
            {
                // If the value isn't a valid double, return an invalid result
                return new ValidationResult(false, "Value must be a number.");
            }
        }
    }
}
