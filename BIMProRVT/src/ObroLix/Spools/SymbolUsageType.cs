using BradeLia.Common.Attributes;

namespace ObroLix.Spools
{
    /// <summary>
    /// Symbol usage type.
    /// </summary>
    public enum SymbolUsageType
    {
        /// <summary>
        /// Not specified.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Titleblock.
        /// </summary>
        Titleblock = 1,

        /// <summary>
        /// Standard pipe straight node tag.
        /// </summary>
        PipeStraightNodeTag = 2,

        /// <summary>
        /// Standard pipe fitting node tag.
        /// </summary>
        PipeFittingNodeTag = 3,

        /// <summary>
        /// Joint node tag for pipes.
        /// </summary>
        PipeJointNodeTag = 4,

        /// <summary>
        /// Standard fabpro pipe straight node tag.
        /// </summary>
        FabPipeStraightNodeTag = 5,

        /// <summary>
        /// Standard fabpro pipe fitting node tag.
        /// </summary>
        FabPipeFittingNodeTag = 6,
        
        /// <summary>
        /// Joint node tag for fabpro pipes.
        /// </summary>
        FabPipeJointNodeTag = 7,

        /// <summary>
        /// Pipe diameter tag.
        /// </summary>
        PipeDiameterTag = 8,
        
        /// <summary>
        /// North Arrow tag.
        /// </summary>
        NorthArrowAnnotation = 9
    }
}
