/*
 * Classifies a Revit element as a fabrication part, a custom family or a family from one of
 * several named sources, with explicit values from 0 to 9. The labels for CadWorksFamily and
 * EngWorksFamily leave out the word Family.
 */
using System;
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum RevitElementType
    {
        [Description("None")]
        None = 0,
        [Description("Fabrication Part")]
        FabricationPart = 1,
        [Description("Custom Family")]
        CustomFamily = 2,
        [Description("SysQue Family")]
        SysQueFamily = 3,
        [Description("Quaretix Family")]
        QuaretixFamily = 4,
        [Description("BIM Object Family")]
        BimObjectFamily = 5,
        [Description("UNIFI Family")]
        UnifiFamily = 6,
        [Description("CADworks")]
        CadWorksFamily = 7,
        [Description("ENGworks")]
        EngWorksFamily = 8,
        [Description("eVolve Family")]
        EvolveFamily = 9
    }
}
