/*
 * Adds a developer auto-spool entry that breaks spools at disconnects and at elements the user
 * selected as break points. The inherited RunAutoSpool behaviour runs with the selected-break-ids
 * option, and the ribbon button stays hidden.
 */
using Autodesk.Revit.Attributes;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using JALLEVIO.Commands.Spools;
using System;

namespace BP.Commands.Spools
{
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunAutoSpool_BySelectedBreakElements : RunAutoSpool
    {
        /// <summary>
        /// This string is interpolated but has no placeholders, so it is used exactly as written.
        /// </summary>
        internal static string ToolTipDes = $"Creates Spools that Break as Disconnects and Selected Break Elements.";

        /// <summary>
        /// Selects the built-in rule set that uses the selected break element ids.
        /// </summary>
        internal override AutoSpoolOption AutoSpoolOption => AutoSpoolOption.ByRules_BuiltIn_SelectedBreakIds;

        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {

                BradeLiaButton SButton = new BradeLiaButton()
                {
                    ButtonName = $"(Dev) Auto Spool\nBreak by Selection",
                    ButtonID = Name,
                    GroupName = $"Spools",
                    Order = 7.0,
                    SmallIcon = EmbeddedResource.AutoSpool_16.IntPtr,
                    LargeIcon = EmbeddedResource.AutoSpool_32.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => false
                };

                return SButton;
            }
        }
    }
}
