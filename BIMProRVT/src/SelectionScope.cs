using System.ComponentModel;

/// <summary>
/// Sets how widely an edit is applied. None is the default value (zero) and matches no scope.
/// </summary>
public enum SelectionScope
{
    None,
    /// <summary>
    /// Apply edits to selected elements
    /// </summary>
    [Description("Selection")]
    Selection,
    /// <summary>
    /// Apply edits to all elements visible from the active view
    /// </summary>
    [Description("View")]
    View,
    /// <summary>
    /// Apply edits to all elements in the project
    /// </summary>
    [Description("Project")]
    Project
}
