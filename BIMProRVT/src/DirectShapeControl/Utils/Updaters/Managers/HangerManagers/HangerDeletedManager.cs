/*
 * Repairs hanger settings after elements are deleted. HangerReferenceCache maps each deleted id to
 * the hangers aligned to it. If any deleted id has no cached hangers, every direct shape hanger in
 * the document is checked instead. For each hanger, a rod attachment to a missing element is reset
 * and MEP ids that no longer resolve are dropped. The settings are then saved and the hanger is
 * realigned from its origin.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Static;
using DirectShapeControl.Utils.Cache;
using BradeLia.Logging;
using BradeLia.Revit.Extensions;
using Galrinix.Revit;

namespace DirectShapeControl.Utils.Updaters.Managers.HangerManagers
{
    [Export(typeof(HangerManager))]
    class HangerDeletedManager : HangerManager
    {
        public override int Order => 3;

        public HangerDeletedManager() { }

        public override void Handle(UpdaterData data)
        {
            var document = data.GetDocument();
            var deletedIds = data.GetDeletedElementIds();

            // A pass with no deletions does nothing.
            if (deletedIds.Any())
            {
                // some or one of direct shape hangers has been deleted;
                // this provides more light alignment for the most of cases  
                // to handle cases when users select and delete several or one mep element with run; 
                // or to prevent heavy cycles such as calc for all hangers in the model
                var hangerIds = new List<string>();
                var cache = HangerReferenceCache.Instance(document);
                var cacheMissDetected = false;
                foreach (var id in deletedIds)
                {
                    // An empty cache result cannot be told apart from an element no hanger
                    // referenced. For example, deleting A (hangers h1, h2) and B (none) sets the
                    // flag and falls back to a full scan.
                    var ids = cache.GetAlignedHangerIds(id);
                    if (ids.Any())
                        hangerIds.AddRange(ids);
                    else
                        cacheMissDetected = true;
                }

                // Distinct ensures a hanger aligned to several deleted elements is processed once.
                hangerIds = hangerIds.Distinct().ToList();
                ExceptionsExtensions.RunSafe(() =>
                    {
                        var affectedHangers = cacheMissDetected
                            ? HangerUtils.GetAllDirectShapeHangers(document)
                            : hangerIds.Select(id => document.GetElement(id) as DirectShape).Where(ds => ds != null);
                        clearAlignedProperties(document, affectedHangers);
                    },
                    "Updater HDM: clearing of aligned properties was failed for the current document.");
            }
        }

        private void clearAlignedProperties(Document document, IEnumerable<DirectShape> elements)
        {
            foreach (var directShape in elements)
            {
                ExceptionsExtensions.RunSafe(() =>
                {
                    // isAlignmentUpdated records whether either check changed the settings.
                    // Settings are saved and the hanger realigned only in that case.
                    bool isAlignmentUpdated = false;
                    var hangerSettings = HangerParametersUtils.GetHangerProperties(directShape);
                    // check for deleted rod
                    if (HangerUtils.IsNotEmptyUniqueId(hangerSettings.RodAttachmentSettings.AttachedToUniqueId) &&
                        document.GetElement(hangerSettings.RodAttachmentSettings.AttachedToUniqueId) == null)
                    {
                        // A rod whose attachment target no longer exists is set to NONE with
                        // Constants.INVALID_GUID.
                        hangerSettings.RodAttachmentSettings = new RodAttachmentSettings(DirectShapeControl.Model.Enums.RodAttachment.NONE,
                            Constants.INVALID_GUID);
                        isAlignmentUpdated = true;
                    }

                    // check for deleted galrinix
                    var documentInfo = HangerUtils.GetDocumentInfo(document, hangerSettings);
                    // galrinix is a lazy query, so GetMep runs again for each id when the kept ids
                    // are filtered below.
                    var galrinix = hangerSettings.MepIds.Select(mId => documentInfo.MepDocument.GetMep(mId));
                    if (galrinix.Any(mep => mep == null))
                    {
                        // Only the unique ids of GalriNix that still resolve are kept.
                        hangerSettings.MepIds = galrinix.Where(mep=>mep!=null).Select(mep => mep.UniqueId).ToList();
                        isAlignmentUpdated = true;
                    }

                    // update alignment status
                    if (isAlignmentUpdated)
                    {
                        // The repaired settings are written before realignment, so they persist
                        // even if realignment fails. The callback passed to RunUnsafe removes this
                        // hanger's entry from HangerSettingsCache.
                        HangerParametersUtils.SetHangerProperties(directShape, hangerSettings);
                        var hangerTransform = HangerUtils.ExtractHangerTransform(directShape);
                        ExceptionsExtensions.RunUnsafe(() =>
                            {
                                if (hangerTransform != null)
                                    UpdateHangerAlignmentByGalrinix(directShape, hangerTransform.Origin);
                            },
                            $"Updater HDM: updater hanger alignment was failed for {directShape?.Id.GetValue_Integer().ToString() ?? "null"}",
                            () => HangerSettingsCache.Instance(directShape.Document).RemoveHangerSettings(directShape?.UniqueId));
                    }
                },
                    $"Updater HDM: clearing of aligned properties was failed for {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
            }
        }
    }
}
