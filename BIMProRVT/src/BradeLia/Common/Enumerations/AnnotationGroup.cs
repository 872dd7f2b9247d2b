/*
 * Groups annotations by kind, with explicit values from 0 to 7 and display labels; None is 0.
 * Joints shows as Non-Material Joints, which keeps it apart from JointsAsMaterials.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum AnnotationGroup
    {
        [Description("None")]
        None = 0,
        [Description("Cuts")]
        Cuts = 1,
        [Description("Non-Material Joints")]
        Joints = 2,
        [Description("Material Joints")]
        JointsAsMaterials = 3,
        [Description("Materials")]
        Materials = 4,
        [Description("Cut Materials")]
        MaterialsAsCuts = 5,
        [Description("O-Lets and Taps")]
        OLetsOrTaps = 6,
        [Description("Hangers")]
        Hangers = 7
    }
}
