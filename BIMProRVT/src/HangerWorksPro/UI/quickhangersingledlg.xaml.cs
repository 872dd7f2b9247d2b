/*
 * Dialog for single quick hanger settings, bound to the view model it is given. Its buttons set
 * result flags and close: save-and-close sets Save, and save-and-place sets both Save and
 * PlaceHangers.
 */
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;

namespace HangerWorksPro.UI
{
    public partial class QuickHangerSingleDlg:BIMProWindow
    {
        #region Properties
        /// <summary>
        /// Both flags stay false when the window closes without either button, and the caller reads
        /// them after the window closes.
        /// </summary>
        public bool Save { get; private set; }
        public bool PlaceHangers { get; private set; }
        #endregion Properties

        #region Constructor
        public QuickHangerSingleDlg(ViewModels.QuickHangerSingle_ViewModel quickHangerSingle_ViewModel)
        {
            DataContext = quickHangerSingle_ViewModel;
            InitializeComponent();
        }
        #endregion Constructor

        #region Events
        public void btn_SaveAndClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Save = true;
            Close();
        }
        public void btn_SaveAndPlace_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Save = true;
            PlaceHangers = true;
            Close();
        }
        #endregion Events
    }
}
