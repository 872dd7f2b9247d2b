/*
 * Ties one hanger element to its attached family instances, tracking each by integer element id.
 * The hanger's id becomes OwnerId, and each kept attachment's id goes into the inherited
 * _componentIds set, which every add path checks so that an attachment is stored only once.
 * Attachments is exposed read-only and is swapped for a new collection whenever it changes.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BradeLia.Revit.Extensions;

namespace ObroLix.Hangers
{
    class HangerGroup : ElementGroup
    {
        public Element Hanger { get; private set; }
        public ReadOnlyCollection<FamilyInstance> Attachments { get; private set; }
        /// <summary>
        /// Chained from the internal constructor so that Attachments starts as an empty collection
        /// instead of null.
        /// </summary>
        private HangerGroup() : base()
        {
            Attachments = new ReadOnlyCollection<FamilyInstance>(new List<FamilyInstance>());
        }
        internal HangerGroup(Element hanger, List<FamilyInstance> attachments) : this()
        {
            Hanger = hanger;
            // Reads Hanger, so it must come after the assignment above.
            OwnerId = Hanger.Id.GetValue_Integer();
            List<FamilyInstance> newAttachments = new List<FamilyInstance>();
            foreach (FamilyInstance attachment in attachments)
            {
                // Also drops duplicates within the passed list, because each id is recorded as
                // soon as it is kept; for example, ids 5, 5, 7 keep two attachments.
                if (!_componentIds.Contains(attachment.Id.GetValue_Integer()))
                {
                    newAttachments.Add(attachment);
                    _componentIds.Add(attachment.Id.GetValue_Integer());
                }
            }
            Attachments = new ReadOnlyCollection<FamilyInstance>(newAttachments);
        }
        internal bool ContainsAttachment(FamilyInstance attachment)
        {
            if (attachment == null) return false;
            return _componentIds.Contains(attachment.Id.GetValue_Integer());
        }
        internal void AddAttachment(FamilyInstance attachment)
        {
            // Copies the current items because the read-only wrapper cannot be added to; the group
            // then holds a new wrapper.
            List<FamilyInstance> newAttachments = Attachments.ToList();
            if (!ContainsAttachment(attachment))
            {
                newAttachments.Add(attachment);
                _componentIds.Add(attachment.Id.GetValue_Integer());
            }
            Attachments = new ReadOnlyCollection<FamilyInstance>(newAttachments);
        }
        internal void AddAttachments(List<FamilyInstance> attachments)
        {
            List<FamilyInstance> newAttachments = Attachments.ToList();
            foreach (FamilyInstance attachment in attachments)
            {
                if (!ContainsAttachment(attachment))
                {
                    newAttachments.Add(attachment);
                    _componentIds.Add(attachment.Id.GetValue_Integer());
                }
            }
            Attachments = new ReadOnlyCollection<FamilyInstance>(newAttachments);
        }
    }
}
