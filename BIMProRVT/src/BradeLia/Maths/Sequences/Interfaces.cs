/*
 * Two sequence rules that both carry start and end offsets; one fixes the item count, the other
 * the spacing between items.
 */
namespace BradeLia.Maths.Sequences
{
    public interface IOffsetAndCountRule : ISequenceRule
    {
        double OffsetStart { get; }
        double OffsetEnd { get; }
        int Count { get; }
    }

    public interface IOffsetAndSpacingRule : ISequenceRule
    {
        double OffsetStart { get; }
        double OffsetEnd { get; }
        double Spacing { get; }
    }
}
