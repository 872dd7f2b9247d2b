using System.ComponentModel;
using Newtonsoft.Json;

namespace DirectShapeControl.Model.Enums
{
    /// <summary>
    /// Serialized with a custom converter, so renaming members or descriptions may affect how
    /// stored JSON is read.
    /// </summary>
    [JsonConverter(typeof(TrapezeHangerTierTypesEnumConverter))]
    public enum TrapezeHangerTierTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,

        [Description("Strut")]
        Strut = 0,

        /// <summary>
        /// LAngle is implicitly 1; value 2 is left unused and DoubleStrut is fixed at 3.
        /// </summary>
        [Description("L-Angle")]
        LAngle,
        
        [Description("Double Strut")]
        DoubleStrut = 3,

        /// <summary>
        /// StrongBack is implicitly 4.
        /// </summary>
        [Description("Strong Back Strut")]
        StrongBack
    }

    public static class TrapezeHangerTierTypes_String
    {
        /// <summary>
        /// Legacy names still kept for reading older data.
        /// </summary>
        [System.Obsolete]public const string
            P1000 = "P1000",
            L = "L",
            P1001 = "P1001",

            DEFAULT_STRUT = "1-5/8\" Strut",
            DEFAULT_DOUBLE_STRUT = "1-5/8\" Double Strut";

        /// <summary>
        /// Current names; they match the Description text of the enum members above.
        /// </summary>
        public const string
            Strut = "Strut",
            LAngle = "L-Angle",
            DoubleStrut = "Double Strut",
            StrongBack = "Strong Back Strut";
    }
}
