/*
 * Fitting reference, face or centre line; FACE is 0 and so the default.
 */
using System.ComponentModel;

namespace HangerWorksPro.Settings
{
    public enum FittingTypes
    {
        [Description("Fitting Face")]
        FACE,
        [Description("Fitting Center Line")]
        CENTER_LINE
    }
}
