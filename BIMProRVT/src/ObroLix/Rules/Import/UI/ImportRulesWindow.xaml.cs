/*
 * Builds the import-rules window, merging the BradeLia resource dictionary into it before
 * InitializeComponent loads the XAML.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace ObroLix.Rules.Import.UI
{
    /// <summary>
    /// Interaction logic for ImportRulesWindow.xaml
    /// </summary>
    public partial class ImportRulesWindow : BIMProWindow
    {
        public ImportRulesWindow()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }
    }
}
