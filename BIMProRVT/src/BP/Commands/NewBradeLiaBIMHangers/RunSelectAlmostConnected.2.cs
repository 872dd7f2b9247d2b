/*
 * Declares a developer traverse command for hangers that reports success when run. Its split
 * button sits in the "Traverse" split at Order 100.6, and its visibility predicate returns false
 * in every case. RunMethod forwards to SelectAlmostConnected, whose result becomes the command's
 * result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using BradeLia.Revit.Ribbon;
using RestSharp.Validation;
using System;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunSelectAlmostConnected : ObroLix.HELPERS.IBIMProCommand
    {
        internal static string ToolTipDes = "Traverse almost connected";
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }
        /// <summary>
        /// A new split button is built on each read; RunSelectConnected shares the same "Traverse"
        /// split name and icons, with Order 100.5.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaSplitButton
                {
                    ButtonName = "(Dev) Select Almost Connected",
                    ButtonID = Name,
                    SplitName = "Traverse",
                    GroupName = "New BRADELIA BIM Hangers",
                    Order = 100.6,
                    // Icons light
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.RackHangerPlacement_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.RackHangerPlacement_32.IntPtr,
                    // Icons dark
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.RackHangerPlacement_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.RackHangerPlacement_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => false
                };
            }
        }

        /// <summary>
        /// Whatever SelectAlmostConnected returns flows straight out as the command's Result.
        /// </summary>
        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            return SelectAlmostConnected();
        }

        /// <summary>
        /// Returns Succeeded directly; no transaction is opened and Doc is not read.
        /// </summary>
        private protected Autodesk.Revit.UI.Result SelectAlmostConnected()
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
