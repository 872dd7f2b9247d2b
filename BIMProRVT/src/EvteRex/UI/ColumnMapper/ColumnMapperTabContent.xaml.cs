/*
 * User control for a column-mapper tab that exposes its rule view models as the bindable
 * ColumnMappings dependency property, and opens hyperlinks in its content with the system's
 * default handler.
 */
using BradeLia.UI.Extensions;
using EvteRex.DataModels.ColumnMapper;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace EvteRex.UI.ColumnMapper
{
    /// <summary>
    /// Interaction logic for ColumnMapperTabContent.xaml
    /// </summary>
    public partial class ColumnMapperTabContent : UserControl
    {
        /// <summary>
        /// Registered with a null default, so ColumnMappings stays null until a binding or caller
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty ColumnMappingsProperty = DependencyProperty.Register(
            nameof(ColumnMappings),
            typeof(ObservableCollection<CustomColumnMapRule_ViewModel>),
            typeof(ColumnMapperTabContent),
            new PropertyMetadata(default(ObservableCollection<CustomColumnMapRule_ViewModel>)));

        public ObservableCollection<CustomColumnMapRule_ViewModel> ColumnMappings
        {
            get { return (ObservableCollection<CustomColumnMapRule_ViewModel>)GetValue(ColumnMappingsProperty); }
            set { SetValue(ColumnMappingsProperty, value); }
        }

        public ColumnMapperTabContent()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs r)
        {
            // UseShellExecute lets the operating system pick the handler for the URI. Marking the
            // event handled stops the hyperlink from trying its own navigation.
            Process.Start(new ProcessStartInfo(r.Uri.AbsoluteUri) { UseShellExecute = true });
            r.Handled = true;
        }
    }
}
