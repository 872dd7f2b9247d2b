/*
 * Shows the renumber settings for editing and lets the user preview or confirm them. The window's
 * DataContext is the model's XML settings object, so bindings change it in place. Preview errors
 * are logged rather than shown, and Run and Cancel close with DialogResult true or false for the
 * caller to act on.
 */
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Logging;
using System;
using System.Windows;


namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for RunReNumberDlg.xaml
    /// </summary>
    public partial class RunReNumberDlg : BIMProWindow
    {
        public ReNumberDataModel DataModel { get; set; }
        private ReNumberSettings settings { get { return DataModel.Settings.XMLSettings; } }
        public RunReNumberDlg(ReNumberDataModel dataModel)
        {
            // This must be set before DataContext, because the settings property reads through
            // DataModel.
            DataModel = dataModel;

            this.InitializeComponent();

            this.DataContext = settings;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataModel.Preview();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to preview order in ReNumber.");
            }
        }

        private void Run_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Run_Cancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
