using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using ObroLix.BRADELIA.WPF.Controls;

namespace ObroLix.FieldPoints.UI
{
    /// <summary>
    /// Lists the points to convert, each ticked through its Selection, and the family to convert
    /// them to. OK hands back the ticked points and the chosen conversion.
    /// </summary>
    public partial class RunPointConvertingDlg : BIMProWindow
    {
        private List<FieldPoint> _points;

        internal List<FieldPoint> SelectedPoints { get; private set; } = new List<FieldPoint>();

        internal ConversionType ConversionType { get; private set; } = ConversionType.None;

        internal RunPointConvertingDlg(Document doc, List<FieldPoint> points)
        {
            _points = points;

            InitializeComponent();

            cmbConversionType.ItemsSource = Enum.GetValues(typeof(ConversionType)).Cast<ConversionType>().Where(p => p != ConversionType.None).ToList();
            cmbConversionType.SelectedIndex = 0;
            dgPoints.ItemsSource = _points;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            dgPoints.CommitEdit();
            SelectedPoints = _points.Where(p => p.Selection).ToList();
            ConversionType = cmbConversionType.SelectedItem is ConversionType type ? type : ConversionType.None;
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
