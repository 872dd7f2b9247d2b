/*
 * Moves user-picked members out of an existing spool assembly into a new spool. Divide asks for a
 * pick, keeps only members of the source assembly, and refuses if the source would be left with no
 * countable member. It then removes them in one transaction and builds a new spool from them with
 * saved creation settings. A second transaction sets the source spool's parameters again and
 * copies package and job properties onto the new spool. A selection filter admitting only assembly
 * instances is also defined here.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS;
using ObroLix.Spools;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spooling_Revit
{
    internal static class SpoolDivider
    {
        internal static void Divide(
          UIApplication app,
          AssemblyInstance sourceAssembly,
          IBradeliaCommand_Revit command,
          ViewController viewController)
        {
            UIDocument uiDocument = app.ActiveUIDocument;
            Document document = uiDocument.Document;
            // Membership is tested through each picked element's AssemblyInstanceId, so picks of
            // loose elements or members of other spools are dropped.
            List<ElementId> selectedElementIds = SelectElements(uiDocument)?.Where<ElementId>(x => document.GetElement(x).AssemblyInstanceId.Equals(((Element)sourceAssembly).Id)).ToList<ElementId>();
            // Only picked members of the source spool are kept. A cancelled pick, or one with no
            // such member, leaves the model untouched.
            if (!(selectedElementIds is null || !selectedElementIds.Any<ElementId>()))
            {
                // Only members outside CategoryHelpers.InvalidCatsForCalcs count toward the
                // emptiness check. With three countable members, picking all three shows the
                // warning and stops, while picking two proceeds. If no member is countable, the
                // division always proceeds.
                List<Element> countable = ElementSelections.GetMembers(sourceAssembly, ((Element)sourceAssembly).Document, false).Where<Element>(x => !CategoryHelpers.InvalidCatsForCalcs.Contains((BuiltInCategory)ElementIdExtensions.GetValue_Integer(x.Category.Id))).ToList<Element>();
                int count = countable.Count;
                if (count > 0 && countable.All<Element>(x => selectedElementIds.Contains(x.Id)))
                    TaskDialog.Show("Divide Spools", "All elements in the spool have been selected. Please ensure that at least one element remains in the original spool to proceed with the division. Adjust your selection and try again.");
                else
                {
                    List<Element> elements = ElementSelections.GetElements(document, selectedElementIds, false);
                    // Removal is committed in its own transaction before the new spool is built,
                    // since Revit lets an element belong to only one assembly.
                    TransactionUtils.WrapInTransaction(document, () => sourceAssembly.RemoveMemberIds((ICollection<ElementId>)selectedElementIds), "Remove divided elements from assembly");
                    CreateSpoolSettings xmlSettings = new SettingsXML<CreateSpoolSettings>(command.SettingsFolderPath, (string)null, (string)null, true).XMLSettings;
                    AssemblyInstance newSpool = SpoolCreator.runCreateSpool(app.ActiveUIDocument, elements, xmlSettings, true);
                    // By the time this throws, the removal transaction has already committed, so
                    // the source spool keeps its reduced membership.
                    if (newSpool is null || !((Element)newSpool).IsValidObject)
                        throw new InvalidOperationException("New spool has not been created");
                    TransactionUtils.WrapInTransaction(document, () =>
                    {
                        // The source spool's parameters are set again now that its membership has
                        // changed, and the new spool's own name is stored in its spool-name
                        // property.
                        SpoolHelpers_Revit.SetSpoolParameters(document, sourceAssembly, (List<Element>)null, new double?());
                        ElementProperty_Extensions.GetProperty((IElementPropertyDefinition)PropDefs.BIMPro.m_spool_name, (Element)newSpool).WriteValue(((Element)newSpool).Name, false);
                        // The package id and name and the job id, number and name of the new spool
                        // are given the source spool's values.
                        SpoolDivider.WriteProperties(sourceAssembly, (Element)newSpool, PropDefs.BIMPro.m_package_id, PropDefs.BIMPro.m_package_name, PropDefs.BIMPro.m_job_id, PropDefs.BIMPro.m_job_number, PropDefs.BIMPro.m_job_name);
                    }, "Update new divided assembly parameters");
                }
            }
        }

        private static List<ElementId> SelectElements(UIDocument uiDocument)
        {
            IList<Reference> source = uiDocument.Selection.PickObjects(ObjectType.Element, "Select the items to remove from the selected spool.");
            return source is null ? (List<ElementId>)null : source.Select<Reference, ElementId>(a => a.ElementId).ToList<ElementId>();
        }

        /// <summary>
        /// Copies each definition in argument order, each one as a separate read from source and
        /// write to target.
        /// </summary>
        private static void WriteProperties(
          Element source,
          Element target,
          params SharedParameterDefinition[] definitions)
        {
            BradeLia.Net.Extensions.System_Classes.CollectionExtensions.ForEach<SharedParameterDefinition>((IEnumerable<SharedParameterDefinition>)definitions, def => SpoolDivider.WriteProperty(source, target, def));
        }

        private static void WriteProperty(
          Element source,
          Element target,
          SharedParameterDefinition definition)
        {
            // The value read from source is written to target unchanged.
            object value = ElementProperty_Extensions.GetProperty((IElementPropertyDefinition)definition, source).ReadValue(false);
            ElementProperty_Extensions.GetProperty((IElementPropertyDefinition)definition, target).WriteValue(value, false);
        }
    }

    /// <summary>
    /// Limits a pick to assembly instances, while AllowReference puts no limit on references.
    /// </summary>
    internal class SpoolElementFilter : ISelectionFilter
    {
        public bool AllowElement(Element element) => element is AssemblyInstance;

        public bool AllowReference(Reference reference, XYZ position) => true;
    }
}
