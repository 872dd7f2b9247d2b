/*
 * Control that shows a ribbon button group name. When loaded, it replaces its DataContext with a
 * new RibbonButtonGroupName_ViewModel, and the buttonGroupName wrapper passes each value it sets
 * to that view model's NotifyPropertyChanged.
 */
using System.Windows;
using System.Windows.Controls;
using HangerWorksPro.ViewModels;

namespace HangerWorksPro.UI
{
    public partial class RibbonButtonGroupName:UserControl
    {
        #region Fields
        private RibbonButtonGroupName_ViewModel viewModel;
        #endregion

        #region Properties
        public string buttonGroupName
        {
            get { return (string)GetValue(buttonGroupNameProperty); }
            // The view model exists only after Loaded, and XAML and bindings write through
            // SetValue directly, so this call runs only when code sets the property through this
            // wrapper.
            set { SetValue(buttonGroupNameProperty, value); viewModel.NotifyPropertyChanged(buttonGroupName); }
        }

        public static readonly DependencyProperty buttonGroupNameProperty =
            DependencyProperty.Register("buttonGroupName", typeof(string), typeof(RibbonButtonGroupName), new FrameworkPropertyMetadata(null));
        #endregion Properties

        public RibbonButtonGroupName()
        {
            InitializeComponent();
            Loaded += RibbonButtonGroupName_Loaded;
        }

        private void RibbonButtonGroupName_Loaded(object sender, RoutedEventArgs e)
        {
            viewModel = new RibbonButtonGroupName_ViewModel();
            DataContext = viewModel;
        }
    }
}
