/*
 * Holds one shared manager of hanger top bolt builders, filled from the composition container's
 * exports, and lets callers fetch a builder by name.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.HangetTopBolts.Management;

namespace DirectShapeControl.Geometry.TopBoltConnection.Management
{
    public class HangerTopBoltBuilderManager : HahgerTopBoltManager
    {
        /// <summary>
        /// Created lazily on the first GetInstance call and reused afterwards. Builders exported
        /// later are not picked up.
        /// </summary>
        private static HangerTopBoltBuilderManager instance;

        private HangerTopBoltBuilderManager(IEnumerable<Model.HangetTopBolts.HangerTopBolt> hangerTopBolts) : base(hangerTopBolts) 
        {

        }

        public IHangerTopBoltBuilder GetHangerBoltGeometryByName(string name)
        {
            // The base lookup result is cast with as, so a match that is not an
            // IHangerTopBoltBuilder comes back as null.
            return GetHangerTopBoltName(name) as IHangerTopBoltBuilder;
        }

        public static HangerTopBoltBuilderManager GetInstance()
        {
            if(instance == null)
            {
                // Each exported builder must also be a HangerTopBolt, or Cast throws an
                // InvalidCastException when ToList enumerates the exports.
                instance = new HangerTopBoltBuilderManager(Composition.CompositionContainer.GetExportedValues<IHangerTopBoltBuilder>().Cast<Model.HangetTopBolts.HangerTopBolt>().ToList());
            }

            return instance;
        }
    }
}
