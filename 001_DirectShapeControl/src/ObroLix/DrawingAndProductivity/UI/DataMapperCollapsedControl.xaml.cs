using System.Windows;
using System.Windows.Controls;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.ProjectVariableGroup.Data;
using ObroLix.ProjectVariableGroup.UI.Controls;
using ObroLix.BRADELIA.WPF;
using BradeLia.UI.Extensions;
using BradeLia.UI.Helpers;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Views;
using ObroLix.PushSettingsToAccess.Data.Models;
using ObroLix.HELPERS.Data;

namespace ObroLix.DrawingAndProductivity.UI
{
    public partial class DataMapperCollapsedControl : UserControl
    {
        /// <summary>
        /// No code-behind logic; all content and bindings come from the markup.
        /// </summary>
        public DataMapperCollapsedControl()
        {
            InitializeComponent();
        }
    }

}
