/*
 * Writes a teardrop hanger DirectShape's parameters. Its dimensions come from the catalog register
 * singleton by MEP size. That one lookup feeds both the shared base assignment and the
 * teardrop-specific step, which sets the total strap length and the hardware text. The
 * single-elevation parameters are written last. MEF exports the class as an IParametersAssigner,
 * and the override passes only TearDropHangerSettings on.
 */
using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Hangers.Dimensions;
using DirectShapeParameters.ParametersAssigners;
using BradeLia.Maths.Units;
using BradeLia.Revit.Extensions;
using Autodesk.Revit.DB.Plumbing;

namespace DirectShapeParameters.TagsAssigners
{
    [Export(typeof(IParametersAssigner))]
    // ReSharper disable once InconsistentNaming
    public class TearDropHangerParametersAssigner: ParametersAssigner
    {
        public override Type SettingsType { get; set; } = typeof( TearDropHangerSettings );

        public static void Assign(DirectShape directShape, TearDropHangerSettings settings)
        {
            // The clevis and J assigners call a static GetDimensionsBySize, but here the
            // dimensions come from the catalog register instead.
            var tearDropHangerDimensions = CatalogHangerDimensionsExtensions.GetTearDropDimensions(DirectShapeModel.Catalogs.CatalogRegister.Instance, settings.MepSize);

            BaseParametersAssignment(directShape, settings, tearDropHangerDimensions);
            SetTearDropHangerParameters(directShape, settings, tearDropHangerDimensions);
            AssignSingleElevationParameters(directShape, settings);
        }

        public override void Assign(DirectShape directShape, DirectShapeControl.Model.Hangers.HangerSettings settings)
        {
            if (settings is TearDropHangerSettings tearDropHangerSettings)
            {
                Assign(directShape, tearDropHangerSettings);
            }
        }
        
        private static void SetTearDropHangerParameters(DirectShape directShape, TearDropHangerSettings settings,
            TearDropHangerDimensions dimensions)
        {
            Parameter hangerTotalStrapLength = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Total_Strap_Length);
            Parameter hardwareParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Hardware);

            // The hardware text is the rod diameter's GetLength() string followed by " Hex Nut".
            // It is built before the guarded block below.
            var hangerHardwareValue = settings.Rod.Diameter.GetLength() + " Hex Nut";
            
            string name = $"Parameter Assigner: failed to set TearDropHanger hanger parameters {directShape?.Id.GetValue_Integer()}.";
            ExceptionsExtensions.RunSafe(() =>
            {
                // Total strap length is the catalog's FullSize read in decimal feet, not a value
                // from the settings. Both sets run inside RunSafe with a message that names the
                // element id.
                hangerTotalStrapLength?.Set(dimensions.FullSize[LengthUnits.DecimalFeet]);
                hardwareParameter?.Set(hangerHardwareValue);
            }, name);
        }
    }
}
