/*
 * Shows a ribbon options bar bound to a CustomOptionBarSetting while work runs. Its Finish and
 * Cancel buttons hide the bar and may raise the setting's external events.
 */
using ObroLix.HELPERS;
using Legacy_RevitUI.DataModels.DrawingAndProductivity;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for CustomOptionBar.xaml
    /// </summary>
    public sealed partial class CustomOptionBar : StackPanel
    {
        private CustomOptionBarSetting Settings { get; set; }

        internal CustomOptionBar(CustomOptionBarSetting settings = null)
        {
            Settings = settings;
            DataContext = Settings;
            InitializeComponent();
        }

        /// <summary>
        /// Runs func synchronously between showing and hiding the bar, so the bar stays up for the
        /// length of the call and its result is returned unchanged; barText and barMessage are
        /// wrapped in a new setting.
        /// </summary>
        public static TOut Show<TOut>(Func<TOut> func, string barText, string barMessage)
        {
            RibbonController.ShowOptionsBar(new CustomOptionBar(new CustomOptionBarSetting(barText, barMessage)), true);

            var result = func();

            RibbonController.HideOptionsBar();


            return result;
        }

        public static TOut Show<TOut>(Func<TOut> func, CustomOptionBarSetting settings)
        {
            RibbonController.ShowOptionsBar(new CustomOptionBar(settings), true);

            var result = func();

            RibbonController.HideOptionsBar();

            return result;
        }

        /// <summary>
        /// The bar is hidden first; the finish event is raised only when IsEventRaisable is false,
        /// and skipped when no event is set.
        /// </summary>
        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            RibbonController.HideOptionsBar();

            if (!Settings.IsEventRaisable)
                Settings.ExternalEvent?.Raise();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            RibbonController.HideOptionsBar();
            if (!Settings.IsEventRaisable)
                Settings.CancelExternalEvent?.Raise();
        }
    }
}
