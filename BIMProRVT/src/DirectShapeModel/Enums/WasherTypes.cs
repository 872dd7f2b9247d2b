/*
 * Washer shapes Round (0) and Square (1), with VARIES at -3 and an undescribed INVALID at -1.
 */
using System.ComponentModel;

namespace DirectShapeModel.Enums;

public enum WasherTypes
{
    [Description("<varies>")]
    VARIES = -3,
    INVALID = -1,
    [Description("Round")]
    Round = 0,
    [Description("Square")]
    Square,
}
