using Autodesk.Revit.DB;
using BradeLia.Common.Constants;
using BradeLia.Revit.ElementDistillation;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.ElementSets
{
    /// <summary>
    /// A hanger plus the elements that belong with it (its attachments, its field points and the
    /// straights it supports), sorted by kind so that data can be mapped to each component.
    /// </summary>
    internal class HangerSet : IElementSet
    {
        internal Element Hanger { get; }

        public List<Element> RelatedElements { get; }

        Element IElementSet.Element => Hanger;

        /// <summary>
        /// Related instances of the attachment family.
        /// </summary>
        internal IEnumerable<Element> AttachmentElements => RelatedElements
            .Where(x => x is FamilyInstance instance && instance.GetFamilyName() == BIMProFamilies.FabProAttachment);

        /// <summary>
        /// The attachments as family instances.
        /// </summary>
        internal List<FamilyInstance> Attachments => AttachmentElements.OfType<FamilyInstance>().ToList();

        /// <summary>
        /// Related instances of any of the field point families.
        /// </summary>
        internal IEnumerable<Element> FieldPointElements => RelatedElements
            .Where(x => x is FamilyInstance instance && fieldPointFamilies.Contains(instance.GetFamilyName()));

        /// <summary>
        /// The field points placed for the hanger.
        /// </summary>
        internal IEnumerable<Element> Points => FieldPointElements;

        /// <summary>
        /// Related straights: the runs the hanger carries.
        /// </summary>
        internal IEnumerable<Element> SupportedStraightElements => RelatedElements
            .Where(x => x != null && x.IsStraight());

        private static readonly HashSet<string> fieldPointFamilies = new HashSet<string>
        {
            BIMProFamilies.FabProFieldPoint,
            BIMProFamilies.FabProFieldPointNew,
            BIMProFamilies.FabProBrateRioRoboticsFieldPoint
        };

        internal HangerSet(Element hanger, List<Element> relatedElements)
        {
            Hanger = hanger;
            RelatedElements = relatedElements ?? new List<Element>();
        }
    }
}
