/*
 * Trapeze update policies numbered 0 to 3. DEFAULT always updates; according to their labels, the
 * others update only on moving outside the rod offset from the element, and differ in the
 * direction of change they allow.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum TrapezeUpdateMode
    {
        [Description("Always update")]
        DEFAULT = 0,
        [Description("Update if move out of \"Rod Offset From Element\"; to increase Trapeze")]
        ONLY_INCREASE = 1,
        [Description("Update if move out of &quot;Rod Offset From Element&quot; in any direction")]
        INCREASE_DECREASE_BY_STRUT = 2,
        [Description("Update if move out of &quot;Rod Offset From Element&quot; or to decrease Trapeze")]
        INCREASE_DECREASE = 3,
    }
}
