using BradeLia.UI.Extensions;
using Rules;
using System.Windows.Controls;

namespace ObroLix.Rules.UI.Elements
{
    /// <summary>
    /// Interaction logic for ParametersView.xaml
    /// </summary>
    public partial class ParametersView : UserControl
    {
        /// <summary>
        /// The rule type of the card that holds this view; the card sets it.
        /// </summary>
        public RuleTypes RuleTypes { get; set; }

        public ParametersView()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }
    }
}
