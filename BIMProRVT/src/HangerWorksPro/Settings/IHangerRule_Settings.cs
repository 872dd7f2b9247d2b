/*
 * Hanger rule settings: whether spacing applies, spacing and maximum length as Length values,
 * offsets, and a sequence type for distribution.
 */
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;

namespace HangerWorksPro.Settings
{
    public interface IHangerRule_Settings
    {
        bool HasSpacing { get; set; }
        Length Spacing { get; set; }
        Length MaxLength { get; set; }
        Offset_Settings Offsets { get; set; }
        SequenceType DistributionType { get; set; }
    }
}
