/*
 * Shows a spool creation settings window bound to a CreateSpoolSettings object. When a Revit
 * document is passed, it also fills the draggable settings list with the project's bound parameter
 * names, minus a fixed list of exact names and any name containing "hanger". The constructor makes
 * the settings the data context, so the XAML bindings and the button handlers work on the same
 * settings. Save and Close checks the naming setup and only then sets ExitState to SaveAndClose
 * and closes; Cancel and Escape close with ExitState left as it was. A preview mouse wheel handler
 * sends wheel input to the enclosing ScrollViewer so the dialog scrolls instead of the control
 * under the pointer.
 */
#region namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeManagement.Models.SettingsConfiguration;
using ObroLix.BRADELIA.WPF.Controls;
using static BradeLia.Net.Utilities.StringValidators;
using BradeLia.UI.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace ObroLix.Spools.UI;

/// <summary>
/// Interaction logic for RunCreateSpoolSetupDlg.xaml.
/// </summary>
public partial class RunCreateSpoolSetupDlg
    : BIMProWindow
{
    /// <summary>
    /// Substring filter applied case-insensitively through IndexOf in GetProjectParameterSettings:
    /// any parameter name containing "hanger" in any casing, such as "Hanger Size" or "m_HANGER_x",
    /// is dropped whether or not it appears in _excludedDefinitionNames.
    /// </summary>
    private static readonly HashSet<string> _excludedDefinitionSubstrings = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "hanger"
    };

    /// <summary>
    /// Exact names removed from the offered parameters; the set uses ordinal comparison, so
    /// matching is case-sensitive and "category" would still be offered while "Category" is not.
    /// Either this test or the substring test alone is enough to exclude a definition.
    /// </summary>
    private static readonly HashSet<string> _excludedDefinitionNames = new HashSet<string>(StringComparer.Ordinal)
    {
        "alignedToDsProperties",
        "Assembly Code",
        "Assembly Description",
        "Category",
        "Classification Number",
        "Classification Title",
        "Cost",
        "Count",
        "directShapeProperties",
        "Excavation Volume on Toposolid",
        "Exchange Entity ID",
        "Exchange ID",
        "Export to IFC",
        "Export to IFC As",
        "Export Type to IFC",
        "Export Type to IFC As",
        "FP Point Description",
        "FP Point ID",
        "FP Point Name",
        "FP Point Type",
        "IFC Predefined Type",
        "IfcGUID",
        "Image",
        "Keynote",
        "m_add_random_to_length",
        "m_anchor_1_connection_type",
        "m_anchor_1_offset",
        "m_anchor_1_rule_id",
        "m_anchor_1_structure_family",
        "m_anchor_1_structure_thickness",
        "m_anchor_1_structure_type",
        "m_anchor_1_type",
        "m_anchor_2_connection_type",
        "m_anchor_2_description",
        "m_anchor_2_offset",
        "m_anchor_2_rule_id",
        "m_anchor_2_structure_family",
        "m_anchor_2_structure_thickness",
        "m_anchor_2_structure_type",
        "m_anchor_2_type",
        "m_anchor_connection_type",
        "m_anchor_description",
        "m_anchor_offset",
        "m_anchor_structure_family",
        "m_anchor_structure_thickness",
        "m_anchor_structure_type",
        "m_bend_angle_1",
        "m_bend_bender_type",
        "m_bend_category_id",
        "m_bend_deduct",
        "m_bend_description",
        "m_bend_dim_a",
        "m_bend_dim_b",
        "m_bend_dim_c",
        "m_bend_dim_d",
        "m_bend_dim_e",
        "m_bend_mark_1",
        "m_bend_mark_2",
        "m_bend_mark_3",
        "m_bend_mark_4",
        "m_bend_type",
        "m_bend_type_id",
        "m_bom_group",
        "m_child_ids",
        "m_cut_length",
        "m_hanger_anchor_1_name",
        "m_hanger_anchor_1_name_catalog",
        "m_hanger_anchor_2_name",
        "m_hanger_anchor_2_name_catalog",
        "m_hanger_anchor_3_name",
        "m_hanger_anchor_3_name_catalog",
        "m_hanger_boi",
        "m_hanger_bop",
        "m_hanger_description",
        "m_hanger_fig_number",
        "m_hanger_hardware",
        "m_hanger_hardware_quantity",
        "m_hanger_insulation_insert",
        "m_hanger_insulation_insert_quantity",
        "m_hanger_insulation_insert_size",
        "m_hanger_insulation_insert_type",
        "m_hanger_insulation_specification",
        "m_hanger_insulation_thickness",
        "m_hanger_manufacture",
        "m_hanger_name",
        "m_hanger_part_gauge",
        "m_hanger_part_number",
        "m_hanger_part_thickness",
        "m_hanger_point_1_description",
        "m_hanger_point_1_name",
        "m_hanger_point_2_description",
        "m_hanger_point_2_name",
        "m_hanger_point_3_description",
        "m_hanger_point_3_name",
        "m_hanger_pointload_1",
        "m_hanger_pointload_2",
        "m_hanger_pointload_3",
        "m_hanger_pointload_distribution_percent_1",
        "m_hanger_pointload_distribution_percent_2",
        "m_hanger_pointload_distribution_percent_3",
        "m_hanger_pointload_total",
        "m_hanger_points",
        "m_hanger_rod_1_cut_lengths",
        "m_hanger_rod_1_length",
        "m_hanger_rod_1_length_extension",
        "m_hanger_rod_1_upper_attachement",
        "m_hanger_rod_1_upper_attachment",
        "m_hanger_rod_2_cut_lengths",
        "m_hanger_rod_2_length",
        "m_hanger_rod_2_length_extension",
        "m_hanger_rod_2_upper_attachement",
        "m_hanger_rod_2_upper_attachment",
        "m_hanger_rod_3_cut_lengths",
        "m_hanger_rod_3_length",
        "m_hanger_rod_3_length_extension",
        "m_hanger_rod_3_upper_attachement",
        "m_hanger_rod_3_upper_attachment",
        "m_hanger_rod_overall_span",
        "m_hanger_rod_quantity",
        "m_hanger_rod_size",
        "m_hanger_rod_span_1-2",
        "m_hanger_rod_span_2-3",
        "m_hanger_set_id",
        "m_hanger_single_elevation_floor",
        "m_hanger_single_elevation_structure",
        "m_hanger_size",
        "m_hanger_system_abbreviation",
        "m_hanger_tier_1_clamps",
        "m_hanger_tier_1_description",
        "m_hanger_tier_1_distance_structure",
        "m_hanger_tier_1_elevation_Bottom",
        "m_hanger_tier_1_elevation_Top",
        "m_hanger_tier_1_extension_1",
        "m_hanger_tier_1_extension_2",
        "m_hanger_tier_1_invert",
        "m_hanger_tier_1_length",
        "m_hanger_tier_1_name",
        "m_hanger_tier_1_offset",
        "m_hanger_tier_2_clamps",
        "m_hanger_tier_2_description",
        "m_hanger_tier_2_distance_structure",
        "m_hanger_tier_2_elevation_Bottom",
        "m_hanger_tier_2_elevation_Top",
        "m_hanger_tier_2_extension_1",
        "m_hanger_tier_2_extension_2",
        "m_hanger_tier_2_invert",
        "m_hanger_tier_2_length",
        "m_hanger_tier_2_name",
        "m_hanger_tier_2_offset",
        "m_hanger_tier_3_clamps",
        "m_hanger_tier_3_description",
        "m_hanger_tier_3_distance_structure",
        "m_hanger_tier_3_elevation_Bottom",
        "m_hanger_tier_3_elevation_Top",
        "m_hanger_tier_3_extension_1",
        "m_hanger_tier_3_extension_2",
        "m_hanger_tier_3_invert",
        "m_hanger_tier_3_length",
        "m_hanger_tier_3_name",
        "m_hanger_tier_3_offset",
        "m_hanger_tier_4_clamps",
        "m_hanger_tier_4_description",
        "m_hanger_tier_4_distance_structure",
        "m_hanger_tier_4_elevation_Bottom",
        "m_hanger_tier_4_elevation_Top",
        "m_hanger_tier_4_extension_1",
        "m_hanger_tier_4_extension_2",
        "m_hanger_tier_4_invert",
        "m_hanger_tier_4_length",
        "m_hanger_tier_4_name",
        "m_hanger_tier_4_offset",
        "m_hanger_tier_5_clamps",
        "m_hanger_tier_5_description",
        "m_hanger_tier_5_distance_structure",
        "m_hanger_tier_5_elevation_Bottom",
        "m_hanger_tier_5_elevation_Top",
        "m_hanger_tier_5_extension_1",
        "m_hanger_tier_5_extension_2",
        "m_hanger_tier_5_invert",
        "m_hanger_tier_5_length",
        "m_hanger_tier_5_name",
        "m_hanger_tier_5_offset",
        "m_hanger_total_strap_length",
        "m_hanger_toughwire_1_attachment",
        "m_hanger_toughwire_1_attachment_catalog",
        "m_hanger_toughwire_1_length",
        "m_hanger_toughwire_1_locking_device",
        "m_hanger_toughwire_1_locking_device_catalog",
        "m_hanger_toughwire_1_size",
        "m_hanger_toughwire_2_attachment",
        "m_hanger_toughwire_2_attachment_catalog",
        "m_hanger_toughwire_2_length",
        "m_hanger_toughwire_2_locking_device",
        "m_hanger_toughwire_2_locking_device_catalog",
        "m_hanger_toughwire_2_size",
        "m_hanger_toughwire_wire_component",
        "m_hanger_type",
        "m_hanger_wire_quantity",
        "m_insulation_name",
        "m_ITM_dimensions",
        "m_joint_description",
        "m_joint_globally_unique_id",
        "m_joint_material_name",
        "m_joint_size",
        "m_joint_tag_number",
        "m_length",
        "m_owner_id",
        "m_package_id",
        "m_part_material_gauge",
        "m_part_material_thickness",
        "m_point_custom_pointparameter_1",
        "m_point_custom_pointparameter_2",
        "m_point_custom_pointparameter_3",
        "m_point_description",
        "m_point_exportdate",
        "m_point_id",
        "m_point_layer",
        "m_point_name",
        "m_point_status",
        "m_point_type",
        "m_random_length",
        "m_rod_1_anchor_extension",
        "m_rod_1_cut_length",
        "m_rod_1_diameter",
        "m_rod_1_lower_extension",
        "m_rod_1_structure_id",
        "m_rod_2_anchor_extension",
        "m_rod_2_cut_length",
        "m_rod_2_diameter",
        "m_rod_2_lower_extension",
        "m_rod_2_structure_id",
        "m_rod_anchor_extension",
        "m_rod_cut_length",
        "m_rod_diameter",
        "m_rod_lower_extension",
        "m_rod_size",
        "m_rod_structure_id",
        "m_rule_id",
        "m_rule_name",
        "m_service_color_argb",
        "m_service_color_name",
        "m_show_as_cut",
        "m_show_as_hanger",
        "m_show_as_joint",
        "m_show_as_material",
        "m_spool_color",
        "m_spool_id",
        "m_spool_map_name",
        "m_spool_name",
        "m_status",
        "m_strap_connection_offset",
        "m_strap_thickness",
        "m_strap_width",
        "m_strut_cut_length",
        "m_strut_extension",
        "m_strut_height",
        "m_strut_span_between_rods",
        "m_strut_thickness",
        "m_strut_width",
        "m_support_rod_length_1",
        "m_support_rod_length_2",
        "m_tag_number",
        "mb_FamilyVersion",
        "Type IFC Predefined Type",
        "Type IfcGUID",
        "Type Image",
        "URL"
    };
    /// <summary>
    /// Settings passed in by the caller; the same settings are also the DataContext, so edits made
    /// through bindings and by ResetSpoolSettings are what Save and Close validates.
    /// </summary>
    private CreateSpoolSettings _settings;
    /// <summary>
    /// Set to SaveAndClose only after both checks in btnSaveClose_Click pass; closing by Escape,
    /// Cancel or any other way leaves it at whatever value it already had, which lets the caller
    /// tell a save from a dismissal.
    /// </summary>
    public ExitState ExitState { get; private set; }

    internal RunCreateSpoolSetupDlg(CreateSpoolSettings settings, Document? doc = null)
    {
        // Runs before InitializeComponent so that whatever it adds to the window is already
        // present while the XAML is loaded.
        this.MergeBradeLiaResourceDictionary();
        InitializeComponent();

        _settings = settings;
        DataContext = _settings;

        // Without a document the available draggable settings are left untouched, so the dialog
        // shows whatever list the settings already carry.
        if (doc is not null)
        {
            _settings.SpoolDraggableSettings
                .SetAvailableSettings(GetProjectParameterSettings(doc));
        }
    }

    /// <summary>
    /// Builds the parameters a user can drag into the spool settings: every non-null Definition key
    /// of the document's parameter bindings, minus excluded names and names containing "hanger",
    /// sorted by name, each turned into a text setting. For example, bindings named "Zone",
    /// "Category" and "Pipe Hanger Tag" yield one setting, for "Zone". No bindings, or all of them
    /// excluded, give an empty array; two definitions sharing a name give two entries.
    /// </summary>
    private static DraggableSetting[] GetProjectParameterSettings(Document doc)
    {
        var pDefinitions = new List<Definition>();
        var pSharedPrarameters = doc.ParameterBindings.ForwardIterator();
        while (pSharedPrarameters.MoveNext())
        {
            Definition pDefinition = pSharedPrarameters.Key;
            // Null keys are skipped so that reading Name in the filter below cannot fail on them.
            if (pDefinition != null)
            {
                pDefinitions.Add(pDefinition);
            }
        }

        // A definition passes only if both the exact-name test and the substring test miss.
        // OrderBy uses the default culture-sensitive string comparer, so the order can differ from
        // plain ordinal order.
        return pDefinitions
            .Where(d => !_excludedDefinitionNames.Contains(d.Name)
                && !_excludedDefinitionSubstrings.Any(s => d.Name.IndexOf(
                    s,
                    StringComparison.OrdinalIgnoreCase) >= 0))
            .OrderBy(d => d.Name)
            .Select(d => DraggableSettings.GetTextSetting(d.Name))
            .ToArray();
    }

    /// <summary>
    /// Escape closes the window directly, without running the Save and Close checks, so ExitState
    /// keeps its prior value.
    /// </summary>
    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            Close();
        }
    }

    /// <summary>
    /// Validates the naming setup before accepting the dialog; each failed check shows a Revit task
    /// dialog and returns, leaving the window open and ExitState unchanged.
    /// </summary>
    private void btnSaveClose_Click(object sender, RoutedEventArgs e)
    {
        // User defined naming needs at least one naming token, so an empty SpoolNamingSettings is
        // rejected first, before any token text is inspected.
        if (_settings.IsUserDefinedNaming && _settings.SpoolNamingSettings.IsEmpty())
        {
            TaskDialog.Show("Error", "User Defined Naming is selected but no naming tokens have been specified.");
            return;
        }

        if (_settings.IsUserDefinedNaming)
        {
            // Only tokens whose OriginalName is "Text" are checked, and only when their VisualName
            // is not null; a single invalid VisualName among them rejects the whole save.
            if (_settings.SpoolNamingSettings.SpoolSettings
                .Where(s => s.OriginalName == "Text")
                .Any(s => s.VisualName is not null
                    && Revit_StringValidator.IsInvalid(s.VisualName)))
            {
                // The message lists a backslash and a colon, followed by ProhibittedRevitChars
                // joined with single spaces.
                TaskDialog.Show(
                    "Error",
                    $"Spool name cannot contain any of the following characters\n\\ : {string.Join(" ", ProhibittedRevitChars)}");

                return;
            }
        }

        // Reached only when user defined naming is off or both checks passed.
        ExitState = ExitState.SaveAndClose;
        Close();
    }

    /// <summary>
    /// Closes without changing ExitState, the same as Escape.
    /// </summary>
    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void Prefix_LostFocus(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Handles a mouse button event rather than a click and passes the reset to the settings the
    /// window is bound to; ExitState is not touched.
    /// </summary>
    private void spoolSettingsResetDefaultClick(object sender, MouseButtonEventArgs e)
    {
        _settings.ResetSpoolSettings();
    }

    /// <summary>
    /// Two situations:
    ///     1 - comboBox popup - scroll the combobox icons - dont scroll the whole dialog
    ///     2 - non-opened combobox - scroll dialog - dont let combobox under mouse to change selection.
    /// </summary>
    private void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // An event that an inner handler has already consumed is left alone, so a control that
        // scrolls its own content keeps the wheel.
        if (e.Handled)
        {
            return;
        }

        // A fresh MouseWheelEvent (the bubbling event, not the preview one) copies device,
        // timestamp and delta, so a notch of, say, -120 reaches the outer viewer with the same
        // delta.
        var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = MouseWheelEvent,
            Source = sender
        };

        // Marking the original as handled keeps it from reaching the control under the pointer, so
        // a closed combo box cannot change its selection. The copy is raised on the ScrollViewer
        // that FindParent returns; when it returns null, the wheel input is dropped.
        e.Handled = true;
        ((FrameworkElement)sender).FindParent<ScrollViewer>()?.RaiseEvent(eventArg);
    }
}
