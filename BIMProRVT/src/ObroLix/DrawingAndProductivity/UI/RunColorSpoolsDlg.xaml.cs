using ObroLix.DrawingAndProductivity.Views;
using ObroLix.HELPERS;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for RunColorSpoolsDlg.xaml
    /// </summary>
    public partial class RunColorSpoolsDlg : BIMProWindow
	{
        internal SpoolColorSettingsView View;
        internal SpoolColorSettings Settings;
        string _documentTitle;

        internal RunColorSpoolsDlg(string documentTitle)
        {
            _documentTitle = documentTitle;
            // Settings are read for this document title before the view is built.
            SpoolColorSettings settings = SpoolColorSettings.GetXmlOrDefaultSettings(documentTitle);

            View = new SpoolColorSettingsView(settings);

            this.InitializeComponent();
            // The grid binds SettingViews on View through this DataContext.
            this.DataContext = View;
        }

		#region Event Handlers
		/// <summary>
		/// Key events.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void Window_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				// Return takes the same path as OK. Escape closes without setting DialogResult, so
				// ShowDialog returns false.
				case Key.Return:
					ok_Click(sender, e);
					break;

				case Key.Escape:
					Close();
					break;
			}
		}

		/// <summary>
		/// Click event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ok_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			Close();
		}

		/// <summary>
		/// Window Closing event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void Window_Closing(object sender, CancelEventArgs e)
		{
			// This runs on every close, including Escape, so edits are saved whether or not OK was
			// pressed.
			SpoolColorSettings spoolColorSettings = View.GetSettings();

			// The empty title gives the user-wide file and the document title gives this model's
			// file.
			spoolColorSettings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.ColorSpoolsSettings, string.Empty));
			spoolColorSettings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.ColorSpoolsSettings, _documentTitle));

			// Assigned only after both writes complete; if either throws, Settings keeps its
			// earlier value.
			this.Settings = spoolColorSettings;
		}

		/// <summary>
		/// DataGrid cell edit event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void spoolColors_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DataGrid dg = sender as DataGrid;
			if (!(sender is DataGrid))
			{
				return;
			}

			dg.UpdateSelectedRows_LeftMousePreviewMouseDown(e);
		}

		/// <summary>
		/// DataGrid cell edit event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void spoolColors_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			DataGrid dg = sender as DataGrid;
			if (!(sender is DataGrid))
			{
				return;
			}

			dg.UpdateSelectedRows_CellEditEnding(e);
		}

		/// <summary>
		/// DataGrid cell event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataGridCell_KeyDown(object sender, KeyEventArgs e)
		{
			DataGridCell dg = sender as DataGridCell;
			if (!(sender is DataGridCell))
			{
				return;
			}

			dg.UpdateSelectedRows_KeyDown(e);
		}
		#endregion
	}
}
