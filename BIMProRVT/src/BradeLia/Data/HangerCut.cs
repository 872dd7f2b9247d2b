/*
 * Base for one cut piece of a hanger. Subclasses name the Type, and each cut keeps its own Size,
 * Length, Index and BottomOfPipeElevation, while the remaining descriptive properties read
 * straight through to the owning Hanger.
 */
using System;

namespace BradeLia.Data
{
    public abstract class HangerCut
    {
        #region Properties
        public abstract string Type { get; }

        public string Size { get; set; }
        public string Length { get; set; }
        /// <summary>
        /// Must be set before any forwarding property is read, or those getters throw a
        /// NullReferenceException.
        /// </summary>
        public Hanger Hanger { get; set; }

        public int Index { get; set; }
        public string Description { get { return this.Hanger.Description; } }
        public string HangerName { get { return this.Hanger.HangerName; } }
        public string MaterialName { get { return this.Hanger.MaterialName; } }
        public string GroupName { get { return this.Hanger.GroupName; } }
        public string Mark { get { return this.Hanger.Mark; } }
        /// <summary>
        /// Not forwarded, although Hanger has a property of the same name, so a cut can hold an
        /// elevation different from its hanger's.
        /// </summary>
        public string BottomOfPipeElevation { get; set; }
        public string ServiceColor { get { return this.Hanger.ServiceColor; } }
        public string ServiceName { get { return this.Hanger.ServiceName; } }
        public string FabricationNotes { get { return this.Hanger.FabricationNotes; } }
        public string FabricationComments { get { return this.Hanger.FabricationComments; } }
        public string SpoolName { get { return this.Hanger.SpoolName; } }
        #endregion

        #region Constructors
        #endregion
    }
}
