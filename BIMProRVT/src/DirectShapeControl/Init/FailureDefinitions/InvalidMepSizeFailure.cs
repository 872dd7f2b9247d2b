/*
 * Warns that hangers have no rule for a new MEP size, builds the size summary shown in that
 * warning, and runs a dialog loop that can open the hanger rules editor before the user decides.
 * ObtainMessage is static and only formats text. ProcessFailure replaces the base dialog with one
 * that adds a 'Hanger Rules' button, then posts the failure or runs the caller's action. The
 * protected constructor that takes a message and severity lets a subclass register its own
 * definition while keeping this behaviour.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Utils;
using DirectShapeModel.Enums;
using Galrinix.Revit;
using BradeLia.Maths.Units;
using BradeLia.Revit.FabricationServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DirectShapeControl.Init.FailureDefinitions
{
    internal class InvalidMepSizeFailure : FailureController
    {
        private static InvalidMepSizeFailure _instance;

        protected override string WarningPrimaryMessage { get; set; } = "No hanger rule exists for the selected size.\n Please update your Hanger Rules to include this size before placing hangers.";
        protected override string WarningSecondaryMessage { get; set; } = "Choose 'Cancel' to rollback.";
        protected override string IgnoreButton => null;
        protected override Guid FailureDefinitionGuid => new Guid("E4784581-0C41-48FB-8D71-F3631793D253");

        protected InvalidMepSizeFailure() : base("Hangers do not support new MEP's size(s).", FailureSeverity.Warning) { }

        protected InvalidMepSizeFailure(string message, FailureSeverity severity) : base(message, severity) { }

        /// <summary>
        /// Groups the elements by built-in category and writes, for each group, the category name,
        /// its distinct widths in ascending order as fractional inches, the distinct service
        /// abbreviations, and the distinct materials in parentheses. Widths arrive in decimal feet:
        /// 0.5 and 0.25 are ordered to 0.25, 0.5, converted to 3 and 6 inches, and shown as
        /// Length.DisplayValue formats them. Services and materials come only from FabricationPart
        /// elements, and other elements yield null, which is filtered out. A part whose service is
        /// not found adds an empty entry.
        /// </summary>
        internal static string ObtainMessage(Document document, List<Element> invalidGalrinix)
        {
            var result = invalidGalrinix.GroupBy(mep => mep.Category.BuiltInCategory,
                mep => mep,
                (cat, galrinix) => new
                {
                    Category = document.Settings.Categories[cat].Name,
                    Galrinix = galrinix
                });

            string message = string.Empty;
            foreach (var i in result)
            {
                message += $"{i.Category}: ";
                message += string.Join(", ", i.Galrinix.Select(mep => mep.GetMainPrimaryMepSize().Width).OrderBy(w => w).Select(w =>
                {
                    var length = new Length(new Length(w, LengthUnits.DecimalFeet)[LengthUnits.DecimalInches], LengthUnits.FractionalInches);
                    return length.DisplayValue;
                }).Distinct());

                message += " ";

                var fabManager = new FabricationServicesManager(document);
                message += string.Join(", ", i.Galrinix.Select(mep =>
                {
                    if (mep is FabricationPart fabricationPart)
                    {
                        return fabManager.GetServices().FirstOrDefault(s => s.ServiceId == fabricationPart.ServiceId)?.Abbreviation ?? string.Empty;
                    }
                    return null;
                }).Where(m => m is not null).Distinct());

                var mat = string.Join(", ", i.Galrinix.Select(mep =>
                {
                    if (mep is FabricationPart fabricationPart)
                    {
                        return fabManager.GetPartMaterial(fabricationPart.Material);
                    }
                    return null;
                }).Where(m => m is not null).Distinct());

                if (!string.IsNullOrEmpty(mat))
                {
                    message += $"({mat})";
                }
            }

            return message;
        }

       
        internal static InvalidMepSizeFailure Initialize()
        {
            if (_instance == null)
            {
                _instance = new InvalidMepSizeFailure();
            }

            return _instance;
        }

        /// <summary>
        /// Shows the dialog again while the 'Hanger Rules' button was used in the last pass and the
        /// rules window has not yet set isFinished through its callback. A pass without that button
        /// ends the loop at once.
        /// </summary>
        internal override bool ProcessFailure(Document document, Action action = null)
        {
            bool isFinished = default;
            bool ignore = default;
            bool actionWasUsed = default;
            do
            {
                // Reset on each pass, so only the final dialog decides whether the action below
                // runs.
                actionWasUsed = default;
                ignore = !BRADELIA.WPF.Dialogs.BradeLiaMessageDlg.Show("SOLBENEX Hangers Message", WarningPrimaryMessage, 
                    "No Hanger Rule Found", WarningSecondaryMessage,
                    IgnoreButton, "Cancel", TextAlignment.Center, "Hanger Rules",
                    () =>
                    {
                        actionWasUsed = true;
                        var pr = HangerPlacementRuleWindowUtils.GetPlacementRulesCollection(document);
                        HangerPlacementRuleWindowUtils.SetupPlacementRules(pr, document, Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive), 
                            (a, args) => isFinished = true);
                    }).GetValueOrDefault();

                isFinished = isFinished || !actionWasUsed;
            } while (!isFinished);

            if (ignore)
            {
                if (FailureMessage is not null)
                {
                    document.PostFailure(FailureMessage);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // The action runs only when the user opened the hanger rules during the final pass
                // and then chose not to ignore.
                if (action is not null && actionWasUsed) { action.Invoke(); }
            }

            return ignore;
        }
    }
}
