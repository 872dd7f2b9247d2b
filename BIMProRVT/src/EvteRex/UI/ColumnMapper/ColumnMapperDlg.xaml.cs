/*
 * Dialog window bound to a ColumnMapperViewModel; its button has the view model's controller save
 * that view model to extensible storage, then closes the window.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using EvteRex.DataModels.ColumnMapper;
using System.Windows;
using System.Windows.Controls;

namespace EvteRex.UI.ColumnMapper
{
    /// <summary>
    /// Interaction logic for ColumnMapperDlg.xaml
    /// </summary>
    public partial class ColumnMapperDlg : BIMProWindow
    {
        public ColumnMapperViewModel DataModel { get; set; }
        internal ColumnMapperDlg(ColumnMapperViewModel dataModel)
        {
            this.MergeBradeLiaResourceDictionary();
            // DataContext is set before InitializeComponent, so XAML bindings resolve against this
            // view model from the start.
            this.DataContext = this.DataModel = dataModel;

            InitializeComponent();
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            DataModel.Controller.SaveToExtensibleStorage(DataModel);
            Close();
        }
    }
}
