using BradeLia.Common.Interfaces;
using BradeLia.UI.Extensions;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// The list of settings rules in the settings windows. Add asks the list's operator for a new
    /// rule, a double click edits the selected one, and Delete removes the selected rules,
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

            // The rules, under an Add button that asks the list's operator for a new rule; with no
            // operator, as in BIMProSettingsWindow, which has its own, the button is hidden.
            var add = new FrameworkElementFactory(typeof(Button));
            add.SetValue(ContentControl.ContentProperty, "Add");
            add.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
            add.SetValue(DockPanel.DockProperty, Dock.Bottom);
            add.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => SettingsOperator?.AddSettingsItem()));
            add.AddHandler(LoadedEvent, new RoutedEventHandler((s, e) =>
                ((UIElement)s).Visibility = SettingsOperator == null ? Visibility.Collapsed : Visibility.Visible));
            var rules = new FrameworkElementFactory(typeof(ScrollViewer));
            rules.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(add);
            panel.AppendChild(rules);
            Template = new ControlTemplate(typeof(BIMProSettingsListBox)) { VisualTree = panel };
        }

        /// <summary>
        /// Adds the list's new rules: its data context when that is an operator, else the window or
        /// control that holds the list.
        /// </summary>
        public IBIMProSettingsListBoxOperator SettingsOperator =>
            DataContext as IBIMProSettingsListBoxOperator ?? this.FindSettingsOperatorParent();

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
        /// the rule. A rule that expands shows its expanded card while it is being edited. A rule
        /// saved as selected shows selected.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (item is ISelectable { IsSelected: true })
                Selector.SetIsSelected(element, true);
            if (ItemTemplate != null || !(element is ListBoxItem container))
                return;

            if (item is IBIMProSettingsRule rule)
                container.Content = rule.GetCollapsedCard();
            else if (item is IBIMProSettingsRuleExpandable expandable)
            {
                void showCard() => container.Content = expandable.IsBeingEdited ? expandable.GetExpandedCard() : expandable.GetCollapsedCard();
                showCard();
                if (expandable is INotifyPropertyChanged notifying)
                    notifying.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(IEditable.IsBeingEdited)) showCard(); };
            }
        }

        /// <summary>
        /// A double click edits the selected rule; it stays in edit until it is unselected.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (SelectedItem is IEditable rule)
                rule.IsBeingEdited = true;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            foreach (var rule in e.AddedItems.Cast<object>().Concat(e.RemovedItems.Cast<object>()))
            {
                if (rule is ISelectable selectable)
                    selectable.IsSelected = SelectedItems.Contains(rule);
                if (rule is IEditable editable && !SelectedItems.Contains(rule))
                    editable.IsBeingEdited = false;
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
