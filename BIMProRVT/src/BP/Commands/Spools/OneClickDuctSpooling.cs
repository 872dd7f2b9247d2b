/*
 * A Revit command that takes all of its spooling behaviour from RunAutoSpool and sets only two
 * things: the auto-spool option, which uses the built-in rules for elements with olets and taps,
 * and the split ribbon button that starts it. Transactions and regeneration are manual, so the
 * inherited code must open and manage its own.
 */
#region Using
using Autodesk.Revit.Attributes;
using System.Windows;
using System;
using System.Resources;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using JALLEVIO.Commands.Spools;

#endregion

namespace BP.Commands.Spools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class OneClickDuctSpooling : RunAutoSpool
    {
        #region Ribbon Stuff
        /// <summary>
        /// Declared with new, so it hides the base class member of the same name; the Button below
        /// reads this text for its tooltip.
        /// </summary>
        internal new static String ToolTipDes = "Creates One Spool per Element, With Taps and OLets merged into Mains.";

        internal override AutoSpoolOption AutoSpoolOption => AutoSpoolOption.ByRules_BuiltIn_ElementsWithOletsAndTaps;

        /// <summary>
        /// The getter builds a new button object on each access rather than caching one.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaSplitButton
        {
            ButtonName = "One-Click\nDuct Spooling",
            ButtonID = Name,
            SplitName = "Create Spool",
            GroupName = "Spools",
            Order = 1.4,
            SmallIcon = EmbeddedResource.AutoSpool_16.IntPtr,
            LargeIcon = EmbeddedResource.AutoSpool_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.AutoSpool_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.AutoSpool_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault()
        };

        #endregion
    }
}
