/*
 * A ComboBox subclass that subscribes to its own Loaded event with a handler whose body is empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace CydeVio.UserControls
{
    public class SearchComboBox : ComboBox
    {
        public SearchComboBox()
        {
            Loaded += SearchComboBox_Loaded;
        }

        private void SearchComboBox_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
