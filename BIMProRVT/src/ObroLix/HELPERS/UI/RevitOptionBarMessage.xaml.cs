/*
 * Option bar panel that shows a prefix and a message in two text blocks; the prefix is set on
 * construction and either text can be replaced later.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.HELPERS.UI
{
    /// <summary>
    /// Interaction logic for RevitOptionBarMessage.xaml
    /// </summary>
    public sealed partial class RevitOptionBarMessage : StackPanel
    {

        internal RevitOptionBarMessage(string prefix)
        {
            // Creates the named XAML elements, so it must run before tb_prefix is used.
            InitializeComponent();

            tb_prefix.Text = prefix;
        }

        public void SetNewMessage(string message)
        {
            tb_message.Text = message;
        }

        public void SetNewPrefix(string prefix)
        {
            tb_prefix.Text = prefix;
        }
    }
}
