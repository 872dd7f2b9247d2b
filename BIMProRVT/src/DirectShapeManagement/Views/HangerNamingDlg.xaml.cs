using System;
using System.Windows;
using DirectShapeManagement.ViewModels;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// The hanger naming settings: one name scheme a kind of hanger. Apply hands the settings to
    /// the view model; closing the window tells it too.
    /// </summary>
    public partial class HangerNamingDlg : BIMProWindow
    {
        private readonly IHangerNamingViewModel _viewModel;

        public HangerNamingDlg(IHangerNamingViewModel hangerNamingViewModel)
        {
            _viewModel = hangerNamingViewModel;
            DataContext = _viewModel;

            WPFExtensions.MergeBradeLiaResourceDictionary(this);

            InitializeComponent();
            Closed += OnWindowClosed;
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.OnApply();
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            _viewModel.OnClosed();
        }
    }
}
