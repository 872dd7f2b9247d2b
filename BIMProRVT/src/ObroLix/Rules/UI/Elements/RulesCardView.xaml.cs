/*
 * Shows one rule card whose visible sections follow two dependency properties. The conditions type
 * chooses between the services section and the parameters section. The rule type passes down to
 * both sections, toggles the hanger-type tabs and moves the parameters section. Each property's
 * change callback re-applies its update, and the constructor applies both updates once, because
 * WPF does not call change callbacks for default values. Any enum value outside the handled cases
 * throws.
 */
using BradeLia.UI.Extensions;
using Rules;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.Rules.UI.Elements
{
    /// <summary>
    /// Interaction logic for RulesCardView.xaml
    /// </summary>
    public partial class RulesCardView : UserControl
    {
        #region Properties

        /// <summary>
        /// Defaults to Services and binds two-way unless a binding says otherwise. Each change runs
        /// conditionsTypesChangedCallback.
        /// </summary>
        public static readonly DependencyProperty ConditionsTypesProperty =
          DependencyProperty.Register("ConditionsTypes",
                                      typeof(ConditionsTypes),
                                      typeof(RulesCardView),
                                      new FrameworkPropertyMetadata(ConditionsTypes.Services,
                                                                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                    conditionsTypesChangedCallback));

        /// <summary>
        /// Defaults to Placement and binds two-way unless a binding says otherwise. Each change
        /// runs ruleTypesChangedCallback.
        /// </summary>
        public static readonly DependencyProperty RuleTypesProperty =
          DependencyProperty.Register("RuleTypes",
                                      typeof(RuleTypes),
                                      typeof(RulesCardView),
                                      new FrameworkPropertyMetadata(RuleTypes.Placement,
                                                                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                    ruleTypesChangedCallback));

        public ConditionsTypes ConditionsTypes
        {
            get => (ConditionsTypes)GetValue(ConditionsTypesProperty);
            set => SetValue(ConditionsTypesProperty, value);
        }

        public RuleTypes RuleTypes
        {
            get => (RuleTypes)GetValue(RuleTypesProperty);
            set => SetValue(RuleTypesProperty, value);
        }

        #endregion

        #region Constructors

        public RulesCardView()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();

            // These calls come after InitializeComponent because both updates touch named XAML
            // elements, which are null until it runs.
            updateConditionsType(this);
            updateRuleType(this);
        }

        #endregion

        #region Methods

        private static void conditionsTypesChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            updateConditionsType(dependencyObject as RulesCardView);
        }

        private static void ruleTypesChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            updateRuleType(dependencyObject as RulesCardView);
        }

        /// <summary>
        /// Works on the card passed in, because the change callback is static and supplies the card
        /// as a DependencyObject.
        /// </summary>
        private static void updateConditionsType(RulesCardView rulesCardView)
        {
            // All four elements are hidden first, so only the chosen pair ends up visible. Hidden
            // still reserves layout space, unlike Collapsed.
            rulesCardView.Services_View.Visibility = Visibility.Hidden;
            rulesCardView.Category_View.Services_ComboBox.Visibility = Visibility.Hidden;

            rulesCardView.Parameters_View.Visibility = Visibility.Hidden;
            rulesCardView.Parameters_View_Tabs.Visibility = Visibility.Hidden;

            switch (rulesCardView.ConditionsTypes)
            {
                case ConditionsTypes.Services:
                    rulesCardView.Services_View.Visibility = Visibility.Visible;
                    rulesCardView.Category_View.Services_ComboBox.Visibility = Visibility.Visible;

                    break;

                case ConditionsTypes.Parameters:
                    rulesCardView.Parameters_View.Visibility = Visibility.Visible;
                    rulesCardView.Parameters_View_Tabs.Visibility = Visibility.Visible;
                    break;

                default:
                    // Any other value throws and leaves all four elements hidden.
                    throw new Exception("Conditions Type is not implemented");
            }
        }

        private static void updateRuleType(RulesCardView rulesCardView)
        {
            // Both child views receive the rule type before the switch, including a value that
            // then throws.
            rulesCardView.Services_View.RuleTypes = rulesCardView.RuleTypes;
            rulesCardView.Parameters_View.RuleTypes = rulesCardView.RuleTypes;

            switch (rulesCardView.RuleTypes)
            {
                // Placement shows both hanger-type tab strips and gives the parameters section a
                // top margin of 38. FieldCut hides both strips and resets the margin to zero.
                case RuleTypes.Placement:
                    rulesCardView.HangersType_Tabs.Visibility = Visibility.Visible;
                    rulesCardView.Parameters_View.Margin = new Thickness(0, 38, 0, 0);
                    rulesCardView.Services_View.HangersType_Tabs.Visibility = Visibility.Visible;
                    break;

                case RuleTypes.FieldCut:
                    rulesCardView.HangersType_Tabs.Visibility = Visibility.Hidden;
                    rulesCardView.Parameters_View.Margin = new Thickness(0, 0, 0, 0);
                    rulesCardView.Services_View.HangersType_Tabs.Visibility = Visibility.Hidden;
                    break;

                default:
                    // Any other rule type throws after the child views already hold it.
                    throw new Exception("Rule Type is not implemented");
            }
        }

        #endregion
    }
}
