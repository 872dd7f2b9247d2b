/*
 * Keeps an ordered, editable list of naming pieces that a WPF ListBox shows through a collection
 * view. It also builds a preview string by joining each piece's example text. The untyped entry
 * points cast to T and forward to virtual typed overloads, which derived view models can override.
 * Each add, remove, move, replace or edit ends in RefreshControl, so the view and the Example
 * preview update together. Renaming takes two steps: a double click turns editing on, and a
 * window-level mouse-down handler ends the edit once the user clicks something other than that
 * setting, then unhooks itself.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DirectShapeManagement.Models.SettingsConfiguration;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;

namespace DirectShapeManagement.ViewModels
{
    public abstract partial class NamingDraggableSettings_ViewModel<T> : IViewModel, INamingDraggableViewModel, INotifyPropertyChanged
        where T : DraggableSetting
    {
        public bool IsMultiple { get; set; }
        
        public ICollectionView ViewNames { get; set; }

        public ObservableCollection<T> Names { get; private set; }

        /// <summary>
        /// Pieces with examples "L1", "-" and "001" give "L1-001". When IsMultiple is set, a piece
        /// uses its SettingsMultipleExample instead, unless that is null.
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

        public event Action PopupToggled;
        
        protected NamingDraggableSettings_ViewModel(
            ObservableCollection<T> draggableSettings,
            bool isMultiple = false) : base()
        {
            // A null collection becomes an empty one, so Names is never null after construction.
            this.Names = draggableSettings ?? new ObservableCollection<T>();
            this.ViewNames = CollectionViewSource.GetDefaultView(Names);
            this.IsMultiple = isMultiple;
        }

        public void OpenPopup()
        {
            this.PopupToggled?.Invoke();
        }
        
        public void AddItem(DraggableSetting item)
        {
            // The popup event fires before the add. If the item is not a T, the cast yields null
            // and the typed overload returns without adding anything.
            this.PopupToggled?.Invoke();
            this.AddItem(item as T);
        }
        
        public virtual void AddItem(T item)
        {
            if (item == null) return;

            // What Clone returns is added rather than the passed item, so the source setting can
            // be added again.
            var clonedItem = item.Clone() as T;
            
            this.Names.Add(clonedItem);
            this.RefreshControl();
        }
        
        public virtual void RemoveItem(object sender)
        {
            var fe = sender as FrameworkElement;
            var item = (sender as FrameworkElement)?.FindParent<ListBoxItem>();
            var list = item?.FindParent<ListBox>();

            if (fe == null || item == null || list == null) 
                return;
            
            // The container's position in the ListBox is used as the index into Names, so this
            // relies on the list showing Names in the same order.
            var indexToRemove = list.ItemContainerGenerator.IndexFromContainer(item);
            this.Names.RemoveAt(indexToRemove);
            this.RefreshControl();
        }

        public void MoveElement(DraggableSetting setting, DraggableSetting target) =>
            this.MoveElement(setting as T, target as T);

        public virtual void MoveElement(T setting, T target)
        {
            var settingIndex = this.Names.IndexOf(setting);
            var targetIndex = this.Names.IndexOf(target);

            // IndexOf gives -1 for a null setting or one not in the list, and moving a piece onto
            // itself changes nothing. Moving index 0 to 2 in [A,B,C] gives [B,C,A].
            if (settingIndex == -1 || targetIndex == -1 || settingIndex == targetIndex)
                return;

            this.Names.Move(settingIndex, targetIndex);
            this.RefreshControl();
        }

        /// <summary>
        /// Only settings whose OriginalName matches the shared Text setting's can be renamed.
        /// </summary>
        public bool CanBeEdited(DraggableSetting element) =>
            element.OriginalName == DraggableSettings.Text.OriginalName;

        public void UpdateExisting(DraggableSetting element) =>
            this.UpdateExisting(element as T);

        public virtual void UpdateExisting(T element)
        {
            element.IsEditing = !element.IsEditing;
            // The name is cleared so the user starts typing from empty. FinalUpdateExisting
            // restores OriginalName if it is left blank.
            element.VisualName = string.Empty;
            
            this.RefreshControl();
        }

        public void HandleMouseDoubleClick(Window window, MouseButtonEventArgs e)
        {
            var setting =(e.OriginalSource as FrameworkElement).FindParent<ListBoxItem>();
            var element = GetDataContext(setting);
            
            if (element == null || !CanBeEdited(element)) return;

            this.UpdateExisting(element);

            // The handler is assigned null first so the lambda can refer to itself and
            // unsubscribe.
            MouseButtonEventHandler handler = null;
            handler = (s, args) =>
            {
                var clickedElement = args.OriginalSource as FrameworkElement;

                // A click on the same setting, matched by SettingName, keeps the edit open. A
                // click on anything else, including an element whose DataContext is not a setting,
                // ends it.
                if (!string.Equals((clickedElement.DataContext as DraggableSetting)?.SettingName, element.SettingName))
                {
                    this.FinalUpdateExisting(element);
                    window.PreviewMouseLeftButtonDown -= handler;
                }
            };
            window.PreviewMouseLeftButtonDown += handler;
        }
        
        public void UpdateNames(ObservableCollection<T> names)
        {
            // Contents are replaced in place so ViewNames keeps viewing the same collection. The
            // new items are added as given, without cloning.
            this.Names.Clear();
            
            foreach (var name in names)
                this.Names.Add(name);

            this.RefreshControl();
        }

        private void FinalUpdateExisting(DraggableSetting element)
        {
            element.IsEditing = !element.IsEditing;

            // An empty or whitespace name falls back to OriginalName. Both example texts then take
            // the final name.
            if (string.IsNullOrWhiteSpace(element.VisualName))
                element.VisualName = element.OriginalName;

            element.SettingsExample = element.VisualName;
            element.SettingsMultipleExample = element.VisualName;
            
            ViewNames.Refresh();
            RefreshControl();
        }
        
        private void RefreshControl()
        {
            this.NotifyPropertyChanged(nameof(ViewNames), () => this.ViewNames.Refresh());
            this.NotifyPropertyChanged(nameof(Example));
        }

        private string GetDisplayValue(T name)
        {
            return IsMultiple && name.SettingsMultipleExample != null ? name.SettingsMultipleExample : name.SettingsExample;
        }
        
        private static DraggableSetting GetDataContext(FrameworkElement e) =>
            e?.DataContext as DraggableSetting;
    }
}
