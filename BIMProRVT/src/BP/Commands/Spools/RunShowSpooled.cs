/*
 * Colours the active view's elements to show whether they are spooled, or strips those graphic
 * overrides, inside a single Revit transaction. A dictionary keyed by view id decides between the
 * two paths and records the choice. A progress form advances after each step. On success the
 * transaction is committed. Any exception rolls back, is logged and is not rethrown, so the
 * command reports Succeeded either way.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.BRADELIA.WPF;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using Revit_Core.Utilities;
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using BradeLia.Revit.Utilities;

namespace BP.Commands.Spools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunShowSpooled : IBIMProCommand
    {
        internal static string ToolTipDes = "The Show Spooled command allows you to visually identify which elements in your BIM model are spooled. When running this command, all spooled elements will be colored blue, while elements that are not spooled will be colored red. This makes it easy to distinguish between spooled and non-spooled elements at a glance.\n\nHow to Use:\n1.   Activate the \"Show Spooled\" command.\n2.   The tool will automatically color all spooled elements blue and all non-spooled elements red.";

        /// <summary>
        /// These get-only auto-properties have no initialiser, so all three return false.
        /// </summary>
        internal override bool RequireNetwork { get; }
        internal override bool RequireJob { get; }
        internal override bool RequirePackage { get; }

        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {

                BradeLiaButton SButton = new BradeLiaStackedSplitButton()
                {
                    ButtonName = "Show\nSpooled",
                    ButtonID = Name,
                    GroupName = "Spools",
                    SplitName = "Colors",
                    Order = 5.4,
                    SmallIcon = EmbeddedResource.IsSpooled32_Variation.IntPtr,
                    LargeIcon = EmbeddedResource.IsSpooled32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.IsSpooled32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.IsSpooled32_Dark_Variation.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
                };

                return SButton;
            }
        }

        private protected override Result RunMethod()
        {
            Document _doc = this.ActiveUIDoc.Document;

            View _activeView = this.ActiveUIDoc.Document.ActiveView;

            // Records, per view id, whether the coloring path was taken. It is read and then
            // updated within this run.
            Dictionary<ElementId, bool> _showSpooled = new Dictionary<ElementId, bool>();

            // Created before the transaction so it can be closed on both the commit path and the
            // catch path.
            ProgressForm _pf = new ProgressForm("Show Spooled", $"Coloring Spooled Elements:\n", 3, false, true, true);
            using (Transaction tG = new Transaction(_doc, "Show Spooled"))
            {
                tG.Start();

                try
                {
                    // Takes every element in the active view, not just the current selection,
                    // despite the variable name.
                    List<Element> _selectedElements = _doc.GetActiveViewElements();

                    // With no entry for the active view, the colouring path is taken. An existing
                    // entry is inverted to choose the other path.
                    Boolean _showSpool = true;
                    if (_showSpooled.ContainsKey(_activeView.Id))
                    {
                        _showSpool = !_showSpooled[_activeView.Id];
                    }

                    _pf.Increment();

                    if (_showSpool)
                    {
                        GraphicUtils_Revit.ShowSpooled(_doc, _activeView, _selectedElements);
                    }
                    else
                    {
                        // Strip is called for its effect on the view, and its return value is
                        // ignored.
                        _ = GraphicUtils_Revit.Strip(_activeView, _selectedElements);
                    }

                    _pf.Increment();

                    // This branch avoids Dictionary.Add, which throws on a duplicate key, when the
                    // view already has an entry.
                    if (_showSpooled.ContainsKey(_activeView.Id))
                    {
                        _showSpooled[_activeView.Id] = _showSpool;
                    }
                    else
                    {
                        _showSpooled.Add(_activeView.Id, _showSpool);
                    }

                    // Commit happens before the form closes, so the overrides are saved before the
                    // progress display goes away.
                    _ = tG.Commit();

                    _pf.Close();
                }
                catch (Exception ex)
                {
                    // Rolling back undoes any overrides applied before the failure, and the form
                    // is closed so it does not stay open.
                    _ = tG.RollBack();
                    _pf.Close();
                    Log.Instance.Error(ex);
                }
            }

            // Returned after both success and a caught exception, because errors are only logged
            // here.
            return Result.Succeeded;
        }
    }
}
