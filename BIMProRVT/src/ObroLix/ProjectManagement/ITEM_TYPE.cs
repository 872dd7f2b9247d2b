using BradeLia.Common.Attributes;

namespace ObroLix.ProjectManagement
{
    /// <summary>
    /// Item type.
    /// </summary>
    public enum ITEM_TYPE
    {
        /// <summary>
        /// Pipe.
        /// </summary>
        PIPE,

        /// <summary>
        /// Family instance.
        /// </summary>
        FAMILY_INSTANCE,

        /// <summary>
        /// Fabrication part.
        /// </summary>
        FAB_PART,

        /// <summary>
        /// Ductwork.
        /// </summary>
        DUCTWORK,

        /// <summary>
        /// Building material.
        /// </summary>
        BUILDING_MATERIAL,

        /// <summary>
        /// Spool.
        /// </summary>
        SPOOL,

        /// <summary>
        /// Other (generic) item type.
        /// </summary>
        OTHER
    }
}
