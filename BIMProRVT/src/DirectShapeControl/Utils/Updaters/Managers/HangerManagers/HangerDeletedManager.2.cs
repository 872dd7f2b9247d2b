/*
 * After any deletion, rescans every DirectShape hanger in the document and repairs settings that
 * point at elements that are gone. A rod attachment to a missing element is reset to none with the
 * invalid GUID, and MEP ids that no longer resolve are dropped. Settings are written back, and
 * alignment is recomputed from the hanger's transform origin, only when something changed. Each
 * hanger is handled under its own RunSafe.
 */
using DirectShapeControl.Extensions;
using System.ComponentModel.Composition;
using System.Linq;
using BradeLia.Revit.Extensions;
using BradeLia.Logging;
using Autodesk.Revit.DB;
using DirectShapeControl.Utils.Cache;

namespace DirectShapeControl.Utils.Updaters.Managers.HangerManagers
{
    [Export(typeof(HangerManager))]
    class HangerDeletedManager : HangerManager
    {
        public override int Order => 3;

        public HangerDeletedManager()
        {
        }

        public override void Handle(UpdaterData data)
        {
            var document = data.GetDocument();
            var deletedElements = data.GetDeletedElementIds();

            // Any deletion triggers the full scan, whatever kind of element was removed.
            if (deletedElements.Any())
                ExceptionsExtensions.RunSafe(() => clearAlignedProperties(document), $"Updater HDM: clearing of aligned properties was failed for the current document.");
        }

        void clearAlignedProperties(Document document)
        {
            foreach (var directShape in HangerUtils.GetAllDirectShapeHangers(document))
            {
                ExceptionsExtensions.RunSafe(() =>
                {
                    var isHangerSettingsChanged = false;
                    var settings = HangerParametersUtils.GetHangerProperties(directShape);

                    // Empty ids are filtered out first, so an unset attachment is never looked up
                    // or reset.
                    if (HangerUtils.IsNotEmptyUniqueId(settings.RodAttachmentSettings.AttachedToUniqueId) &&
                        document.GetElement(settings.RodAttachmentSettings.AttachedToUniqueId) is null)
                    {
                        settings.RodAttachmentSettings = new DirectShapeControl.Model.Hangers.Rods.RodAttachmentSettings(
                            DirectShapeControl.Model.Enums.RodAttachment.NONE,
                            DirectShapeControl.Static.Constants.INVALID_GUID);
                        isHangerSettingsChanged = true;
                    }

                    var documentInfo = HangerUtils.GetDocumentInfo(document, settings);

                    // Ids are resolved in documentInfo.MepDocument, which GetDocumentInfo derives
                    // from the settings. Because Select is deferred, each id is resolved again
                    // whenever the sequence is enumerated.
                    var galrinix = settings.MepIds.Select(mId => Galrinix.Revit.MepUtils.GetMep(documentInfo.MepDocument, mId));

                    if (galrinix.Any(mep => mep is null))
                    {
                        // Only GalriNix that still resolve are kept. Their current UniqueId replaces
                        // the stored id.
                        settings.MepIds = galrinix.Where(mep => mep is not null).Select(mep => mep.UniqueId).ToList();
                        isHangerSettingsChanged = true;
                    }

                    if (isHangerSettingsChanged)
                    {
                        HangerParametersUtils.SetHangerProperties(directShape, settings);
                        var transform = HangerUtils.ExtractHangerTransform(directShape);

                        // The third argument is an action that removes this hanger's entry from
                        // HangerSettingsCache; RunUnsafe controls when it runs.
                        ExceptionsExtensions.RunUnsafe(() =>
                        {
                            if (transform is not null)
                                UpdateHangerAlignmentByGalrinix(directShape, transform.Origin);
                        }, $"Updater HDM: updater hanger alignment was failed for {directShape?.Id.GetValue_Integer().ToString() ?? "null"}",
                        () => HangerSettingsCache.Instance(directShape.Document).RemoveHangerSettings(directShape?.UniqueId));

                    }
                }, $"Updater HDM: clearing of aligned properties was failed for {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
            }
        }
    }
}
