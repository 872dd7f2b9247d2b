/*
 * A multi-select drop-down that keeps a bound SelectedValues collection, a view model and a
 * tri-state select-all box in step. Each item checkbox adds or removes its item, and then the
 * collection is replaced so the change callback pushes it to the view model. Select-all is then
 * derived from the resulting count. Setting SelectAllChecked replaces SelectedValues with all
 * items or none. The static isUpdatingSelectAll flag lets code lower select-all without clearing
 * the selection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BradeLia.UI.Extensions;
using CydeVio.UserControls.MultiSearchComboBoxItems;
using CydeVio.UserControls.ViewModels;

namespace ObroLix.BRADELIA.WPF.Controls
{
	/// <summary>
	/// Interaction logic for MultiSearchComboBox.xaml
	/// </summary>
	public partial class MultiSearchComboBox : UserControl
	{
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource",
			typeof(List<MultiSearchComboBoxItem>), typeof(MultiSearchComboBox),
			new FrameworkPropertyMetadata(new List<MultiSearchComboBoxItem>(),
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, itemsSourceChangedCallback));

		/// <summary>
		/// The metadata default is one collection shared by every instance, which is why the
		/// constructor gives each control its own.
		/// </summary>
		public static readonly DependencyProperty SelectedValuesProperty = DependencyProperty.Register("SelectedValues",
			typeof(ObservableCollection<MultiSearchComboBoxItem>), typeof(MultiSearchComboBox),
			new FrameworkPropertyMetadata(new ObservableCollection<MultiSearchComboBoxItem>(),
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, selectedValuesChangedCallback));

		public static readonly DependencyProperty SelectAllEnabledProperty = DependencyProperty.Register("SelectAllEnabled", typeof(bool),
			typeof(MultiSearchComboBox), new PropertyMetadata(false));

		public static readonly DependencyProperty SelectAllCheckedProperty = DependencyProperty.Register("SelectAllChecked",
			typeof(bool?), typeof(MultiSearchComboBox),
			new FrameworkPropertyMetadata(false,
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectAllCheckedChanged));

		/// <summary>
		/// This flag is static, so all instances share it. The finally block resets it even if the
		/// guarded assignment throws.
		/// </summary>
		private static bool isUpdatingSelectAll = false;

		public List<MultiSearchComboBoxItem> ItemsSource
		{
			get => (List<MultiSearchComboBoxItem>)GetValue(ItemsSourceProperty);
			set => SetValue(ItemsSourceProperty, value);
		}

		public ObservableCollection<MultiSearchComboBoxItem> SelectedValues
		{
			get => (ObservableCollection<MultiSearchComboBoxItem>)GetValue(SelectedValuesProperty);
			set => SetValue(SelectedValuesProperty, value);
		}

		public bool SelectAllEnabled
		{
			get => (bool)GetValue(SelectAllEnabledProperty);
			set => SetValue(SelectAllEnabledProperty, value);
		}

		public bool? SelectAllChecked
		{
			get => (bool?)GetValue(SelectAllCheckedProperty);
			set => SetValue(SelectAllCheckedProperty, value);
		}

		public MultiSearchComboBox_ViewModel MultiSearchViewModel;

		public MultiSearchComboBox()
		{
			// The view model must exist before SetCurrentValue, because that change runs
			// selectedValuesChangedCallback, which uses it.
			MultiSearchViewModel = new MultiSearchComboBox_ViewModel();
			SetCurrentValue(SelectedValuesProperty, new ObservableCollection<MultiSearchComboBoxItem>());

			this.MergeBradeLiaResourceDictionary();

			InitializeComponent();
			// The dropDown element exists only after InitializeComponent.
			dropDown.DataContext = MultiSearchViewModel;
			Loaded += LoadedRoutedEventHandler;
		}

		private void onSelectionChange(object sender, RoutedEventArgs e)
		{
			if (sender is System.Windows.Controls.CheckBox checkbox)
			{
				var multiSearchItem = (MultiSearchComboBoxItem)(checkbox.DataContext);
				// A null IsChecked counts as checked, so only an explicit false removes the item.
				if (!(checkbox.IsChecked ?? true))
				{
					SelectedValues.Remove(multiSearchItem);
					try
					{
						// This guard makes OnSelectAllCheckedChanged return early. Lowering
						// select-all here must drop only this item, not clear the whole selection.
						isUpdatingSelectAll = true;
						SelectAllChecked = false;
					}
					finally
					{
						isUpdatingSelectAll = false;
					}
				}
				else
				{
					SelectedValues.Add(multiSearchItem);
				}

				// A new collection is assigned because setting the same instance would not change
				// the property value. Without it, the callback and two-way bindings would miss the
				// edit.
				SelectedValues = (new ObservableCollection<MultiSearchComboBoxItem>(SelectedValues.ToList()));

				// Example: with 3 items and 2 selected, checking the third gives 3 == 3. Setting
				// SelectAllChecked to true then runs OnSelectAllCheckedChanged, which rebuilds
				// SelectedValues from ItemsSource.
				if (SelectedValues.Count == ItemsSource.Count)
				{
					SelectAllChecked = true;
				}
				else if (SelectedValues.Count == 0)
				{
					// After an uncheck, this is already false from the guarded step, so no
					// callback runs.
					SelectAllChecked = false;
				}

				MultiSearchViewModel.UpdateLabelValue();
			}
		}

		void resetSelection(object sender, RoutedEventArgs e)
		{
			SelectedValues = (new ObservableCollection<MultiSearchComboBoxItem>());
			MultiSearchViewModel.ResetSelection();
		}

		private static void itemsSourceChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			var control = dependencyObject as MultiSearchComboBox;
			control.MultiSearchViewModel.UpdateItems(control.ItemsSource, control.SelectedValues);
		}

		private static void selectedValuesChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			var control = dependencyObject as MultiSearchComboBox;
			control.MultiSearchViewModel.UpdateItems(control.SelectedValues);
		}

		private static void OnSelectAllCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as MultiSearchComboBox;
			if (isUpdatingSelectAll || control == null || control.ItemsSource == null)
			{
				return;
			}

			// A null (indeterminate) value is treated like false and clears the selection.
			if (e.NewValue as bool? ?? false)
			{
				control.SelectedValues = new ObservableCollection<MultiSearchComboBoxItem>(control.ItemsSource);
				control.MultiSearchViewModel.SelectAll();
			}
			else
			{
				control.SelectedValues = new ObservableCollection<MultiSearchComboBoxItem>();
				control.MultiSearchViewModel.ResetSelection();
			}
		}

		private void LoadedRoutedEventHandler(object sender, RoutedEventArgs e)
		{
			// The count must be non-zero so that an empty ItemsSource with nothing selected is not
			// shown as all selected. A true result runs OnSelectAllCheckedChanged, which marks
			// every item in the view model.
			SelectAllChecked = (SelectedValues.Count != 0 && SelectedValues.Count == ItemsSource.Count);
			// The handler unsubscribes because Loaded can fire again when the control re-enters
			// the visual tree.
			Loaded -= LoadedRoutedEventHandler;
		}
	}
}
