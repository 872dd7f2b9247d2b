/*
 * WPF control exposing three dependency properties, for the items, the header and the rule's tool
 * tip, for its template or markup to bind to.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Tags.UI
{
    /// <summary>
    /// A spool sheet tag rule panel: a header, the rule's items and the rule's explanation shown as
    /// a tool tip.
    /// </summary>
    public class SpoolSheetTagRuleControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so each property starts as null and has no change callback.
        /// Bindings call SetValue directly, so logic added to the wrappers below would not run for
        /// them.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(SpoolSheetTagRuleControl));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(string), typeof(SpoolSheetTagRuleControl));

        public static readonly DependencyProperty ToolTipRuleProperty =
            DependencyProperty.Register(nameof(ToolTipRule), typeof(string), typeof(SpoolSheetTagRuleControl));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public string ToolTipRule
        {
            get => (string)GetValue(ToolTipRuleProperty);
            set => SetValue(ToolTipRuleProperty, value);
        }
    }
}
