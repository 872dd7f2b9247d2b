/*
 * Adds attachment families to the selected fabrication hangers and deletes the existing
 * attachments that the new ones replace. RunMethod collects hangers and their current attachments
 * before showing the rules dialog. It opens a transaction group only when the user runs with a
 * rule selected. Placement runs first and fills _placedAttachments, which the delete step reads to
 * match old attachments by position, so the two transactions must keep that order. If either
 * transaction fails, RunMethod returns Failed before the group is assimilated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.Hangers.DataModel;
using ObroLix.Hangers.UI;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.ElementSets;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using Result = Autodesk.Revit.UI.Result;
using BradeLia.XMLSettings;
using ObroLix.HELPERS;

namespace ObroLix.Hangers.Commands
{
    public class HangerAttachments
    {
        private AttachmentRule _selectedRule;
        private List<FabricationPart> _selectedHangers;
        /// <summary>
        /// Pairs each new instance with the definition it was built from; the delete step reads the
        /// definition's insertion point.
        /// </summary>
        private List<(FamilyInstance actual, AttachmentDefintion desired)> _placedAttachments = new List<(FamilyInstance actual, AttachmentDefintion desired)>();
        /// <summary>
        /// Captured before placement, so attachments created by this run are never candidates for
        /// deletion.
        /// </summary>
        private IEnumerable<FamilyInstance> _existingAttachments;
        private IBradeliaCommand_Revit bradeliaCommand_Revit;

        public HangerAttachments(IBradeliaCommand_Revit bradeliaCommand_Revit)
        {
            this.bradeliaCommand_Revit = bradeliaCommand_Revit;
        }

        public Result RunMethod()
        {
            _selectedHangers = getSelectedHangers();
            _existingAttachments = getExistingAttachments(_selectedHangers);
            var settings = new SettingsXML<AttachmentSettings>(bradeliaCommand_Revit.SettingsFolderPath);
            var userInput = updateSettingsFromUI(settings);

            // Cancelling, or running with no rule marked, ends as Succeeded with no model changes,
            // although the settings may already have been saved.
            if (!userInput.usrOK) return Result.Succeeded;
            _selectedRule = userInput.selected;

            using (var transGroup = new TransactionGroup(bradeliaCommand_Revit.Doc, bradeliaCommand_Revit.Name))
            {
                transGroup.Start();

                // Must run before deletion, because deleteReplacedAttachments matches against the
                // _placedAttachments list this step fills.
                if (!executeWithTransaction("Place New Attachments", placeNewAttachments))
                    return Result.Failed;

                if (!executeWithTransaction("Delete Existing Attachments", deleteReplacedAttachments))
                    return Result.Failed;

                transGroup.Assimilate();
            }
            return Result.Succeeded;
        }

        private void placeNewAttachments()
        {
            var factory = new HangerAttachmentFactory(_selectedRule, _selectedHangers);
            _placedAttachments = factory.buildAttachments();
            return;
        }

        private void deleteReplacedAttachments()
        {
            // Matching tolerance, parsed from a text length and read back in its own units by the
            // indexer below.
            var tolerance = new Length("0.1''", LengthUnits.DecimalFeet);

            // An existing attachment counts as replaced when its location point lies within
            // tolerance of any new attachment's desired insertion point. An old attachment sitting
            // at a new one's insertion point is deleted, and one with no new attachment near it is
            // kept.
            bool isPlaced(FamilyInstance existing)
                => _placedAttachments.Any(placed => existing.GetLocationPoint().AsVector3()
                             .IsAlmostEqualTo_Point(placed.desired.InsertionPoint.AsVector3(), tolerance[tolerance.Units]));

            var attachmentIds = _existingAttachments.Where(existing => isPlaced(existing))
                                                    .Select(x => x.Id)
                                                    .ToList();
            bradeliaCommand_Revit.Doc.Delete(attachmentIds);
            return;
        }

        private List<FamilyInstance> getExistingAttachments(List<FabricationPart> hangers)
        {
            var hangerSetFactory = new HangerSetFactory(hangers, bradeliaCommand_Revit.ActiveView);
            // Hanger sets whose Attachments is null or empty are filtered out, so SelectMany never
            // receives a null sequence.
            return hangerSetFactory.GetHangerSets()
                                  .Where(x => x.Attachments?.Any() == true)
                                  .SelectMany(x => x.Attachments)
                                  .ToList();
        }

        private List<FabricationPart> getSelectedHangers() => Selections.GetSelectedOrActiveViewElements(bradeliaCommand_Revit.ActiveUIDoc, true).OfType<FabricationPart>().Where(x => x.IsHanger()).ToList();

        private static (bool usrOK, AttachmentRule selected) updateSettingsFromUI(SettingsXML<AttachmentSettings> settings)
        {
            var dialog = new HangerAttachmentRulesDlg(settings.XMLSettings);
            dialog.ShowDialog();
            // Saving depends only on the dialog's Save flag, so settings persist even when the
            // user does not run.
            if (dialog.Save) settings.SerializeToXML();
            if (dialog.Run == false) return (false, null);
            // Only the first rule marked as selected is used; with none marked, usrOK comes back
            // false.
            var selected = dialog.DataModel.Rules.FirstOrDefault(x => x.IsSelected);
            return (selected != null, selected);
        }

        /// <summary>
        /// Runs the action in its own named transaction. Any exception is logged, the transaction
        /// is rolled back and false is returned, which lets RunMethod stop before the next step.
        /// </summary>
        private bool executeWithTransaction(string transactionName, Action action)
        {
            using (var trans = new Transaction(bradeliaCommand_Revit.Doc, transactionName))
            {
                trans.Start();
                try
                {
                    action();
                    trans.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, $"{bradeliaCommand_Revit.ClassName} - Transaction \"{transactionName}\" failed");
                    trans.RollBack();
                    return false;
                }
            }
        }
    }
}
