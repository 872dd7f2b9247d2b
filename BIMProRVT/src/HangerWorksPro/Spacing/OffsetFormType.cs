/*
 * Fitting categories for offsets, with implicit values from None 0 to Bend 10; None's label reads
 * Ignore.
 */
using System.ComponentModel;

namespace HangerWorksPro.Spacing
{
    public enum OffsetFormType
    {
        [Description("Ignore")]
        None,
        [Description("Tee/Wye/Cross")]
        TeeWyeCross,
        [Description("Elbow")]
        Elbow,
        [Description("Straight")]
        Straight,
        [Description("Transition/Reducer")]
        TransitionReducer,
        [Description("Other")]
        Other,
        [Description("Cap")]
        Cap,
        /// <summary>
        /// Tap shows the same Tee/Wye/Cross label as TeeWyeCross, so a label alone can't tell 7
        /// from 1.
        /// </summary>
        [Description("Tee/Wye/Cross")]
        Tap,
        [Description("Union/Weld/Coupling")]
        UnionWeldCoupling,
        [Description("Equipment")]
        Equipment,
        [Description("Bend")]
        Bend
    }
}
