/*
 * Acts as an updater command that marks spool assemblies out of date when they change. Create
 * builds the action; if construction throws, it logs the error and returns null. isUpdateNeeded
 * checks whether any modified id resolves to a live assembly element. performUpdate then sets the
 * FpSpoolOutOfDate parameter only on modified assemblies that have a spool view sheet.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Parameters;
using ObroLix.Spools;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ViewFrames_Revit
{
    /// <summary>
    /// Marks spool sheets out of date when their assemblies are modified
    /// </summary>
    class SpoolSheet_UpdaterAction : IBIMProUpdaterCommand
    {
        public override string Name
        {
            get
            {
                return "SpoolSheet Updater";
            }
        }

        private SpoolSheet_UpdaterAction(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
        {
            AddedIds = addedIds;
            DeletedIds = deletedIds;
            ModifiedIds = modifiedIds;
        }

        public static SpoolSheet_UpdaterAction Create(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
        {
            // Callers must check for null, because a failed construction is logged and not
            // rethrown.
            SpoolSheet_UpdaterAction action = null;
            try
            {
                action = new SpoolSheet_UpdaterAction(addedIds, deletedIds, modifiedIds);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return action;
        }

        public override bool isUpdateNeeded()
        {
            // Any stops at the first modified element that is a valid assembly.
            return ModifiedIds.Any(p => isValidAssembly(Doc.GetElement(p)));
        }

        public override void performUpdate(Document doc)
        {
            // OfType drops ids that resolve to null or to elements that are not assemblies.
            var assemblies = ModifiedIds.Select(p => Doc.GetElement(p)).OfType<AssemblyInstance>().ToList();
            // All sheets are collected once and reused for every assembly, rather than being
            // queried again for each one.
            var sheets = new FilteredElementCollector(doc).OfClass(typeof(ViewSheet)).Cast<ViewSheet>().ToList();
            foreach (var assembly in assemblies)
            {
                if (SpoolHelpers_Revit.GetSpoolViewSheet(assembly, sheets) != null)
                {
                    ParameterHelpers.SetParameterValue(assembly.get_Parameter(KeyDefs.BIMPro.FpSpoolOutOfDate.GUID), 1, "Yes", true);
                }
            }
        }

        private bool isValidAssembly(Element element)
        {
            // The category is compared by its integer id against OST_Assemblies. A null, deleted
            // or uncategorised element counts as not an assembly.
            if (element == null || !element.IsValidObject || element.Category == null || element.Category.Id.GetValue_Integer() != (int)BuiltInCategory.OST_Assemblies)
            {
                return false;
            }
            return true;
        }
    }
}
