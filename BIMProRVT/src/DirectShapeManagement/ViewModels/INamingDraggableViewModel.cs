/*
 * Contract for a view model that composes names from draggable setting tokens, such as number
 * increment, level, free text and separators. Each token kind is a property, AvailableSettings
 * gathers them, and the operations add, remove, reorder and update tokens in response to WPF drag
 * and mouse events.
 */
using DirectShapeManagement.Models.SettingsConfiguration;
using System.Windows;
using System.Windows.Input;

namespace DirectShapeManagement.ViewModels;

public interface INamingDraggableViewModel
{
    public DraggableSetting NumberIncrement { get; }
    public DraggableSetting Level { get; }
    public DraggableSetting Text { get; }
    public DraggableSetting Dash { get; }
    public DraggableSetting Underscore { get; }
    public DraggableSetting SystemAbbreviation { get; }
    public DraggableSetting SystemServicesAbbreviation { get; }
    public DraggableSetting PackageName { get; }
    public DraggableSetting[] AvailableSettings { get; }

    public void OpenPopup();
    public void AddItem(DraggableSetting item);
    /// <summary>
    /// Takes the UI sender object rather than a DraggableSetting.
    /// </summary>
    public void RemoveItem(object sender);
    public void MoveElement(DraggableSetting setting, DraggableSetting target);
    public void UpdateExisting(DraggableSetting element);
    public void HandleMouseDoubleClick(Window window, MouseButtonEventArgs e);
}
