/*
 * Builder for pipe/conduit clamp hangers. It loads every exported PipeConduitClampHanger once, and
 * each Settings assignment selects the one whose ClampHangerType matches and hands it to the
 * mono-rod base builder.
 */
using Autodesk.Revit.DB;
using System.ComponentModel.Composition;
using DirectShapeControl.Model.Composition;
using System.Linq;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Enums;
using geo = DirectShapeControl.Geometry.Hangers.Base.Hangers;
using System.Collections.Generic;

namespace DirectShapeControl.Geometry.Hangers.PipeConduitClampHangers {
    [Export(typeof(HangerBuilder))]
    public class PipeConduitClampHangerBuilder : MonoRodHangerBuilder {
        /// <summary>
        /// Filled once by the static constructor. Every builder of this type shares these
        /// instances, so a Properties assignment in one builder changes what the others see.
        /// </summary>
        static readonly IEnumerable<PipeConduitClampHanger> _hangers;
        PipeConduitClampHanger hanger;

        public override HangerTypes HangerShape => HangerTypes.PIPE_CONDUIT_CLAMP;

        public override HangerSettings Settings {
            // The getter reads hanger, so Settings must be assigned before it is read.
            get => hanger.Properties;

            set {
                // The value must be PipeConduitClampHangerSettings, and its type must match an
                // export. Otherwise props or hanger is null and the following lines throw.
                var props   = value as PipeConduitClampHangerSettings;
                hanger      = _hangers.FirstOrDefault(h => h.ClampHangerType == props.PipeConduitClampHangerType);
                hanger.Properties   = props;
                snappedMep = null;
            }
        }

        protected override geo.MonoRodHanger monoRodHanger => hanger;


        static PipeConduitClampHangerBuilder() {
            _hangers = Composition.CompositionContainer.GetExportedValues<PipeConduitClampHanger>()
                        .ToList();
        }

        public PipeConduitClampHangerBuilder() { }


        /// <summary>
        /// The rod starts RodTakeOut above center along +Z, using the selected hanger's current
        /// HangerDimensions.
        /// </summary>
        protected override XYZ getRodCenter(XYZ center) {
            var topHEight   = hanger.HangerDimensions.RodTakeOut.Value;
            return center + XYZ.BasisZ.Multiply(topHEight);
        }
    }
}
