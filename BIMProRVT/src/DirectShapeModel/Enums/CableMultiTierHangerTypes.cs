/*
 * Multi-tier cable hanger types, read and written by Newtonsoft.Json through a custom converter.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace DirectShapeModel.Enums;

[JsonConverter(typeof(CableMultiTierHangerTypesEnumConverter))]
public enum CableMultiTierHangerTypes
{
    [Description("<direct_varies>")]
    VARIES = -3,
    [Description("StrutLock")]
    DEFAULT = 0,
}
