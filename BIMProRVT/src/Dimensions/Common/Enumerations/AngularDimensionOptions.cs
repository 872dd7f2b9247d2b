/*
 * Three choices for which angles get dimensioned, each labelled through its Description attribute.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum AngularDimensionOptions
    {
        [Description("<None>")]
        None,
        [Description("Nonstandard Angles")]
        BastardAngles,
        [Description("Nonstandard Angles + 45’s")]
        Include45s
    }
}
