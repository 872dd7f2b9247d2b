/*
 * Code-behind for a collapsed data mapper view that only loads its XAML component tree and adds no
 * logic.
 */
using System.Windows;
using System.Windows.Controls;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.BRADELIA.WPF;
using BradeLia.UI.Extensions;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Views;

namespace ObroLix.DrawingAndProductivity.UI
{
    public partial class DataMapperCollapsedControl : UserControl
    {
        public DataMapperCollapsedControl()
        {
            InitializeComponent();
        }
    }

}
