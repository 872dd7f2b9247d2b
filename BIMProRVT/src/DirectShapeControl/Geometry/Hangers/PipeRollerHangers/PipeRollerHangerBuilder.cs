/*
 * Mono-rod hanger builder for the pipe roller shape. All exported PipeRollerHanger variants are
 * loaded once from the composition container. Assigning Settings picks the variant whose
 * PipeRollerHangerType matches and hands it the settings, and the base MonoRodHangerBuilder then
 * works through monoRodHanger. The rod center is lifted by the variant's rod takeout.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Maths;
using BradeLia.Revit;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using static DirectShapeControl.Model.Composition.Composition;
using System.Numerics;
using BradeLia.Revit.ElementDistillation;
using DirectShapeControl.Geometry.Utils;

namespace DirectShapeControl.Geometry.Hangers.PipeRollerHangers
{
    [Export(typeof(HangerBuilder))]
    public class PipeRollerHangerBuilder : MonoRodHangerBuilder
    {
        /// <summary>
        /// Static, so these hanger objects are shared by every builder instance; assigning Settings
        /// on one builder replaces that variant's Properties for all builders holding it.
        /// </summary>
        private static readonly IEnumerable<PipeRollerHanger> _hangers;
        private PipeRollerHanger hanger;
        public override DirectShapeControl.Model.Enums.HangerTypes HangerShape => HangerTypes.PIPE_ROLLER;

        public override HangerSettings Settings
        {
            get => hanger.Properties;
            set
            {
                var props = value as PipeRollerHangerSettings;
                // Takes the first variant with a matching type. If none matches, hanger becomes
                // null. If value is not a PipeRollerHangerSettings, props is null and the lambda
                // dereferences it.
                hanger = _hangers.FirstOrDefault(h => h.PipeRollerHangerType == props.PipeRollerHangerType);
                hanger.Properties = props;
                // Drops any previously snapped MEP, so the next snapping refresh does not reuse a
                // snap made under the old settings.
                snappedMep = null;
            }
        }

        protected override MonoRodHanger monoRodHanger => hanger;

        static PipeRollerHangerBuilder()
        {
            // Runs once per type, before the first builder is used, so the variant list is fixed
            // for the life of the process.
            _hangers = CompositionContainer.GetExportedValues<PipeRollerHanger>().ToList();
        }

        public PipeRollerHangerBuilder()
        {
        }

        /// <summary>
        /// Moves the center up along local Z by the variant's RodTakeOut. For example, a takeout of
        /// 0.25 turns (0,0,0) into (0,0,0.25). HangerDimensions must already be set for the current
        /// size.
        /// </summary>
        protected override XYZ getRodCenter(XYZ center)
        {
            double takeout = hanger.HangerDimensions.RodTakeOut.Value;
            return center + XYZ.BasisZ.Multiply(takeout);
        }

    }
}
