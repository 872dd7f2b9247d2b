/*
 * Dialog for quick hanger settings whose two buttons set result flags before closing.
 * Save-and-close sets only Save, and save-and-place sets both Save and PlaceHangers.
 */
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;

namespace HangerWorksPro.UI
{
    public partial class QuickHangerDlg:BIMProWindow
    {
        #region Properties
        /// <summary>
        /// Both flags stay false when the window is closed any other way, so the caller can read
        /// them after it closes.
        /// </summary>
        public bool Save { get; private set; }
        public bool PlaceHangers { get; private set; }
        #endregion Properties

        #region Constructor
        public QuickHangerDlg(ViewModels.QuickHanger_ViewModel quickHanger_ViewModel)
        {
            DataContext = quickHanger_ViewModel;
            InitializeComponent();
        }
        #endregion Constructor

        #region Events
        public void btn_SaveAndClose_Click(object sender,System.Windows.RoutedEventArgs e)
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
