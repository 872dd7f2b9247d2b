/*
 * Breaks spool assemblies back into loose elements and deletes the views and sheets that belonged
 * to them. BreakSpools disassembles each instance, keeps the freed member ids, then passes the
 * same instances to RemoveSpoolViews. RemoveSpoolViews gathers the matching views and deletes them
 * unless that would remove every open view. Neither step opens a transaction, so callers must
 * already hold one on the document.
 */
#nullable disable
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using ObroLix.Spools;
using System.Collections.Generic;
using System.Linq;

namespace Spooling_Revit
{
    class SpoolBreakingService
    {
        /// <summary>
        /// Returns the ids freed by disassembly even when view deletion is refused. Null or empty
        /// input returns an empty list without touching the model.
        /// </summary>
        public static List<ElementId> BreakSpools(
          UIDocument uiDocument,
          List<AssemblyInstance> assemblyInstances)
        {
            if (assemblyInstances == null || assemblyInstances.Count == 0)
                return new List<ElementId>();
            List<ElementId> memberIds = assemblyInstances.SelectMany<AssemblyInstance, ElementId>(a => a.Disassemble()).ToList<ElementId>();
            SpoolBreakingService.RemoveSpoolViews(uiDocument, assemblyInstances);
            return memberIds;
        }

        public static List<ElementId> RemoveSpoolViews(UIDocument uiDocument, List<AssemblyInstance> assemblyInstances)
        {
            Document document = uiDocument.Document;
            // All views are collected once and tested against every spool, so a view matching
            // several spools is added once per match.
            List<View> allViews = new FilteredElementCollector(document).OfClass(typeof(View)).Cast<View>().ToList<View>();
            List<View> _viewsToDelete = new List<View>();
            using (List<AssemblyInstance>.Enumerator enumerator = assemblyInstances.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    AssemblyInstance _spool = enumerator.Current;
                    var spoolViews = allViews.Where<View>(p =>
                    {
                        // A view belongs to the spool when it is tied to the assembly, when its
                        // name is the assembly type name or starts with it followed by a space, as
                        // in "SP-1 - 3D" (trimmed, case-insensitive), or
                        // when it is a sheet whose number equals the spool name.
                        if (p.AssociatedAssemblyInstanceId == ((Element)_spool).Id || SpoolBreakingService.NameStartsWithSpool(((Element)p).Name, _spool.AssemblyTypeName))
                            return true;
                        return p is ViewSheet sheet && sheet.SheetNumber == ((Element)_spool).Name;
                    });
                    _viewsToDelete.AddRange(spoolViews);
                }
            }
            // Deletion is refused only when the active view is in the set and no open view lies
            // outside it. With only "SP-1 - 3D" open it stops, but an open floor plan lets it go
            // ahead.
            if (_viewsToDelete.Any<View>(x => ((Element)x).Id == ((Element)document.ActiveView).Id) && uiDocument.GetOpenUIViews().FirstOrDefault<UIView>(x => !_viewsToDelete.Select<View, ElementId>(y => ((Element)y).Id).Contains<ElementId>(x.ViewId)) == null)
            {
                string message = "Currently opened views must be deleted to break this spool. Open another view to break this spool.";
                TaskDialog.Show("Open New View", message);
                BradeLia.Logging.Log.Instance.Info(message);
                return new List<ElementId>();
            }
            // Null views and views that are no longer valid are dropped before deleting. The
            // returned ids come from Document.Delete, so they can include dependent elements
            // deleted along with the views.
            List<ElementId> liveViewIds = _viewsToDelete.Where<View>(p => p != null && ((Element)p).IsValidObject).Select<View, ElementId>(p => ((Element)p).Id).ToList<ElementId>();
            return document.Delete((System.Collections.Generic.ICollection<ElementId>)liveViewIds).ToList<ElementId>();
        }

        /// <summary>
        /// Requires a whole-word match: "SP-1 3D" matches type "sp-1", but "SP-10" does not,
        /// because the character after the four-character prefix is '0', not whitespace.
        /// </summary>
        private static bool NameStartsWithSpool(string viewName, string typeName)
        {
            string name = viewName.Trim().ToLower();
            string prefix = typeName.Trim().ToLower();
            return name.StartsWith(prefix) && (name.Length == prefix.Length || char.IsWhiteSpace(name[prefix.Length]));
        }
    }
}
