/*
 * Adds a developer auto-spool entry that breaks spools at disconnects and at elements matching a
 * picked select-all-like search. RunAutoSpool supplies the behaviour, and this subclass provides
 * the built-in option, its own tooltip and a hidden button.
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
    public class RunAutoSpool_BySelectAllLikeSearch : RunAutoSpool
    {
        /// <summary>
        /// Kept static so the button getter can read it without an instance. It is separate from
        /// RunAutoSpool.ToolTipDes, which this class hides.
        /// </summary>
        internal static string ToolTipDes = "Creates Spools that Break as Disconnects and Elements that pass the picked Select All Like Search.";

        /// <summary>
        /// Selects the built-in select-all-like rule set for the inherited spooling run.
        /// </summary>
        internal override AutoSpoolOption AutoSpoolOption => AutoSpoolOption.ByRules_BuiltIn_SelectAllLike;

        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                BradeLiaButton SButton = new BradeLiaButton()
                {
                    ButtonName = $"(Dev) Auto Spool\nBreak by Select All Like",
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
