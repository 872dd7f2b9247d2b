/*
 * Works out a size for a hanger from the MEP element it supports. The result is either a display
 * string in fractional inches or, parsed back from that string, a length in decimal feet.
 */
using System.Linq;
using DirectShapeControl.Model.Hangers;
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData;
using BradeLia.Common.Constants;
using BradeLia.Maths.Units;
using BradeLia.Maths;
using BradeLia.Revit.Extensions;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using BradeLia.Revit.ElementDistillation;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers;
using DirectShapeModel.Hangers.Settings;
using Galrinix.Revit;
using DirectShapeManagement.Models;
using DirectShapeModel.Hangers.Settings.Cable;
using DirectShapeParameters.ParametersAssigners.Base;
using BradeLia.Revit.Constants;

namespace DirectShapeParameters.ParametersAssigners;

public static class AssignerUtils
{ 
    public static double GetHangerSizeNumber(this HangerSettings settings, Document document)
    {
        return ConvertStringMeasurementToDoubleFeet(GetHangerSize(settings, document));
    }

    public static double ConvertStringMeasurementToDoubleFeet(string measurement)
    {
        // Null or empty input yields 0, so a hanger with no size that can be worked out reads as
        // zero feet.
        if (string.IsNullOrEmpty(measurement))
        {
            return 0;
        }
        // The ø diameter sign is stripped before parsing, and the parsed length is read in decimal
        // feet.
        return new Length(measurement.Replace("ø", string.Empty))[LengthUnits.DecimalFeet];
    }
    
    public static string GetHangerSize(this HangerSettings settings, Document document)
    {
        // Only the first MEP id is used. With no ids, mep is null and both values below fall back
        // to 0, so the size-parameter path runs and yields an empty string.
        var mep = settings.MepIds.Select(id => document.GetElement(id)).FirstOrDefault();

        var insulationThickness = mep?.GetMepInsulationThickness(settings.IncludeInsulation ?? default) ?? default;
        var diameter = mep?.GetMainPrimaryMepSize().Width ?? default;
        // With no insulation and a positive width, the size comes straight from the element's
        // width: a width of 0.5 ft becomes 6 in and is shown as a fractional-inch string.
        // Otherwise the size parameter is read instead.
        if (ScalarMath.IsAlmostEqualTo(insulationThickness, 0) && ScalarMath.IsGreaterThan(diameter, 0))
        {
            return new Length(new Length(diameter, LengthUnits.DecimalFeet)[LengthUnits.DecimalInches], LengthUnits.FractionalInches).DisplayValue;
        }

        var size = string.Empty;

        var sizeParameter = mep.GetSizeParameter();
        var sizeString = sizeParameter?.AsString();

        if (!string.IsNullOrEmpty(sizeString))
        {
            size = new Length(sizeString, LengthUnits.FractionalInches).DisplayValue;
        }

        return size.Trim();
    }

    private static Parameter GetSizeParameter(this Element mep)
    {
        // Round duct diameter is tried first and the pipe size parameter only when it is absent; a
        // null element gives null.
        return mep?.get_Parameter(MepParamsIdentifiers.ROUND_DUCT_DIA) ?? mep?.get_Parameter(MepParamsIdentifiers.PIPE_SIZE);
    }
}
