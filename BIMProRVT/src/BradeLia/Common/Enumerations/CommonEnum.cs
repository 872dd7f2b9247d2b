/*
 * Declares enums whose members carry System.ComponentModel Description attributes as readable
 * labels: bill-of-materials sort options, annotation group kinds, connector shapes, value
 * comparison operators and conflict states.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{

    /// <summary>
    /// Numbering starts at 1, so a zero-initialized value matches no member.
    /// </summary>
    public enum BomSortingOptions
    {
        [Description("Alphabetically")]
        Alphabetically = 1,
        [Description("By Size")]
        BySize = 2,
        [Description("By Tag")]
        ByTag = 3
    }

    /// <summary>
    /// Represents different types of annotation groups in the project.
    /// </summary>
    public enum AnnotationGroup
    {
        [Description("None")]
        None = 0,
        [Description("Cuts")]
        Cuts = 1,
        /// <summary>
        /// Several labels differ from the member names, for example Non-Material Joints for Joints
        /// and Cut Materials for MaterialsAsCuts, so display text should come from the attribute.
        /// </summary>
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

    public enum ConnectorShape
    {
        /// <summary>
        /// Only Invalid has an explicit value; Round, Rectangular and Oval take 0, 1 and 2, so the
        /// default ConnectorShape is Round, not Invalid.
        /// </summary>
        Invalid = -1,
        Round,
        Rectangular,
        Oval
    }

    /// <summary>
    /// Represents the evaluation types for comparing values.
    /// </summary>
    public enum EvaluationType
    {

        /// <summary>
        /// Values run implicitly from None at 0 to DoesNotEndWith at 12, so inserting a member
        /// shifts every later number.
        /// </summary>
        [Description("None")]
        None, 

        [Description("Is Equal To")]
        EqualTo, 

        [Description("Is Not Equal To")]
        NotEqualTo, 

        [Description("Is Greater Than")]
        IsGreaterThan, 

        [Description("Is Greater Than Or Equal To")]
        IsGreaterThanOrEqualTo, 

        [Description("Is Less Than")]
        IsLessThan,

        [Description("Is Less Than Or Equal To")]
        IsLessThanOrEqualTo, 

        [Description("Contains")]
        Contains, 

        [Description("Does Not Contain")]
        DoesNotContain, 

        [Description("Begins With")]
        BeginsWith, 

        [Description("Does Not Begin With")]
        DoesNotBeginWith, 

        [Description("Ends With")]
        EndsWith, 

        [Description("Does Not End With")]
        DoesNotEndWith
    }

    /// <summary>
    /// Represents the types of conflicts that can occur in the application.
    /// </summary>
    public enum ConflictType
    {
        [Description("None")]
        None = 0,
        [Description("Does Not Exist")]
        NoExist, //enum value will be 1
        [Description("Conflict")]
        Conflict // enum value will be 2
    }
}
