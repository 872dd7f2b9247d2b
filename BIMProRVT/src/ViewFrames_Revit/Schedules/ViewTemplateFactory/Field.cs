/*
 * Builds immutable column descriptions whose private setters are filled only by the static
 * builders. Every builder funnels into the string overload, which sets the parameter name, hidden
 * flag and alignment, and falls back to the parameter name as the heading when none is given.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;

namespace ViewFrames_Revit.Schedules.ViewTemplateFactory
{
    /// <summary>
    /// Declarative column description used by ViewTemplateFactory; matched to schedulable fields by
    /// ParameterName.
    /// </summary>
    internal class Field
    {
        internal string Heading { get; private set; }
        internal string ParameterName { get; private set; }
        internal bool IsHidden { get; private set; }
        internal ScheduleHorizontalAlignment HorizontalAlignment { get; private set; }

        internal static Field BuildEvolveField(SharedParameterDefinition paramPropDef,
            bool isHidden, ScheduleHorizontalAlignment alignment, string heading = null)
        {
            // The isHidden argument lands in the isCalculated slot, so both overloads drive the
            // same IsHidden flag.
            return Build(paramPropDef.GetCorrespondingEvolveParameterName(), isHidden, alignment, heading);
        }

        internal static Field Build(Parameter_PropDefinition paramPropDef,
            bool isCalculated, ScheduleHorizontalAlignment alignment, string heading = null)
        {
            // PropertyName becomes the parameter name and, without a heading, the column title
            // too.
            return Build(paramPropDef.PropertyName, isCalculated, alignment, heading);
        }

        /// <summary>
        /// A calculated field (one the schedule filters, sorts or groups on) is a hidden column.
        /// </summary>
        internal static Field Build(string parameterName, bool isCalculated,
            ScheduleHorizontalAlignment alignment, string heading = null)
        {
            // Example: Build("Length", false, Left) yields ParameterName and Heading both
            // "Length", shown rather than hidden.
            return new Field
            {
                ParameterName = parameterName,
                IsHidden = isCalculated,
                HorizontalAlignment = alignment,
                Heading = heading ?? parameterName
            };
        }
    }
}
