/*
 * Keeps one shared strut nut manager. The first request fills it with every IStrutNutBuilder
 * exported to the composition container, cast to StrutNut. Later name lookups return the stored
 * nut as its builder interface.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Hardware.StrutNuts;
using DirectShapeControl.Model.Hardware.StrutNuts.Management;
using DirectShapeControl.Model.Composition;

namespace DirectShapeControl.Geometry.Hardware.StrutNuts.Management
{
    public class StrutNutBuilderManager : StrutNutManager
    {
        static StrutNutBuilderManager _instance;

        StrutNutBuilderManager(IEnumerable<StrutNut> strutNuts) : base(strutNuts)
        {
        }

        public IStrutNutBuilder GetStrutNutGeometryByName(string name)
        {
            // Returns null when the matched nut is not an IStrutNutBuilder.
            return GetStrutNutByName(name) as IStrutNutBuilder;
        }

        public static StrutNutBuilderManager GetInstance()
        {
            if (_instance == null)
            {
                // The exports are gathered once, and the list is never rebuilt afterwards.
                _instance = new StrutNutBuilderManager(Composition.CompositionContainer.
                                                                          GetExportedValues<IStrutNutBuilder>().
                                                                          Cast<StrutNut>().ToList());
            }

            return _instance;
        }
    }
}
