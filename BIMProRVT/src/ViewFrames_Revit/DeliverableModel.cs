using Autodesk.Revit.DB;
using System;
using ViewFrames;

namespace ViewFrames_Revit
{
    /// <summary>
    /// Container class to carry information about the potential deliverable
    /// </summary>
    abstract class DeliverableModel
    {
        internal Level Level { get; set; }
        internal Element ScopeBox { get; set; }
        internal AssemblyInstance AssemblyInstance { get; set; }
        internal ServiceGroup ServiceGroup { get; set; }
        internal FamilyTypeGroup FamilyTypeGroup { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The internal constructor means instances come only from subclasses within this assembly.
        /// </summary>
        internal DeliverableModel() { }

        /// <summary>
        /// Check to see if a DeliverableModel has the same deliverable model
        /// </summary>
        /// <param name="other">Deliverable to compare against</param>
        /// <returns>The two Deliverable represent the same deliverable</returns>
        internal bool HasSameDeliverable(DeliverableModel other)
        {
            // Two models match only when all five parts match. Elements are compared by Id, and
            // two nulls count as equal. The other model must not be null.
            if (Level?.Id == other.Level?.Id)
            {
                if (ScopeBox?.Id == other.ScopeBox?.Id)
                {
                    if (AssemblyInstance?.Id == other.AssemblyInstance?.Id)
                    {
                        // Groups are compared with Equals. Both null counts as a match, and one
                        // null counts as different.
                        if ((ServiceGroup == null && other.ServiceGroup == null) ||
                            (ServiceGroup != null && other.ServiceGroup != null && ServiceGroup.Equals(other.ServiceGroup)))
                        {
                            if ((FamilyTypeGroup == null && other.FamilyTypeGroup == null) ||
                                (FamilyTypeGroup != null && other.FamilyTypeGroup != null && FamilyTypeGroup.Equals(other.FamilyTypeGroup)))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Create a copy of this deliverable model
        /// </summary>
        /// <returns>Copy of preexisting deliverable model</returns>
        internal abstract DeliverableModel Clone();
    }

    /// <summary>
    /// Simple class containing viewport Element and its height and width in model units
    /// </summary>
    class ImageDetails
    {
        internal Element Image { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }

        /// <summary>
        /// All properties start null or zero until set.
        /// </summary>
        public ImageDetails()
        {
        }
    }
}
