using BradeLia.UI.Extensions;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// The list of settings rules in the settings windows. Delete removes the selected rules,
    /// once PreviewDeletion has not been handled; a rule becoming selected or unselected is
    /// reported through SelectedRulesChanged.
    /// </summary>
    public class BIMProSettingsListBox : ListBox
    {
        public static readonly DependencyProperty ItemsSourceContextProperty =
            DependencyProperty.Register(nameof(ItemsSourceContext), typeof(IEnumerable), typeof(BIMProSettingsListBox),
                new PropertyMetadata(null, (d, e) => ((BIMProSettingsListBox)d).ItemsSource = e.NewValue as IEnumerable));

        public static readonly DependencyProperty ItemLayoutProperty =
            DependencyProperty.Register(nameof(ItemLayout), typeof(DataTemplate), typeof(BIMProSettingsListBox),
                new PropertyMetadata(null, (d, e) => ((BIMProSettingsListBox)d).ItemTemplate = e.NewValue as DataTemplate));

        public static readonly DependencyProperty ScreenMarginProperty =
            DependencyProperty.Register(nameof(ScreenMargin), typeof(Thickness), typeof(BIMProSettingsListBox), new PropertyMetadata(new Thickness(0)));

        public static readonly RoutedEvent SelectedRulesChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(SelectedRulesChanged), RoutingStrategy.Bubble, typeof(System.EventHandler<SelectedRulesChangedEventArgs>), typeof(BIMProSettingsListBox));

        public static readonly RoutedEvent PreviewDeletionEvent =
            EventManager.RegisterRoutedEvent(nameof(PreviewDeletion), RoutingStrategy.Tunnel, typeof(System.EventHandler<ArrowGrid.PreviewRulesDeletedEventArgs>), typeof(BIMProSettingsListBox));

        public class SelectedRulesChangedEventArgs : RoutedEventArgs
        {
            public object Rule { get; }

            public SelectedRulesChangedEventArgs(RoutedEvent routedEvent, object rule) : base(routedEvent)
            {
                Rule = rule;
            }
        }

        public IEnumerable ItemsSourceContext
        {
            get => (IEnumerable)GetValue(ItemsSourceContextProperty);
            set => SetValue(ItemsSourceContextProperty, value);
        }

        public DataTemplate ItemLayout
        {
            get => (DataTemplate)GetValue(ItemLayoutProperty);
            set => SetValue(ItemLayoutProperty, value);
        }

        public Thickness ScreenMargin
        {
            get => (Thickness)GetValue(ScreenMarginProperty);
            set => SetValue(ScreenMarginProperty, value);
        }

        public event System.EventHandler<SelectedRulesChangedEventArgs> SelectedRulesChanged
        {
            add => AddHandler(SelectedRulesChangedEvent, value);
            remove => RemoveHandler(SelectedRulesChangedEvent, value);
        }

        public event System.EventHandler<ArrowGrid.PreviewRulesDeletedEventArgs> PreviewDeletion
        {
            add => AddHandler(PreviewDeletionEvent, value);
            remove => RemoveHandler(PreviewDeletionEvent, value);
        }

        public BIMProSettingsListBox()
        {
            SelectionMode = SelectionMode.Extended;
        }

        /// <summary>
        /// Checks every listed rule, or unchecks them all when all are checked already.
        /// </summary>
        public void ToggleVisibleRules()
        {
            var rules = Items.OfType<ISelectable>().ToList();
            var select = !rules.All(x => x.IsSelected);
            rules.ForEach(x => x.IsSelected = select);
        }

        /// <summary>
        /// With no item layout given, a rule shows in the card it gives; the card's data context is
        /// the rule.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (ItemTemplate == null && item is IBIMProSettingsRule rule && element is ListBoxItem container)
                container.Content = rule.GetCollapsedCard();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            foreach (var rule in e.AddedItems.Cast<object>().Concat(e.RemovedItems.Cast<object>()))
            {
                if (rule is ISelectable selectable)
                    selectable.IsSelected = SelectedItems.Contains(rule);
                RaiseEvent(new SelectedRulesChangedEventArgs(SelectedRulesChangedEvent, rule));
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key != Key.Delete || SelectedItems.Count == 0 || !(ItemsSource is IList source))
                return;

            var rules = SelectedItems.Cast<object>().ToList();
            var preview = new ArrowGrid.PreviewRulesDeletedEventArgs(PreviewDeletionEvent, rules);
            RaiseEvent(preview);
            if (preview.Handled)
                return;

            rules.ForEach(source.Remove);
        }
    }
}
