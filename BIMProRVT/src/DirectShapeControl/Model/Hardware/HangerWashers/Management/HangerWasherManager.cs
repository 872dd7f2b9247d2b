/*
 * Shares one lazily built manager over the HangerWasher parts exported by the container, read into
 * a list on first use. It finds a washer by name or by WasherTypes value.
 */
using System.Linq;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using DirectShapeModel.Enums;
using DirectShapeControl.Model.Composition;

namespace DirectShapeControl.Model.Hardware.HangerWashers.Management
{
	public class HangerWasherManager
	{
        private static HangerWasherManager _instance;

        public IEnumerable<HangerWasher> HangerWashers { get; }

        protected HangerWasherManager(IEnumerable<HangerWasher> hangerWashers)
        {
            HangerWashers = hangerWashers;
        }

        public HangerWasher GetHangerWasherByName(string name)
        {
            return HangerWashers.FirstOrDefault(a => a.Name.Equals(name));
        }

        public HangerWasher GetHangerWasherByType(WasherTypes washerType)
        {
            // Returns the first washer of the requested type, or null. The flat and square washers
            // export Round and Square, so each of those types finds one of them.
            return HangerWashers.FirstOrDefault(a => a.Type == washerType);
        }

        public static HangerWasherManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new HangerWasherManager(Composition.Composition.CompositionContainer.GetExportedValues<HangerWasher>().ToList());
            }

            return _instance;
        }
    }
}
