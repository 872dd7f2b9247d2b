/*
 * Conduit materials. Labels match member names except for the PVC members: PVCR40 and PVCR80
 * display as PVC40 and PVC80, so lookup by label differs from lookup by name.
 */
using System.ComponentModel;
namespace DirectShapeControl.Utils.Enums
{
    public enum ConduitMaterialName
    {
        [Description("ALRMC")]
        ALRMC,
        [Description("EMT")]
        EMT,
        [Description("IMC")]
        IMC,
        [Description("PVC40")]
        PVCR40,
        [Description("PVC80")]
        PVCR80,
        [Description("RMC")]
        RMC,
        [Description("SSMRC")]
        SSMRC,
    }
}
