using System.ComponentModel;

namespace PriraFen.Controllers_2_5
{
    /// <summary>
    /// A cut item has only two ends, while a material item has up to four end preps.
    /// </summary>
    public interface ICut
    {
        string EndPrep1 { get; set; }
        string EndPrep2 { get; set; }
    }

    /// <summary>
    /// A joint item: the joint builder sets nothing beyond the common item fields, so it adds no
    /// members.
    /// </summary>
    public interface IJoint
    {
    }

    public interface IMaterial
    {
        string EndPrep1 { get; set; }
        string EndPrep2 { get; set; }
        string EndPrep3 { get; set; }
        string EndPrep4 { get; set; }
    }

    /// <summary>
    /// Object types for subcomponents.
    /// </summary>
    public enum SubcomponentType
    {
        [Description("<None>")]
        None,

        [Description("Element")]
        Element,

        [Description("Sub-Element")]
        SubElement,

        [Description("Ancillary")]
        Ancillary,

        [Description("Hanger Bearer")]
        HangerBearer,

        [Description("Hanger Gripple")]
        HangerGripple,

        [Description("Hanger Rod")]
        HangerRod,

        [Description("Hanger Strap")]
        HangerStrap,

        [Description("Hanger Wedgy")]
        HangerWedgy
    }
}
