using System;
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    /// <summary>
    /// Kept only for existing use; BradeLiaSharedParamGroup replaces it.
    /// </summary>
    [Obsolete("This enum to be phased out in place for BradeLiaSharedParamGroup")]
    public enum BradeLiaBIMParamGroup
    {
        [Description("BradeLia Common")]
        BradeLiaCommon = 1,
        [Description("Hangers")]
        Hangers = 2
    }
}
