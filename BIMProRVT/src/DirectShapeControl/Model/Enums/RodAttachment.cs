using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    /// <summary>
    /// Rod attachment targets. VARIES at -3 and NONE at -1 sit below the real targets, numbered 0
    /// to 3. IAttachable reports one of these values as its AttachmentType.
    /// </summary>
    public enum RodAttachment
    {
        [Description("<varies>")]
        VARIES = -3,
        [Description("None")]
        NONE = -1,
        [Description("Nearest Structure")]
        NEAREST_STRUCTURE = 0,
        [Description("Linked Model")]
        LINKED_MODEL = 1,
        [Description("Level Above")]
        LEVEL_ABOVE = 2,
        [Description("Reference Plane")]
        REFERENCE_PLANE = 3
    }
}
