/*
 * Tab control that keeps one ContentPresenter per visited item in a template panel and switches
 * tabs by toggling Visibility, so a tab's visual tree and state survive switching away and back.
 * Template application, selection changes, item changes and loading all lead to
 * UpdateSelectedItem. That method creates the presenter for the selected item on demand and
 * collapses every other one. Presenters are matched to items by reference. The template must
 * supply a Panel named PART_ItemsHolder; without it every method returns early and this code shows
 * no content.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace CydeVio.UserControls
{
    public class CachedTabControl : TabControl
    {
        private Panel itemsHolder;

        public CachedTabControl()
        {
            DefaultStyleKey = typeof(CachedTabControl);
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // This runs on each template application, and a template lacking this part, or whose
            // element of that name is not a Panel, leaves itemsHolder null.
            itemsHolder = GetTemplateChild("PART_ItemsHolder") as Panel;
            UpdateSelectedItem();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            UpdateSelectedItem();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            if (itemsHolder == null) return;

            // Remove and Replace drop only the presenters of old items and Reset discards all of
            // them. Add and Move need nothing here because presenters are made on selection.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    if (e.OldItems != null)
                    {
                        foreach (var item in e.OldItems)
                        {
                            var contentPresenter = FindChildContentPresenter(item);
                            if (contentPresenter != null)
                            {
                                itemsHolder.Children.Remove(contentPresenter);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    itemsHolder.Children.Clear();
                    break;
            }

            // A removed item may have been the selected one, so visibility is recomputed against
            // the current SelectedItem.
            UpdateSelectedItem();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateSelectedItem();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
        }

        /// <summary>
        /// For example, selecting tab A and then B creates A's presenter and then B's, leaving A
        /// collapsed and B visible, and going back to A reuses A's existing presenter instead of
        /// building it again.
        /// </summary>
        private void UpdateSelectedItem()
        {
            if (itemsHolder == null) return;

            GenerateContentPresenter(SelectedItem);

            foreach (var child in itemsHolder.Children)
            {
                if (child is ContentPresenter contentPresenter)
                {
                    contentPresenter.Visibility = contentPresenter.Content == SelectedItem ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Template settings are copied only when the presenter is created, so later changes to
        /// ContentTemplate or its selector do not reach existing presenters. New presenters start
        /// collapsed, and UpdateSelectedItem then shows the right one.
        /// </summary>
        private void GenerateContentPresenter(object item)
        {
            if (item == null || itemsHolder == null) return;

            if (FindChildContentPresenter(item) != null) return;

            var contentPresenter = new ContentPresenter
            {
                Content = item,
                ContentTemplate = ContentTemplate,
                ContentTemplateSelector = ContentTemplateSelector,
                ContentStringFormat = ContentStringFormat,
                Visibility = Visibility.Collapsed
            };

            itemsHolder.Children.Add(contentPresenter);
        }

        /// <summary>
        /// Callers check itemsHolder for null first because this loop reads it directly, and the
        /// first presenter whose Content is the same object is returned.
        /// </summary>
        private ContentPresenter FindChildContentPresenter(object item)
        {
            if (item == null) return null;

            foreach (var child in itemsHolder.Children)
            {
                if (child is ContentPresenter contentPresenter && contentPresenter.Content == item)
                {
                    return contentPresenter;
                }
            }

            return null;
        }
    }
}
