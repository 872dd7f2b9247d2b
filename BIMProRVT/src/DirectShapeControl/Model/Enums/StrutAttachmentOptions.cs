/*
 * Strut attachment point: none, top or bottom of the strut, with values 0 to 2.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum StrutAttachmentOptions
    {
        [Description("None")]
        None,
        [Description("Top of Strut")]
        TopOfStrut,
        [Description("Bottom Of Strut")]
        BottomOfStrut
    }
}
