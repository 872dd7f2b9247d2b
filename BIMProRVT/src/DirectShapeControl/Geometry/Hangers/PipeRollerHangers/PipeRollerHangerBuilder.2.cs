/*
 * Builds pipe roller hangers by choosing one composed hanger implementation per settings object.
 * The static constructor reads every exported PipeRollerHanger once. Setting Settings picks the
 * export whose PipeRollerHangerType matches, gives it those settings and clears the snapped MEP.
 * The mono-rod base builder then works through monoRodHanger, and the rod center sits above the
 * given center by the hanger's rod take-out.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeControl.Geometry.Hangers.Base.Builder;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Settings;
using DirectShapeControl.Utils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeModel.ContentTypes;
using DirectShapeModel.Hangers.Settings;
using System.Linq;
using DirectShapeControl.Geometry.Hangers.Base.Options;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Supplies;
using DirectShapeControl.ProductUsageMapping;
using DirectShapeControl.Supply;
using BradeLia.Revit.VectorMath;

namespace DirectShapeControl.Geometry.Hangers.PipeRollerHangers
{
    [Export(typeof(HangerBuilder))]
    public class PipeRollerHangerBuilder : MonoRodHangerBuilder
    {
        /// <summary>
        /// Filled once per process by the static constructor; ToList materializes the exports so
        /// each Settings assignment searches a fixed list instead of querying the container again.
        /// </summary>
        private static readonly IEnumerable<PipeRollerHanger> _hangers;
        private PipeRollerHanger hanger;
        static PipeRollerHangerBuilder()
        {
            _hangers = Composition.CompositionContainer.GetExportedValues<PipeRollerHanger>().ToList();
        }
        
        public override HangerTypes HangerShape { get { return HangerTypes.PIPE_ROLLER; } }

        public override HangerSettings Settings
        {
            get
            {
                return hanger.Properties;
            }
            set
            {
                var properties = value as PipeRollerHangerSettings;

                // Settings must be a PipeRollerHangerSettings whose type matches one export,
                // because the found hanger is used right away with no null check.
                hanger = _hangers.FirstOrDefault(h => h.PipeRollerHangerType == properties.PipeRollerHangerType);
                hanger.Properties = properties;
                // Drops any element snapped under the previous settings, so snapping starts over
                // for the newly selected hanger.
                snappedMep = null;
            }
        }

        /// <summary>
        /// Gives the mono-rod base builder the hanger chosen by the Settings setter; it stays null
        /// until Settings has been assigned.
        /// </summary>
        protected override MonoRodHanger monoRodHanger
        {
            get { return hanger; }
        }

        /// <summary>
        /// The rod center is the given center lifted along Z by RodTakeOut, e.g. center (1, 2, 3)
        /// with a take-out of 0.25 gives (1, 2, 3.25).
        /// </summary>
        protected override XYZ getRodCenter(XYZ center)
        {
            var takeOut = hanger.HangerDimensions.RodTakeOut.Value;
            return center + XYZ.BasisZ.Multiply(takeOut);
        }
    }

    public abstract class PipeRollerHanger : WasherStyledMonoRodHanger
    {
        public abstract PipeRollerHangerTypes PipeRollerHangerType { get; }

        protected abstract IList<GeometryObject> CreateRollerGeometry(XYZ center, Transform transform);

        public override void UpdateDimensions()
        {
            // Dimensions are looked up from MepSize alone, so they have to be refreshed whenever
            // MepSize changes.
            HangerDimensions = PipeRollerHangerDimensions.GetDimensionsBySize(_properties.MepSize);
        }
    }
}
