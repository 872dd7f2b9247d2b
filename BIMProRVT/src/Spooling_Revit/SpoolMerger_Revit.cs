/*
 * Static merge routine that moves the members of secondary assemblies into a primary assembly
 * inside a single transaction group. Weights are summed before the secondaries are broken apart,
 * the freed member ids are added to the primary, and its spool and package parameters are
 * rewritten from them. After the merge transaction, the primary is recolored in the view that was
 * active on entry, the selection is cleared, and the group is assimilated into a single undo step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Data;
using System.Collections.Generic;
using System.Linq;
using Spooling_Revit;
using Autodesk.Revit.DB.Structure;
using BradeLia;
using BradeLia.Revit;
using ZalraVel;
using BradeLia.XMLSettings;
using EvteRex.DataModels.Colors;
using Revit_Core.Controllers;
using BradeLia.Revit.Utilities;
using ObroLix.Spools;

namespace Spooling_Revit
{
    /// <summary>
    /// A class to merge Revit Assemblies
    /// </summary>
    internal class SpoolMerger_Revit
    {
        /// <summary>
        /// Performs the Spool-to-Spool merge by consuming break operations in 
        /// <see cref="SpoolBreakingService"/> to remove all member components from the
        /// secondary assemblies and adding them to the primary assembly.
        /// </summary>
        /// <param name="uiDocument"></param>
        /// <param name="primaryAssembly"></param>
        /// <param name="secondaryAssemblies"></param>
        internal static void MergeSpools(UIDocument uiDocument, AssemblyInstance primaryAssembly, List<AssemblyInstance> secondaryAssemblies)
        {
            var document = uiDocument.Document;
            // The view is captured before any changes, so coloring targets the view that was
            // active when the merge started.
            var autoColorView = uiDocument.ActiveView;

            using(var transactionGroup = new TransactionGroup(document, "Merge Spools group"))
            {
                transactionGroup.Start();

                //Suppress the WarningMessagePopup for the unsheet/unplace assembly process
                using (var Suppress = BradeLia.Revit.Application.WarningSuppressions.SuppressBreakSpoolWarning(uiDocument.Application))
                {
                    TransactionUtils.WrapInTransaction(document, () =>
                    {
                        // Weights are read before the secondaries are broken; for example, a
                        // primary of 10 and secondaries of 4 and 6 give 20.
                        var totalWeight = GetWeight(primaryAssembly) + GetWeight(secondaryAssemblies.ToArray());
                        var assemblyMembers = SpoolBreakingService.BreakSpools(uiDocument, secondaryAssemblies);
                        //update the shadow parameters to include the packages

                        primaryAssembly.AddMemberIds(assemblyMembers);

                        // The combined weight is written onto the primary.
                        SpoolHelpers_Revit.SetSpoolParameters(document, primaryAssembly, null, totalWeight);
                        SpoolHelpers_Revit.UpdatePackageParameters(document, primaryAssembly, assemblyMembers.Select(id => document.GetElement(id)));
                    }, "Merge Spools"); //needs to be the Revit transaction name. 
                }
                //Color the merged spool.

                var firstColorOptions = new List<ColorSelection>();
                var spoolColorSettings = new SettingsXML<ColorSpoolsSettings>(BradeLia.Revit.Application.RevitRunTime.SettingsFileLocation);
                // An empty settings list is filled with defaults before it is converted to color
                // selections.
                if (!spoolColorSettings.XMLSettings.Settings.Any())
                {
                    spoolColorSettings.XMLSettings.GetDefaultSettings();
                }
                firstColorOptions.convertSettingToSelection(spoolColorSettings.XMLSettings.Settings);
                // Only the primary assembly's id is passed for coloring.
                var colorController = new Color_Controller_Revit(uiDocument, ColorCommand.SpoolCreator, firstColorOptions, new List<ElementId> { primaryAssembly.Id }, autoColorView);

                colorController.ApplyColor();

                ResetSelection(uiDocument);
                // Assimilate folds the merge and coloring transactions into one undo entry that
                // carries the group's name.
                transactionGroup.Assimilate();
            }
        }
        private static double GetWeight(params AssemblyInstance[] assemblyInstances)
        {
            var weight = (double)0;
            foreach (var assemblyInstance in assemblyInstances)
            {
                // An assembly without this parameter makes get_Parameter return null, so the
                // AsDouble call throws.
                var weightValue = assemblyInstance.get_Parameter(KeyDefs.BIMPro.m_weight.GUID).AsDouble();
                weight += weightValue;
            }

            return weight;
        }
        private static void ResetSelection(UIDocument uiDocument)
        {
            // Setting an empty id list clears the current selection.
            uiDocument.Selection.SetElementIds(new List<ElementId>());
        }
    }

}
