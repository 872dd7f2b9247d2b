/*
 * Unit helpers for hanger parameters. One turns measurement text into decimal feet. The other
 * produces a hanger size as fractional-inch display text, taken from the settings or else from the
 * first associated MEP element's size parameter.
 */
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;

namespace DirectShapeParameters.ParametersAssigners
{
    public static class AssignerUtils
    {
        public static double ConvertStringMeasurementToDoubleFeet(string measurement)
        {
            if (string.IsNullOrEmpty(measurement))
                return 0;

            // The diameter sign is stripped before parsing, so text such as ø2" parses like 2".
            return new Length(measurement.Replace("ø", string.Empty))[LengthUnits.DecimalFeet];
        }

        /// <summary>
        /// A positive hanger size from settings wins; otherwise the size comes from the first MEP
        /// element's diameter, or failing that its size text.
        /// </summary>
        public static string GetHangerSize(this HangerSettings settings, Document document)
        {
            var hangerSize = settings.GetHangerSize();
            if (ScalarMath.IsGreaterThan(hangerSize, 0))
            {
                // Settings sizes are in decimal feet: 0.25 ft becomes 3 decimal inches, which is
                // then expressed as fractional inches for its display text.
                var lengthInDecimalInches = new Length(hangerSize, LengthUnits.DecimalFeet)[LengthUnits.DecimalInches];
                var length = new Length(lengthInDecimalInches, LengthUnits.FractionalInches);
                return length.DisplayValue;
            }

            // This is null when MepIds is empty or the first id resolves to nothing; the null
            // flows through GetSizeParameter and an empty string is returned.
            var mep = settings.MepIds.Select(id => document.GetElement(id)).FirstOrDefault();

            string value = string.Empty;
            var parameter = mep.GetSizeParameter();
            var sizeParameter = parameter?.AsString();
            // A numeric diameter in feet is converted like the settings size, while a text size is
            // parsed as fractional inches.
            if (parameter != null && parameter.StorageType == StorageType.Double)
            {
                var sizeInDecimalInches = new Length(parameter.AsDouble(), LengthUnits.DecimalFeet)[LengthUnits.DecimalInches];
                value = new Length(sizeInDecimalInches, LengthUnits.FractionalInches).DisplayValue;
            }
            else if (!string.IsNullOrEmpty(sizeParameter))
            {
                value = new Length(sizeParameter, LengthUnits.FractionalInches).DisplayValue;
            }

            return value.Trim();
        }

        private static Parameter GetSizeParameter(this Element mep)
        {
            // Pipe diameter is preferred and the calculated size is the fallback; a null element
            // gives null.
            var sizeParameter = mep?.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            return sizeParameter ?? mep?.get_Parameter(BuiltInParameter.RBS_CALCULATED_SIZE);
        }
    }
}
