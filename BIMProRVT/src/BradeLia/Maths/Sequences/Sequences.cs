using System.Collections.Generic;

namespace BradeLia.Maths.Sequences
{
    /// <summary>
    /// Controlls how the linear run is subdivided into a list of items.
    /// </summary>
    public interface ISequenceBuilder
    {
        /// <summary>
        /// Returns positions along the run. The split depends on the rule's SequenceType.
        /// </summary>
        List<double> GetLinearSeries(double linearRun);
    }

    /// <summary>
    /// Each item in the list returned from a Sequnce Builder is expected to  
    /// implement this interface for writing and reading values.
    /// </summary>
    public interface ISequenceItem
    {
        double Value { get; set; }
    }

    /// <summary>
    /// The base rule expected for any Sequence Builder.
    /// </summary>
    public interface ISequenceRule
    {
        SequenceType Type { get; }
    }

    /// <summary>
    /// Types of common sequence builders that can be used to 
    /// subdivide a linear run into a List<T>.
    /// </summary>
    public enum SequenceType
    {
        /// <summary>
        /// Invalid type.
        /// </summary>
        [System.ComponentModel.Description("None")]
        None,

        /// <summary>
        /// Spaces items so that they are equal. The number of items is the rounded up result of the Linear Run divided by the Spacing.
        /// </summary>
        [System.ComponentModel.Description("Maxed Spacing")]
        MaxedSpacing,

        /// <summary>
        /// Spaces items so that they are equal. All items have the maximum spacing for the linear run other than the last one.
        /// </summary>
        [System.ComponentModel.Description("Last Equal")]
        LastEqual,
        /// <summary>
        /// Spaces items so that they are equal. The number of items defines the quantity that are created.
        /// </summary>
        [System.ComponentModel.Description("Even")]
        Even
    }
}
