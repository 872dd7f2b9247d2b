/*
 * Keeps one lazily created manager holding the HangerNut parts exported by the shared container.
 * The parts are read into a list on the first GetInstance call, and the manager finds a nut by
 * name.
 */
using System.Linq;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using DirectShapeModel.Enums;
using DirectShapeControl.Model.Composition;

namespace DirectShapeControl.Model.Hardware.HangerNuts.Management
{
	public class HangerNutManager
	{
        private static HangerNutManager _instance;

        public IEnumerable<HangerNut> HangerNuts { get; }

        protected HangerNutManager(IEnumerable<HangerNut> hangerNuts)
        {
            HangerNuts = hangerNuts;
        }

        public HangerNut GetHangerNutByName(string name)
        {
            // Uses an exact, case-sensitive name match. Returns null when nothing matches, and the
            // first match wins among duplicates.
            return HangerNuts.FirstOrDefault(a => a.Name.Equals(name));
        }

        public static HangerNutManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new HangerNutManager(Composition.Composition.CompositionContainer.GetExportedValues<HangerNut>().ToList());
            }

            return _instance;
        }
    }
}
