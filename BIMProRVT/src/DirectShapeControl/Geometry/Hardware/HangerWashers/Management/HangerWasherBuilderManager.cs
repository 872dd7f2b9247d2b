/*
 * Keeps one shared washer manager, built on the first request from every IHangerWasherBuilder
 * exported to the composition container. The base manager stores these builders as HangerWasher.
 * Lookups by name or by WasherTypes return the match cast back to its builder interface.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Hardware.HangerWashers.Management;
using DirectShapeControl.Model.Hardware.HangerWashers;
using DirectShapeModel.Enums;
using DirectShapeControl.Model.Composition;

namespace DirectShapeControl.Geometry.Hardware.HangerWashers.Management
{
    public class HangerWasherBuilderManager : HangerWasherManager
    {
        static HangerWasherBuilderManager _instance;

        HangerWasherBuilderManager(IEnumerable<HangerWasher> hangerWashers) : base(hangerWashers)
        {
            
        }

        public IHangerWasherBuilder GetHangerWasherGeometryByName(string name)
        {
            return GetHangerWasherByName(name) as IHangerWasherBuilder;
        }

        public IHangerWasherBuilder GetHangerWasherGeometryByType(WasherTypes washerType)
        {
            // Both lookups return null when the stored washer is not an IHangerWasherBuilder.
            return GetHangerWasherByType(washerType) as IHangerWasherBuilder;
        }

        public static HangerWasherBuilderManager GetInstance()
        {
            if (_instance == null)
            {
                // The Cast throws InvalidCastException if an export does not derive from
                // HangerWasher. Because the constructor is private, this is the only place the
                // manager is created.
                _instance = new HangerWasherBuilderManager(Composition.CompositionContainer.
                                                                             GetExportedValues<IHangerWasherBuilder>()
                                                                                                      .Cast<HangerWasher>().
                                                                             ToList());
            }

            return _instance;
        }
    }
}
