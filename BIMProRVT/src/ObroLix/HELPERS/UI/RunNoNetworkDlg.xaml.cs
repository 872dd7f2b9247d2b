/*
 * Dialog telling the user that a network connection is needed; the message text is set in code,
 * and OK, Return or Escape close it.
 */
using ObroLix.BRADELIA.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroLix.HELPERS.UI
{
    /// <summary>
    /// Interaction logic for RunNoNetworkDlg.xaml
    /// </summary>
    public partial class RunNoNetworkDlg : BIMProWindow
    {
        internal RunNoNetworkDlg()
        {
            InitializeComponent();
            // Removes any inline content from the XAML so only the message below is shown.
            tbConnectionMsg.Inlines.Clear();
            string strPart1 = "A network connection is required for this tool.  It has been determined that you have limited or no network connection.  Please check your Network Settings and attempt using this tool after you have connected to a valid network.";
            tbConnectionMsg.Inlines.Add(strPart1);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            Key eKey = e.Key;
            switch (eKey)
            {
                case Key.Return:
                case Key.Escape:
                    // Reuses the OK handler so every close path takes the same code.
                    btnOK_Click(sender, e);
                    break;

                default:
                    break;
            }
        }
    }
}
