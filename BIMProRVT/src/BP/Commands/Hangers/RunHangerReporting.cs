/*
 * Defines a ribbon command that reports on selected hangers. Its flags say it needs no network,
 * job or package, Button describes a split button in the "ITM Hangers" group, and RunMethod passes
 * this command to a new HangerReporting object and returns that object's result.
 */
using DocumentFormat.OpenXml.Wordprocessing;
using HangerWorksPro_Revit;
using Hangers_Revit.Commands;
using BradeLia.UI.Extensions;
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using BradeLia.Revit.Utilities;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Events;
using System.Windows.Threading;
using DocumentFormat.OpenXml.Office.CustomUI;
using System.Windows;
using BradeLia.Revit.Ribbon;
using ObroLix.HELPERS;

namespace BP.Commands.Hangers
{
    /// <summary>
    /// With manual transaction mode, Revit opens no transaction around the command, so the code it
    /// calls must start its own before changing the model.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunHangerReporting : IBIMProCommand
    {
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        internal static string ToolTipDes = "Creates a report of selected hangers.";

        /// <summary>
        /// Being expression-bodied, this property builds a new split button on every read.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaSplitButton
        {
            ButtonName = "ITM Hanger\nReporting",
            ButtonID = Name,
            GroupName = "ITM Hangers",
            SplitName = "ITM Hangers",
            Order = 1.5,
            SmallIcon = EmbeddedResource.HangerReporting_16.IntPtr,
            LargeIcon = EmbeddedResource.HangerReporting_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.HangerReporting_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.HangerReporting_16_Dark.IntPtr,
            ToolTip = ToolTipDes, 
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        private protected override Result RunMethod() => new HangerReporting(this).RunHangerReporting();

    }
}
