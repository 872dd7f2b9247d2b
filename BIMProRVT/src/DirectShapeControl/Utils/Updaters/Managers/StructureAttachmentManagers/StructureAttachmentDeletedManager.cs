/*
 * Re-checks hangers after elements are deleted. If the updater reports any deletion, it visits
 * every DirectShape hanger in the document and calls TryUpdateHanger on those whose rod attachment
 * settings Attachable.IsAutomatic accepts.
 */
namespace DirectShapeControl.Utils.Updaters.Managers.StructureAttachmentManagers
{
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using DirectShapeControl.Attachment;
    using DirectShapeControl.Model.Hangers;
    using System.ComponentModel.Composition;
    using System.Linq;

    [Export(typeof(StructureAttachmentManager))]
    internal class StructureAttachmentDeletedManager : StructureAttachmentManager
    {
        public override void Handle(UpdaterData data)
        {
            Document document = data.GetDocument();
            // Deleted ids are never matched against hangers. One deletion of any kind causes every
            // hanger to be checked.
            if (data.GetDeletedElementIds().Any())
            {
                foreach (DirectShape hanger in HangerUtils.GetAllDirectShapeHangers(document))
                {
                    HangerSettings hangerSettings = HangerParametersUtils.GetHangerProperties(hanger);
                    // Only the rod attachment's type and its stored unique id decide whether the
                    // hanger is updated.
                    if (Attachable.IsAutomatic(hangerSettings.RodAttachmentSettings.Type, hangerSettings.RodAttachmentSettings.AttachedToUniqueId))
                    {
                        TryUpdateHanger(hanger);
                    }
                }
            }
        }
    }
}
