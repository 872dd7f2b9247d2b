/*
 * Groups shared parameters, with every value written out from 0 to 13 and a display label in its
 * Description attribute. Assembly is 0, so an unset field reads as Assembly.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum BradeLiaSharedParamGroup
    {
        [Description("Assembly")]
        Assembly = 0,
        [Description("Electrical")]
        Electrical = 1,
        [Description("Family Only")]
        FamilyOnly = 2,
        [Description("General")]
        General = 3,
        [Description("Hangers")]
        Hangers = 4,
        /// <summary>
        /// The BradeLia groups keep their raw names as descriptions, without spaces.
        /// </summary>
        [Description("BradeLiaHangers")]
        BradeLiaHangers = 5,
        [Description("BradeLiaHangersAlignment")]
        BradeLiaHangersAlignment = 6,
        [Description("BradeLiaHangersLinkedAlignment")]
        BradeLiaHangersLinkedAlignment = 7,
        /// <summary>
        /// From AnalysisResults onward the labels go back to spaced text, such as Analysis Results
        /// and Field Point, while ITMData keeps its raw name.
        /// </summary>
        [Description("Analysis Results")]
        AnalysisResults = 8,
        [Description("Scheduling")]
        Scheduling = 9,
        [Description("Settings")]
        Settings = 10,
        [Description("Project")]
        Project = 11,
        [Description("ITMData")]
        ITMData = 12,
        [Description("Field Point")]
        FieldPoint = 13,
    }
}
