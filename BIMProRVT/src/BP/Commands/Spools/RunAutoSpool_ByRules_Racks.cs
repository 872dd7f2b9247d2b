/*
 * Adds a hidden ribbon entry for the auto-spool command that runs with the rack rules option. The
 * inherited RunAutoSpool logic does the work, and this class supplies only the option and the
 * button description.
 */
using Autodesk.Revit.Attributes;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using JALLEVIO.Commands.Spools;

namespace BP.Commands.Spools
{
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class RunAutoSpool_ByRules_Racks: RunAutoSpool
    {
        /// <summary>
        /// This option value is the only behavioural difference from the non-rack variant, which is
        /// otherwise identical.
        /// </summary>
        internal override AutoSpoolOption AutoSpoolOption => AutoSpoolOption.ByRules_Racks;

        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                BradeLiaButton SButton = new BradeLiaButton()
                {
                    ButtonName = $"RunAutoSpool_ByRules_Racks",
                    ButtonID = Name,
                    GroupName = $"Spools",
                    Order = 7.0,
                    SmallIcon = EmbeddedResource.AutoSpool_16.IntPtr,
                    LargeIcon = EmbeddedResource.AutoSpool_32.IntPtr,
                    ToolTip = RunAutoSpool.ToolTipDes,
                    VisibilityPredicate = () => false
                };

                return SButton;
            }
        }
    }
}
