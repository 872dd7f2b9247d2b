/*
 * User control for joint offset settings. Its only logic is a LabelColumnWidth dependency property
 * that lets a host set or bind the width of its label column.
 */
using HangerWorksPro.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    public partial class Offset_Joints_View : UserControl
    {
        #region Properties
        public GridLength LabelColumnWidth
        {
            get { return (GridLength)GetValue(LabelColumnWidthProperty); }
            set { SetValue(LabelColumnWidthProperty, value); }
        }

        /// <summary>
        /// Defaults to GridLength.Auto, so a host that sets nothing gets auto sizing.
        /// </summary>
        public static readonly DependencyProperty LabelColumnWidthProperty =
            DependencyProperty.Register("LabelColumnWidth", typeof(GridLength), typeof(Offset_Joints_View), new PropertyMetadata(GridLength.Auto));
        #endregion Properties

        public Offset_Joints_View()
        {
            InitializeComponent();
        }
    }
}
