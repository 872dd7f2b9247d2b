/*
 * Maps each RodTopHardware value to the builder exported for it through the composition container.
 * The map is filled once, on the first GetInstance call. Builders are shared instances, so
 * GetBuilder reconfigures the chosen one in place, and its settings last until the next GetBuilder
 * call for that hardware.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Geometry.PrimaryAnchors.Builders;
using DirectShapeControl.Model.Composition;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Geometry.PrimaryAnchors
{
    public class PrimaryAnchorBuilderManager
    {
        // Iniciamos la propiedad al crear la clase
        private Dictionary<RodTopHardware, BraterioBuilder> AnchorBuilders { get; } = new Dictionary<RodTopHardware, BraterioBuilder>();

        private static PrimaryAnchorBuilderManager _instance;

        private PrimaryAnchorBuilderManager(IEnumerable<BraterioBuilder> anchorBuilders)
        {
            foreach (var builder in anchorBuilders)
            {
                // Add throws ArgumentException if two exported builders report the same hardware
                // value.
                AnchorBuilders.Add(builder.RodTopHardware, builder);
            }
        }

        public static PrimaryAnchorBuilderManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new PrimaryAnchorBuilderManager(Composition.CompositionContainer.GetExportedValues<BraterioBuilder>().ToList());
            }

            return _instance;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for hardware with no registered
        /// builder.
        /// </summary>
        public BraterioBuilder GetBuilder(RodTopHardware rodTopHardware, double rodDiameter, string anchorDescription)
        {
            // Guardamos el builder
            var builder = AnchorBuilders[rodTopHardware];

            // Guardamos los valores necesarios
            builder.SetRodDiameter(rodDiameter);
            builder.SetAnchorDescription(anchorDescription);
            // Clears any explicit dimension left by the other overload, so the lookup by
            // description and diameter applies.
            builder.SetDimension(null);

            return builder;
        }

        public BraterioBuilder GetBuilder(RodTopHardware rodTopHardware, PrimaryAnchorDimensionsBase primaryAnchorDimensions)
        {
            // Guardamos el builder
            var builder = AnchorBuilders[rodTopHardware];

            // Guardamos los valores necesarios
            builder.SetDimension(primaryAnchorDimensions);
            // Resets the lookup inputs, so only the explicit dimension is used, and only when it
            // matches the builder's type.
            builder.SetRodDiameter(0.0D);
            builder.SetAnchorDescription(null);

            return builder;
        }
    }
}
