using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using BradeLia.Revit.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ObroLix.FieldPoints
{
    /// <summary>
    ///  Represents a Field Point Parent Group Element.  A Group/Cluster of Revit elements where one element is the Owner Parent of all its component fieldpoints.
    ///  This is only used for clusters of elements that are marked using the user interfaces of Brimeto FieldLink Point Manger and BradeLia_BIMPro Capture Tool
    ///  The set of Component FieldPoints can be empty so if you don't do your own validation then check the member FieldPoints before enumerating them
    /// </summary>
    internal class FieldPointParentGroup : ElementGroup
    {
        public Element Owner { get; private set; }

        public ReadOnlyCollection<FamilyInstance> FieldPoints { get; private set; }

        /// <summary>
        /// Private so every public path goes through the owner constructor; it starts FieldPoints
        /// as an empty list so callers never see null.
        /// </summary>
        private FieldPointParentGroup()
        {
            FieldPoints = new ReadOnlyCollection<FamilyInstance>(new List<FamilyInstance>());
        }

        /// <summary>
        ///  Create a Property only Field Point Parent Group Element.  A Group/Cluster of Revit elements where one element is the Owner Parent of all its component fieldpoints.
        /// </summary>
        internal FieldPointParentGroup(Element owner, List<FamilyInstance> fieldPoints)
            : this()
        {
            Owner = owner;
            // Reads owner.Id before any check, so a null owner throws here.
            OwnerId = Owner.Id.GetValue_Integer();

            List<FamilyInstance> validUniqueFieldPoints = new List<FamilyInstance>();

            foreach (FamilyInstance fieldPoint in fieldPoints)
            {
                // Duplicates are dropped by integer id, not by reference: two FamilyInstance
                // objects with the same id count once, and the first one seen is kept.
                if (!_componentIds.Contains(fieldPoint.Id.GetValue_Integer()))
                {
                    validUniqueFieldPoints.Add(fieldPoint);
                    _componentIds.Add(fieldPoint.Id.GetValue_Integer());
                }
            }

            FieldPoints = new ReadOnlyCollection<FamilyInstance>(validUniqueFieldPoints);
        }

        /// <summary>
        /// Membership is answered from _componentIds, so that set and FieldPoints must be kept in
        /// step by every add.
        /// </summary>
        internal bool ContainsFieldPoint(FamilyInstance fieldPoint)
        {
            if (fieldPoint == null) return false;

            return _componentIds.Contains(fieldPoint.Id.GetValue_Integer());
        }

        internal void AddFieldPoint(FamilyInstance fieldPoint)
        {
            // FieldPoints is read-only, so adding copies it to a list and republishes a new
            // wrapper; earlier references to FieldPoints keep the old contents.
            List<FamilyInstance> fieldPoints = FieldPoints.ToList();

            // A null point is reported as not contained and then added, which throws when its Id
            // is read.
            if (!ContainsFieldPoint(fieldPoint))
            {
                fieldPoints.Add(fieldPoint);
                _componentIds.Add(fieldPoint.Id.GetValue_Integer());
            }

            FieldPoints = new ReadOnlyCollection<FamilyInstance>(fieldPoints);
        }

        internal void AddFieldPoints(List<FamilyInstance> fieldPoints)
        {
            List<FamilyInstance> validFieldPoints = FieldPoints.ToList();

            // Each id is recorded as it is added, so duplicates inside the incoming list are also
            // added only once.
            foreach (FamilyInstance clusterComponent in fieldPoints)
            {
                if (!ContainsFieldPoint(clusterComponent))
                {
                    validFieldPoints.Add(clusterComponent);
                    _componentIds.Add(clusterComponent.Id.GetValue_Integer());
                }
            }
            FieldPoints = new ReadOnlyCollection<FamilyInstance>(validFieldPoints);
        }
    }
}
