/*
 * Keeps attachment family instances in step with the fabrication hangers they belong to, as a
 * Revit updater command. isUpdateNeeded must run before performUpdate, because it is the only
 * place that collects the attachments to delete once their owning hanger has been deleted.
 * performUpdate first maps owner ids to attachment ids, then builds or extends one HangerGroup per
 * hanger in the active view. Next it moves and resizes the attachments of each modified hanger to
 * match its connectors, and last it deletes the orphaned attachments. The group and attachment
 * dictionaries persist for the life of the instance.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ObroLix.Hangers;
using ObroLix.HELPERS.Creation;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using System;
using System.Linq;
using System.Collections.Generic;

namespace ObroLix.HELPERS.Updaters
{
    using BIMPro = BradeLia.Data.KeyDefs.BIMPro;
    class HangerAttachment_UpdaterAction : IBIMProUpdaterCommand
    {
        /// <summary>
        /// Filled only by isUpdateNeeded when deletions were reported; stays null otherwise, and
        /// deleteAttachments then does nothing.
        /// </summary>
        List<ElementId> _idsToDelete;
        List<FamilyInstance> _modelAttachments;
        public override String Name { get { return "HangerAttachment Updater"; } }

        /// <summary>
        /// Returns the cached list once getAttachments has run, so later reads on this instance do
        /// not see attachments created after that first collection.
        /// </summary>
        private List<FamilyInstance> ModelAttachments
        {
            get
            {
                if (_modelAttachments != null)
                    return _modelAttachments;
                else
                    return getAttachments();
            }
        }

        /// <summary>
        /// Keyed by the hanger's element id integer; entries are added but never removed, so groups
        /// from earlier calls on this instance are reused and extended.
        /// </summary>
        Dictionary<Int32, HangerGroup> _hangerGroupMaps = new Dictionary<Int32, HangerGroup>();
        /// <summary>
        /// Keyed by the attachment's element id integer; getCurrentHangerIdAttachmentIdsMaps fills
        /// it and associateHangerGroupMaps reads it.
        /// </summary>
        Dictionary<Int32, FamilyInstance> _attachmentMaps = new Dictionary<Int32, FamilyInstance>();

        HangerAttachment_UpdaterAction(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
        {
            AddedIds = addedIds;
            DeletedIds = deletedIds;
            ModifiedIds = modifiedIds;
        }

        /// <summary>
        /// Any exception from construction is logged and null is returned, so callers must check
        /// for null.
        /// </summary>
        public static HangerAttachment_UpdaterAction Create(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
        {
            HangerAttachment_UpdaterAction updaterAction = null;
            try
            {
                updaterAction = new HangerAttachment_UpdaterAction(addedIds, deletedIds, modifiedIds);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }
            return updaterAction;
        }
        /// <summary>
        /// Only Generic Model family instances whose family name matches exactly are treated as
        /// attachments; the result is cached in _modelAttachments.
        /// </summary>
        List<FamilyInstance> getAttachments()
        {
            _modelAttachments = new FilteredElementCollector(Doc)
                    .OfClass(typeof(FamilyInstance))
                    .OfCategory(BuiltInCategory.OST_GenericModel)
                    .Cast<FamilyInstance>()
                    .Where(p => p.Symbol.FamilyName == "FabPro_Attachment").ToList();

            return _modelAttachments;
        }
        public override bool isUpdateNeeded()
        {
            if (DeletedIds.Count > 0)
            {
                // Groups attachments by the owner id shown in their owner parameter; a missing or
                // non-numeric value puts the attachment in the -1 bucket.
                Dictionary<int, List<ElementId>> _deletedHangerSets = ModelAttachments
                    .GroupBy(x => Int32.TryParse(BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(x)?.GetParameterDisplayValue(), out int i) ? i : -1)
                    .ToDictionary(x => x.Key, x => x.Select(y => y.Id).ToList());

                // For each deleted id that matches an owner key, all attachments of that owner are
                // queued. For example, if hanger 501 is deleted and attachments 900 and 901 carry
                // owner 501, then 900 and 901 are queued.
                _idsToDelete = DeletedIds.Where(x => _deletedHangerSets.ContainsKey(x.GetValue_Integer())).SelectMany(x => _deletedHangerSets[x.GetValue_Integer()]).ToList();
            }

            // An update is needed when any modified element is a fabrication hanger or when at
            // least one orphaned attachment was found.
            return ModifiedIds.Any(p => isValidHanger(Doc.GetElement(p))) || _idsToDelete?.Any() == true;
        }

        public override void performUpdate(Document doc)
        {
            // Modified elements that are not valid fabrication hangers, or that can no longer be
            // found, are dropped here.
            List<FabricationPart> _modifiedHangers = ModifiedIds.Select(x => Doc.GetElement(x)).OfType<FabricationPart>().Where(x => isValidHanger(x)).ToList();
            
            Dictionary<int, List<int>> currentHangerIdAttachmentIdsMaps = getCurrentHangerIdAttachmentIdsMaps(ModelAttachments);

            // Must follow the owner-map step, since it reads the _attachmentMaps entries that step
            // adds.
            associateHangerGroupMaps(currentHangerIdAttachmentIdsMaps);

            // Only hangers that are in both the modified set and a group from the active view are
            // moved and resized.
            moveAndResizeAttachments(_modifiedHangers);

            deleteAttachments(ModelAttachments);
        }

        private void moveAndResizeAttachments(List<FabricationPart> _modifiedHangers)
        {
            foreach (var hanger in _modifiedHangers)
            {
                // A modified hanger that is not in the active view has no group, so its
                // attachments are left where they are.
                if (_hangerGroupMaps.ContainsKey(hanger.Id.GetValue_Integer()))
                {
                    HangerGroup _tempConnector = _hangerGroupMaps[hanger.Id.GetValue_Integer()];
                    List<Connector> _hangerConns = hanger.GetConnectorsSortedById(true, false);

                    foreach (var _tempAttchment in _tempConnector.Attachments)
                    {
                        // The attachment id is trimmed and split on '-', and the last segment is
                        // parsed as a connector id; "77-3" gives connector 3. An empty, missing or
                        // non-numeric last segment skips the attachment.
                        if (Int32.TryParse(_tempAttchment.get_Parameter(BIMPro.FpAttachmentId.GUID)?.AsString()?.Trim().Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault(), out Int32 _connectorId))
                        {
                            // When no connector on the hanger has that id, the attachment is
                            // neither moved nor resized.
                            var _tempHangerConn = _hangerConns.FirstOrDefault(p => p.Id == _connectorId);
                            if (_tempHangerConn != null)
                            {
                                moveAttachment(_tempAttchment, _tempHangerConn);
                                resizeAttachment(hanger, _tempAttchment);
                            }
                        }
                    }
                }
            }
        }

        private void associateHangerGroupMaps(Dictionary<int, List<int>> currentHangerIdAttachmentIdsMaps)
        {
            // Scans only the fabrication hangers visible in the active view, not the whole model.
            foreach (var hanger in new FilteredElementCollector(Doc, Doc.ActiveView.Id).OfClass(typeof(FabricationPart)).OfCategory(BuiltInCategory.OST_FabricationHangers).Cast<FabricationPart>().ToList())
            {
                if (_hangerGroupMaps.ContainsKey(hanger.Id.GetValue_Integer()))
                {
                    HangerGroup _tempHangerGroup = _hangerGroupMaps[hanger.Id.GetValue_Integer()];
                    List<FamilyInstance> _tempAttachments = new List<FamilyInstance>();
                    if (currentHangerIdAttachmentIdsMaps.ContainsKey(hanger.Id.GetValue_Integer()))
                    {
                        foreach (var _tempAttachmentId in currentHangerIdAttachmentIdsMaps[hanger.Id.GetValue_Integer()])
                        {
                            if (_attachmentMaps.ContainsKey(_tempAttachmentId))
                            {
                                FamilyInstance attachment = (_attachmentMaps[_tempAttachmentId] as FamilyInstance);
                                if (attachment != null)
                                    _tempAttachments.Add(attachment);
                            }
                        }
                    }
                    // Existing groups receive the attachments that were newly mapped in this call;
                    // an empty list is passed when there are none.
                    _tempHangerGroup.AddAttachments(_tempAttachments);
                }
                else
                {
                    List<FamilyInstance> _tempAttachments = new List<FamilyInstance>();
                    if (currentHangerIdAttachmentIdsMaps.ContainsKey(hanger.Id.GetValue_Integer()))
                    {
                        foreach (var _tempAttachmentId in currentHangerIdAttachmentIdsMaps[hanger.Id.GetValue_Integer()])
                        {
                            if (_attachmentMaps.ContainsKey(_tempAttachmentId))
                            {
                                FamilyInstance attachment = (_attachmentMaps[_tempAttachmentId] as FamilyInstance);
                                if (attachment != null)
                                    _tempAttachments.Add(attachment);
                            }
                        }
                    }
                    // A hanger seen for the first time gets a new group, even when it has no
                    // attachments.
                    var _tempGroup = new HangerGroup(hanger, _tempAttachments);
                    _hangerGroupMaps.Add(hanger.Id.GetValue_Integer(), _tempGroup);
                }
            }
        }

        private Dictionary<int, List<int>> getCurrentHangerIdAttachmentIdsMaps(List<FamilyInstance> modelAttachments)
        {
            Dictionary<int, List<int>> currentHangerIdAttachmentIdsMaps = new Dictionary<int, List<int>>();
            foreach (var _tempAttachment in modelAttachments)
            {
                // Attachments already recorded by an earlier call on this instance are skipped, so
                // they do not reappear in the returned map.
                if (!_attachmentMaps.ContainsKey(_tempAttachment.Id.GetValue_Integer()))
                {
                    _attachmentMaps.Add(_tempAttachment.Id.GetValue_Integer(), (_tempAttachment as FamilyInstance));
                    Parameter _fpOwnerIdParam = BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(_tempAttachment);
                    // Only a writable owner parameter whose string value parses as an integer
                    // links the attachment to a hanger. This differs from isUpdateNeeded, which
                    // reads the display value and does not check read-only.
                    if (_fpOwnerIdParam != null && !_fpOwnerIdParam.IsReadOnly && Int32.TryParse(_fpOwnerIdParam.AsString(), out Int32 _fpOwnerId))
                    {
                        if (currentHangerIdAttachmentIdsMaps.ContainsKey(_fpOwnerId))
                            currentHangerIdAttachmentIdsMaps[_fpOwnerId].Add(_tempAttachment.Id.GetValue_Integer());
                        else
                            currentHangerIdAttachmentIdsMaps.Add(_fpOwnerId, new List<int>() { _tempAttachment.Id.GetValue_Integer() });
                    }
                }
            }

            return currentHangerIdAttachmentIdsMaps;
        }

        void moveAttachment(FamilyInstance _hangerAttachment, Connector _conn)
        {
            // Attachments that are not point-based cannot be moved this way and are left
            // unchanged.
            var _perviousAttachmentLocationPoint = _hangerAttachment.Location as LocationPoint;
            if (_perviousAttachmentLocationPoint == null)
                return;
            var _previousAttachmentPoint = _perviousAttachmentLocationPoint.Point;

            // The translation takes the point onto the connector origin; a point at (1,0,0) with
            // the connector at (3,2,0) moves by (2,2,0).
            var _attachmentMoveVector = _conn.Origin.Subtract(_previousAttachmentPoint);

            _hangerAttachment.Location.Move(_attachmentMoveVector);
        }

        void resizeAttachment(FabricationPart _hanger, FamilyInstance _hangerAttachment)
        {
            // The result is keyed by unit; indexing a key that is absent throws
            // KeyNotFoundException.
            var _tempHangerSizeVlues = HangerHelpers.GetRodSizeValue(_hanger, LengthUnits.FractionalFootInches);
            var _tempHangerSizeInFt = _tempHangerSizeVlues[LengthUnits.DecimalFeet];
            // The diameter is set in decimal feet, Revit's internal length unit; an attachment
            // without the parameter is left unresized.
            BIMPro.FpAttachmentDiameter.GetPotentiallyDepricatedFamilyParameter(_hangerAttachment)?.Set(_tempHangerSizeInFt);
        }
        void deleteAttachments(List<FamilyInstance> modelAttachments)
        {
            // Deletes the ids collected in isUpdateNeeded; a null or empty list deletes nothing.
            if (_idsToDelete?.Count > 0)
                foreach (var _id in _idsToDelete)
                    Doc.Delete(_id);
        }


        private bool isValidHanger(Element element)
        {
            // IsValidObject rules out elements already removed from the document before their
            // category is read.
            return element != null && element.IsValidObject && element.Category != null && element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationHangers;
        }
    }
}
