/*
 * Shows a dialog that lists the six conduit bend schedule templates in a data grid so the user can
 * choose which to build. Run records whether the window was closed with the run button or the
 * cancel button. After the window closes, the caller reads Run and each row's IsSelected flag.
 */
using System.Collections.Generic;
using System.Windows;

using ObroLix.BRADELIA.WPF.Controls;

using ViewFrames_Revit.Schedules.ConduitBends;
using ViewFrames_Revit.Schedules.ViewTemplateFactory;

namespace BIMPro.Dev.Commands.Tools.ScheduleDev
{
    /// <summary>
    /// Interaction logic for TemplateFactoryDlg.xaml
    /// </summary>
    public partial class TemplateFactoryDlg : BIMProWindow
    {
        public List<ScheduleTypeViewModel> ScheduleTypes { get; set; }
        public bool Run { get; set; } = false;

        public TemplateFactoryDlg()
        {
            InitializeComponent();

            // Each row wraps a new template instance, and the row's display name is read from that
            // template.
            ScheduleTypes = new List<ScheduleTypeViewModel>() 
            {
                new ScheduleTypeViewModel(new Angled()),
                new ScheduleTypeViewModel(new FourPointSaddle()),
                new ScheduleTypeViewModel(new Kick90()),
                new ScheduleTypeViewModel(new Offset()),
                new ScheduleTypeViewModel(new Stub90()),
                new ScheduleTypeViewModel(new ThreePointSaddle()),
            };

            // The grid is given the same list instance held in ScheduleTypes, so the caller reads
            // back the row objects the user saw.
            dataGrid_ScheduleTypes.ItemsSource = ScheduleTypes;
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Run is set explicitly so that cancelling reports no run even if Run was changed
            // before.
            Run = false;
            Close();
        }

        private void btn_Run_Click(object sender, RoutedEventArgs e)
        {
            Run = true;
            Close();
        }
    }

    public class ScheduleTypeViewModel : BradeLia.ViewModels.IViewModel
    {
        internal IViewTemplate ViewTemplate { get; set; } = null;
        public bool IsSelected { get => Get<bool>(); set => SetNotify(value); }
        public string ScheduleTypeName { get => Get<string>(); set => SetNotify(value); }
        internal ScheduleTypeViewModel(IViewTemplate viewTemplate)
        {
            ViewTemplate = viewTemplate;
            // The name is copied once at construction, so later changes to the template's schedule
            // name do not reach the row.
            this.ScheduleTypeName = ViewTemplate.ViewScheduleName;
        }
    }
}
