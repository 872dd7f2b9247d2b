/*
 * Code-behind for a window that runs anchor operations for hangers through an
 * ICalculateAnchorsDataModel. The constructor makes the model the DataContext, so XAML bindings
 * and the button handlers work against the same object, and the delete, calculate and show buttons
 * hand straight to it. Mouse, cell-edit and key events from the grid go to DataGridExtensions
 * helpers that update its selected rows.
 */
using Autodesk.Revit.DB;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Data;
using BradeLia.UI.Extensions;
using Path = System.IO.Path;

namespace ObroLix.Hangers {
  /// <summary>
  /// Interaction logic for RunCalculateAnchorsDlg.xaml
  /// </summary>
  public partial class RunCalculateAnchorsDlg : BIMProWindow {
    public DataModel.ICalculateAnchorsDataModel DataModel { get; set; } = null;


    internal RunCalculateAnchorsDlg(DataModel.ICalculateAnchorsDataModel dataModel) {
      InitializeComponent();
      DataModel = dataModel;
      DataContext = DataModel;
    }

    private void Close_Click( object sender, RoutedEventArgs e ) {
      base.Close();
    }

    private void btn_DeleteAnchors_Click( object sender, RoutedEventArgs e ) {
      DataModel.DeleteAnchors();
    }

    private void btn_CalculateAnchors_Click( object sender, RoutedEventArgs e ) {
      DataModel.CalculateAnchors();
    }

    private void btn_ShowInModel_Click( object sender, RoutedEventArgs e ) {
      DataModel.ShowInModel();
    }

    private void btn_SelectAll_Click( object sender, RoutedEventArgs e ) {
      // Toggles selection: if any anchor is unselected all become selected, otherwise all are
      // cleared; with three anchors and one unselected every Selected becomes true, and a second
      // click sets all three false.
      var newValue = DataModel.HangerAnchors.Any(x => !x.Selected);
      DataModel.HangerAnchors.ToList().ForEach(x => x.Selected = newValue);
      // Returns focus to the grid after the button takes it.
      hangerAnchors.Focus();
    }

    private void hangerAnchors_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      if (!(sender is DataGrid)) return;
      if (sender as DataGrid != null) DataGridExtensions.UpdateSelectedRows_LeftMousePreviewMouseDown(sender as DataGrid, e);
    }

    private void hangerAnchors_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {
      if (!(sender is DataGrid)) return;
      if (sender as DataGrid != null) DataGridExtensions.UpdateSelectedRows_CellEditEnding(sender as DataGrid, e);
    }

    /// <summary>
    /// Attached to cells rather than the grid, so the sender only has to be a DependencyObject.
    /// </summary>
    private void DataGridCell_KeyDown(object sender, KeyEventArgs e) {
      if (!(sender is DependencyObject)) return;
      if (sender as DependencyObject != null) DataGridExtensions.UpdateSelectedRows_KeyDown(sender as DependencyObject, e);
    }
  }
}
