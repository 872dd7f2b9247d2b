/*
 * Clash severity from None up to Critical; Intersection is obsolete, and its attribute equates it
 * with Critical.
 */
using System;

namespace ClashDetection.UI.Utils
{
    public enum ClashSeverity
    {
        None = 0,
        Minor = 1,
        Warning = 2,
        Critical = 3,

        [Obsolete("Intersection = Critical")]
        Intersection = 4
    }
}
