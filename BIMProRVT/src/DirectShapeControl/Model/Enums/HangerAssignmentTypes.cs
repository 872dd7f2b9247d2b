/*
 * Single hangers or trapeze, where MUlTIPLE carries the Trapeze label.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum HangerAssignmentTypes
    {
        [Description("Single Hangers")]
        SINGLE,

        [Description("Trapeze")]
        MUlTIPLE
    }
}
