using DirectShapeManagement.Models;
using DirectShapeManagement.Models.SettingsConfiguration;
using BradeLia.UI;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DirectShapeManagement.ViewModels
{
    public abstract partial class NamingDraggableSettings_ViewModel<T> : IViewModel, INamingDraggableViewModel
        where T : DraggableSetting
    {
        #region  ------------------------------------------------------------------ Properties
        public event Action PopupToggled;

        public bool IsMultiple { get; set; }

        /// <summary>
        /// Default view over Names; it is re-created only in the constructor, so Names must keep
        /// the same instance, which is why UpdateNames clears and refills it.
        /// </summary>
        public ICollectionView ViewNames { get; set; }
        public ObservableCollection<T> Names { get; private set; }

        /// <summary>
        /// Concatenates every part's display value with no separator; dashes and underscores appear
        /// only as their own parts.
        /// </summary>
        public string Example => string.Join("", Names.Select(GetDisplayValue));

        public abstract DraggableSetting NumberIncrement { get; }
        public abstract DraggableSetting SystemAbbreviation { get; }
        public abstract DraggableSetting SystemServicesAbbreviation { get; }
        public abstract DraggableSetting PackageName { get; }

        public abstract DraggableSetting Level { get; }
        public abstract DraggableSetting Text { get; }
        public abstract DraggableSetting Dash { get; }
        public abstract DraggableSetting Underscore { get; }

        public abstract DraggableSetting[] AvailableSettings { get; }
        #endregion  --------------------------------------------------------------- Properties


        protected NamingDraggableSettings_ViewModel(ObservableCollection<T> draggableSettings, bool isMultiple = false)
        {
            // A null collection becomes an empty one so the view and Example never see null.
            Names = draggableSettings ?? new ObservableCollection<T>();
            ViewNames = CollectionViewSource.GetDefaultView(Names);
            IsMultiple = isMultiple;
        }


        /// <summary>
        /// Toggle the popup window that allow to customize the text
        /// </summary>
        public void OpenPopup() => PopupToggled?.Invoke();

        /// <summary>
        /// Add the item clicked in the popup window to the customized text
        /// </summary>
        public void AddItem(DraggableSetting item)
        {
            // Closes the popup before adding; a setting that is not a T is then ignored by the
            // overload.
            PopupToggled?.Invoke();

            AddItem(item as T);
        }

        public virtual void AddItem(T item)
        {
            if (item == null) return;

            // Adds a clone so the same palette item can be added many times and edited separately.
            var copy = item.Clone() as T;
            Names.Add(copy);
            RefreshControl();
        }

        /// <summary>
        /// Remove the item clicked in the customized text
        /// </summary>
        public virtual void RemoveItem(object sender)
        {
            if (!(sender is FrameworkElement element)) return;

            // Index comes from the ListBox container, so it matches Names only while the list
            // shows Names unsorted and unfiltered.
            var listBoxItem = (sender as FrameworkElement).FindParent<ListBoxItem>();
            var listBoxItems = (listBoxItem)?.FindParent<ListBox>();

            if (listBoxItem == null || listBoxItems == null) return;

            var index = listBoxItems.ItemContainerGenerator.IndexFromContainer(listBoxItem);

            Names.RemoveAt(index);
            RefreshControl();
        }

        /// <summary>
        /// Move the current element and the target in the customize text
        /// </summary>
        public void MoveElement(DraggableSetting setting, DraggableSetting target) => MoveElement(setting as T, target as T);

        public virtual void MoveElement(T setting, T target)
        {
            var index = Names.IndexOf(setting);
            var targetIndex = Names.IndexOf(target);

            // Unknown items or a drop onto itself leave the order untouched.
            if (index == -1 || targetIndex == -1 || index == targetIndex) return;

            Names.Move(index, targetIndex);
            RefreshControl();
        }


        /// <summary>
        /// Check wether or not the element can be edited or not
        /// </summary>
        public bool CanBeEdited(DraggableSetting element) => element.OriginalName == DraggableSettings.Text.OriginalName;

        /// <summary>
        /// Set the edit mode to update the fied that was double clicked.
        /// </summary>
        public void UpdateExisting(DraggableSetting element) => UpdateExisting(element as T);

        /// <summary>
        /// Clearing VisualName gives the user an empty field; FinalUpdateExisting restores the
        /// original name if it stays blank.
        /// </summary>
        public virtual void UpdateExisting(T element)
        {
            element.IsEditing = !element.IsEditing;
            element.VisualName = string.Empty;
            RefreshControl();
        }

        /// <summary>
        /// Set up an event on the window that will throw when the double click is not pressed, or when something else has been clicked, the event unsubscribes itself when this condition is met.
        /// </summary>
        public void HandleMouseDoubleClick(Window window, MouseButtonEventArgs e)
        {
            // Only Text parts pass CanBeEdited, so other parts ignore double clicks.
            var listBoxItem = (e.OriginalSource as FrameworkElement).FindParent<ListBoxItem>();
            var context = GetDataContext(listBoxItem);
            if (context == null || !CanBeEdited(context)) return;

            UpdateExisting(context);

            //The event is a lambda expression, hence we need to decalre it first, to unsubscribe it in itself.
            MouseButtonEventHandler handler = null;

            // Clicks on the item being edited keep editing; any other click ends it and removes
            // this handler, so it runs once.
            handler = (s, args) =>
            {
                if (string.Equals(((args.OriginalSource as FrameworkElement).DataContext as DraggableSetting)?.SettingName, context.SettingName)) return;

                FinalUpdateExisting(context);

                window.PreviewMouseLeftButtonDown -= handler;
            };

            window.PreviewMouseLeftButtonDown += handler;
        }

        public void UpdateNames(ObservableCollection<T> names)
        {
            Names.Clear();
            foreach (var name in names) Names.Add(name);
            RefreshControl();
        }

        /// <summary>
        /// Register the new visual name for each customized fields.
        /// </summary>
        private void FinalUpdateExisting(DraggableSetting element)
        {
            // Toggles IsEditing back, pairing with the toggle in UpdateExisting.
            element.IsEditing = !element.IsEditing;

            // A blank entry falls back to the original name so the part never shows empty.
            if (string.IsNullOrWhiteSpace(element.VisualName)) element.VisualName = element.OriginalName;

            element.SettingsExample = element.VisualName;
            element.SettingsMultipleExample = element.VisualName;

            ViewNames.Refresh();
            RefreshControl();
        }


        /// <summary>
        /// Refresh both the list and the Example string.
        /// </summary>
        private void RefreshControl()
        {
            // Refreshes the view as well as raising change notifications, so edited names show
            // without re-binding.
            NotifyPropertyChanged(nameof(ViewNames), () => ViewNames.Refresh());
            NotifyPropertyChanged(nameof(Example));
        }

        private string GetDisplayValue(T name)
        {
            //When not multiple, or when there is no multiple example, display the single example, otherwise the multiple example.
            return !IsMultiple || name.SettingsMultipleExample is null ? name.SettingsExample : name.SettingsMultipleExample;
        }

        private static DraggableSetting GetDataContext(FrameworkElement e) => e?.DataContext as DraggableSetting;
    }
}
