/*
 * Code-behind for the global hanger settings window. It loads shared resources before its XAML and
 * handles a learn-more button by opening a fixed product web page.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.UI.ViewModel.GlobalSettings;
using DirectShapeControl.UI.Views.GlobalSettings.Elements;
using ObroLix.BRADELIA.WPF.Controls;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using BradeLia.UI.Extensions;

namespace DirectShapeControl.UI.Views.GlobalSettings
{
    /// <summary>
    /// Логика взаимодействия для GlobalHangerSettingsWindow.xaml
    /// </summary>
    public partial class GlobalHangerSettingsWindow : BIMProWindow
    {
        public GlobalHangerSettingsWindow()
        {
            // Resources must be merged before InitializeComponent so the XAML finds them.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        private void LearnMoreButton_Click(object sender, RoutedEventArgs e)
        {
            string url = "https://anchors.braterio.com/anchors/products/mechanical-anchors/cast-in-anchor-inserts/bang-itplus_bridge_bar.php";

            try
            {
                // With UseShellExecute, the shell opens the address in whatever handler is
                // registered for web links.
                Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
            catch (Exception)
            {

            }
        }
    }
}
