/*
 * Extends the shared naming drag-and-drop view model with hanger-specific draggable settings, such
 * as rod length, rod size and spool name, plus a RevitSettings array.
 */
using DirectShapeManagement.Models.SettingsConfiguration;

namespace DirectShapeManagement.ViewModels;

public interface IHangerNamingDraggableViewModel : INamingDraggableViewModel
{
    public DraggableSetting Abbreviation { get; }
    public DraggableSetting RodLength { get; }
    public DraggableSetting RodSize { get; }
    public DraggableSetting SpoolName { get; }
    public DraggableSetting[] RevitSettings { get; }
}
