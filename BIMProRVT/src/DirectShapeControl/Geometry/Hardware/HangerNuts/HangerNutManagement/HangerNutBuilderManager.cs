/*
 * Keeps one shared lookup of hanger nut builders. The first request gathers every
 * IHangerNutBuilder exported to the composition container and passes them to the base nut manager
 * as HangerNut. Later lookups by name return the stored nut cast back to its builder interface.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Hardware.HangerNuts;
using DirectShapeControl.Model.Hardware.HangerNuts.Management;
using DirectShapeControl.Model.Composition;

namespace DirectShapeControl.Geometry.Hardware.HangerNuts.HangerNutManagement
{
    public class HangerNutBuilderManager : HangerNutManager
    {
        static HangerNutBuilderManager _instance;

        HangerNutBuilderManager(IEnumerable<HangerNut> hangerNuts) : base(hangerNuts)
        {
        }

        public IHangerNutBuilder GetHangerNutGeometryByName(string name)
        {
            // The as-cast yields null when the nut matched by name does not implement
            // IHangerNutBuilder.
            return GetHangerNutByName(name) as IHangerNutBuilder;
        }

        public static HangerNutBuilderManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new HangerNutBuilderManager(Composition.CompositionContainer.
                                                                           GetExportedValues<IHangerNutBuilder>().
                                                                           Cast<HangerNut>().ToList());
            }

            return _instance;
        }
    }
}
