/*
 * Builds a single manager lazily from the composed builder exports and indexes them by hardware
 * kind. Each GetBuilder call reconfigures and returns the same shared builder instance for that
 * kind, so state set by one call carries into later calls. A caller should read geometry and
 * offsets before asking for that kind again.
 */
using DirectShapeControl.Geometry.PrimaryAnchors.Builders;
using DirectShapeControl.Model.Composition;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Geometry.PrimaryAnchors
{
    /// <summary>
    /// Hands out one shared builder per rod-top hardware kind, gathered from every BraterioBuilder
    /// exported through composition.
    /// </summary>
    public class PrimaryAnchorBuilderManager
    {
        #region Fields

        private static PrimaryAnchorBuilderManager _instance;
        private readonly Dictionary<RodTopHardware, BraterioBuilder> _anchorBuilders = new Dictionary<RodTopHardware, BraterioBuilder>();

        #endregion Fields

        #region Constructors

        private PrimaryAnchorBuilderManager(IEnumerable<BraterioBuilder> anchorBuilders)
        {
            foreach (var braterioBuilder in anchorBuilders)
            {
                // Dictionary.Add throws ArgumentException when two exports report the same
                // hardware kind, so each kind needs exactly one exported builder.
                _anchorBuilders.Add(braterioBuilder.RodTopHardware, braterioBuilder);
            }
        }

        #endregion Constructors

        #region Methods

        public static PrimaryAnchorBuilderManager GetInstance()
        {
            // The first call composes and stores the manager, and later calls return the stored
            // one.
            return _instance ??
                   (_instance = new PrimaryAnchorBuilderManager(Composition.CompositionContainer
                       .GetExportedValues<BraterioBuilder>().ToList()));
        }

        public BraterioBuilder GetBuilder(RodTopHardware rodTopHardware, double rodDiameter, string anchorDescription)
        {
            // The indexer throws KeyNotFoundException for a kind with no exported builder.
            var builder = _anchorBuilders[rodTopHardware];
            // Clears any dimension left by the other overload; otherwise it would still come
            // before the description and rod-diameter lookup.
            builder.SetDimension(null);
            builder.SetRodDiameter(rodDiameter);
            builder.SetAnchorDescription(anchorDescription);
            return builder;
        }

        public BraterioBuilder GetBuilder(RodTopHardware rodTopHardware, PrimaryAnchorDimensionsBase primaryAnchorDimensions)
        {
            // A dimension set here wins in the lookup until the other overload clears it.
            var builder = _anchorBuilders[rodTopHardware];
            // Rod diameter and description are left as they were; they only matter when this value
            // is null or is not of the builder's dimension type.
            builder.SetDimension(primaryAnchorDimensions);
            return builder;
        }

        #endregion Methods
    }
}
