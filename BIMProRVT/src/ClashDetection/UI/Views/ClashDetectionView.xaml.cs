/*
 * Page that hosts the clash detection UI. The second constructor sets the view model as
 * DataContext before InitializeComponent, so bindings resolve against it as the markup loads.
 */
using ClashDetection.UI.ViewModels;
using BradeLia.UI.Extensions;
using System.Windows.Controls;

namespace ClashDetection.UI.Views
{
    /// <summary>
    /// Interaction logic for ClashDetectionView.xaml
    /// </summary>
    public partial class ClashDetectionView : Page
    {
        public ClashDetectionView()
        {
            // The parameterless path leaves DataContext unset here.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        public ClashDetectionView(ClashDetectionViewModel dataModel)
        {
            this.MergeBradeLiaResourceDictionary();
            this.DataContext = dataModel;
            InitializeComponent();
        }
    }
}
