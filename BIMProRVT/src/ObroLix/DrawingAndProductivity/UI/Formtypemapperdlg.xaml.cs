/*
 * Code-behind for the form type mapper dialog: it binds the data model as DataContext, re-filters
 * the fabrication part or family grid, and records how the window was closed. Whenever a search
 * box or one of the two multi-select filters changes, a new filter predicate is assigned to the
 * matching collection view. A row is shown only when it passes all three tests: the search text
 * occurs in one of its text fields, its calculated form type is selected, and its override is
 * selected. An empty selection or blank text lets every row through. The DataGrid handlers pass
 * mouse-down and cell-edit-ending events to extension methods.
 */
using Elements;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.HELPERS;
using ObroLix.BRADELIA.WPF;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Common.Enumerations;
using BradeLia.UI.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroLix.DrawingAndProductivity.UI
{
	/// <summary>
	/// Interaction logic for FormTypeMapperDlg.xaml
	/// </summary>
	public partial class FormTypeMapperDlg : BIMProWindow
	{
		internal FormTypeMapperDataModel DataModel { get; set; }
		/// <summary>
		/// Set true by Save and Close and false by Cancel just before the window closes.
		/// </summary>
		internal Boolean Save { get; set; }

		public FormTypeMapperDlg(FormTypeMapperDataModel dataModel)
		{
			DataModel = dataModel;
			// DataContext is set before InitializeComponent, so bindings created while the XAML
			// loads resolve against the model.
			DataContext = DataModel;
			InitializeComponent();
		}

		#region Event Handlers
		/// <summary>
		/// Every change rebuilds the whole predicate, so the search text and both filter selections
		/// are applied together.
		/// </summary>
		private void fabPart_txtBoxSearach_TextChanged(object sender, TextChangedEventArgs e)
		{
			filterFabParts();
		}

		private void fabPart_CalculatedFormTypeFilter_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
		{
			filterFabParts();
		}

		private void fabPart_FormTypeOverrideFilter_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
		{
			filterFabParts();
		}

		private void family_txtBoxSearach_TextChanged(object sender, TextChangedEventArgs e)
		{
			filterFamilies();
		}

		private void family_CalculatedFormTypeFilter_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
		{
			filterFamilies();
		}

		private void family_FormTypeOverrideFilter_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
		{
			filterFamilies();
		}

		private void btn_Cancel_Click(object sender, RoutedEventArgs e)
		{
			Save = false;
			Close();
		}

		private void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
		{
			Save = true;
			Close();
		}
		#endregion

		#region Filtering
		private void filterFabParts()
		{
			// Returns without filtering when DataContext is not a FormTypeMapperDataModel or has
			// no view.
			var fabPartsCollectionView = (DataContext as FormTypeMapperDataModel)?.FabPartsCollectionView;
			if (fabPartsCollectionView == null) return;

			// The text box and the model's selections are read inside the predicate, so they are
			// read for each row as it is tested; items that are not FabPartView are hidden.
			fabPartsCollectionView.Filter = x =>
			{
				if (!(x is FabPartView fabPartView)) return false;

				// The search text and the fields are both lowercased, which makes the match
				// case-insensitive; for example, "elb" matches a family name of "Elbow90".
				return passesSearchFilter(fabPartView, fabPart_txtBoxSerach.Text.ToLower())
					&& passesCalculatedFormTypeFilter(fabPartView.CalculatedFormType, DataModel.SelectedCalculatedFormTypeFilters_FabParts)
					&& passesFormTypeOverrideFilter(fabPartView.FormTypeOverride, DataModel.SelectedFormTypeOverridFilters_FabParts);
			};
		}

        private void filterFamilies()
        {
			var familyCollectionView = (DataContext as FormTypeMapperDataModel)?.FamiliesCollectionView;
			if (familyCollectionView == null) return;

            // Same three tests as filterFabParts, using the family search box and the family
            // selections.
            familyCollectionView.Filter = x =>
            {
                if (!(x is FamilyView familyView)) return false;

                return passesSearchFilter(familyView, family_txtBoxSerach.Text.ToLower())
                    && passesCalculatedFormTypeFilter(familyView.CalculatedFormType, DataModel.SelectedCalculatedFormTypeFilters_Families)
                    && passesFormTypeOverrideFilter(familyView.FormTypeOverride, DataModel.SelectedFormTypeOverridFilters_Fabmilies);
            };
        }

		private Boolean passesCalculatedFormTypeFilter(FormTypeGroup calculatedFormType, IEnumerable<FormTypeGroup> selectedFilters)
		{
			// An empty selection places no restriction; for example, with only group X selected, a
			// row whose group is Y is hidden.
			return selectedFilters.Count() == 0 || selectedFilters.Contains(calculatedFormType);
		}

		private Boolean passesFormTypeOverrideFilter(FormTypeMapOptions formTypeOverride, IEnumerable<FormTypeMapOptions> selectedFilters)
        {
			return selectedFilters.Count() == 0 || selectedFilters.Contains(formTypeOverride);
        }

		private Boolean passesSearchFilter(FabPartView fabPartView, String text)
        {
			// Blank or whitespace text passes every row; otherwise a substring of either the item
			// custom ID or the family name is enough.
			return String.IsNullOrWhiteSpace(text) ||
					(fabPartView.ItemCustomID.ToLower().Contains(text) ||
					fabPartView.FamilyName.ToLower().Contains(text));
        }

		private Boolean passesSearchFilter(FamilyView familyView, String text)
        {
			// A match in any of the three fields is enough: category, family name or type name.
			return String.IsNullOrWhiteSpace(text) ||
					(familyView.Category.ToLower().Contains(text) ||
					familyView.FamilyName.ToLower().Contains(text) ||
					familyView.Type.ToLower().Contains(text));
		}
		#endregion

		#region DataGrid Extensions
		/// <summary>
		/// The as-cast with ?. skips the call when the sender is not a DataGrid.
		/// </summary>
		private void dataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			(sender as DataGrid)?.UpdateSelectedRows_LeftMousePreviewMouseDown(e);
		}

		private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			(sender as DataGrid)?.UpdateSelectedRows_CellEditEnding(e);
		}
		#endregion
	}
}
