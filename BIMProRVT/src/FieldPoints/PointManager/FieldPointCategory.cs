using System.ComponentModel;
using BradeLia.Common.Attributes;
namespace FieldPoints.PointManager
{
    /// <summary>
    /// FieldPoint category.
    /// </summary>
    public enum FieldPointCategory
    {
        /// <summary>
        /// DirectShape point.
        /// </summary>
        [Description("DirectShape")]
        DirectShape = 0,

        /// <summary>
        /// BrateRio Robotics point.
        /// </summary>
        [Description("BrateRio Robotics")]
        BrateRioRobotics = 1,
        
        /// <summary>
        /// Traditional point.
        /// </summary>
        [Description("Traditional")]
        Traditional = 2,

        /// <summary>
        /// Legacy point.
        /// </summary>
        [Description("Legacy")]
        Legacy = 3
    }
}
