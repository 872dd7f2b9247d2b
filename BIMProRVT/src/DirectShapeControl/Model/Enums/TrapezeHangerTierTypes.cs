/*
 * Trapeze tier kinds, each with description text, read from JSON by a converter that maps older
 * string values first.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DirectShapeControl.Model.Enums
{
    [Serializable]
    [JsonConverter(typeof(TrapezeHangerTierTypesEnumConverter))]
    public enum TrapezeHangerTierTypes
    {
        [System.ComponentModel.Description("Strut")]
        Strut,
        [System.ComponentModel.Description("L-Angle")]
        LAngle,
        /// <summary>
        /// DoubleStrut takes the implicit value 2.
        /// </summary>
        [System.ComponentModel.Description("Double Strut")]
        DoubleStrut,

    }
}
