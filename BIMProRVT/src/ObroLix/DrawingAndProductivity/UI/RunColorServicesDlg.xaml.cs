using ObroLix.DrawingAndProductivity.Views;
using ObroLix.HELPERS;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for RunColorServicesDlg.xaml
    /// </summary>
    public partial class RunColorServicesDlg : BIMProWindow
	{
        internal ServiceColorSettingsView View;
        internal ServiceColorSettings Settings;
        string _documentTitle;

        public RunColorServicesDlg(string documentTitle, IEnumerable<string> serviceNames)
        {
            _documentTitle = documentTitle;
            // Settings are read for this document title and these service names before the view is
            // built.
            ServiceColorSettings settings = ServiceColorSettings.GetXmlOrDefaultSettings(documentTitle, serviceNames);

            View = new ServiceColorSettingsView(settings);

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
            // This runs on every close, including Escape and the title-bar button, so edits are
            // saved whether or not OK was pressed.
            ServiceColorSettings serviceColorSettings = View.GetSettings();

			// The empty title gives the user-wide file and the document title gives this model's
			// file, so both receive the same settings.
			serviceColorSettings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.ColorServicesSettings, string.Empty));
			serviceColorSettings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.ColorServicesSettings, _documentTitle));

			// Assigned only after both writes complete; if either throws, Settings keeps its
			// earlier value.
			this.Settings = serviceColorSettings;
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
