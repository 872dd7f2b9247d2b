/*
 * Keeps one lazily built manager over the StrutNut parts exported by the shared container, listed
 * once on the first GetInstance call. It looks strut nuts up by exact name.
 */
using System.Linq;
using System.Collections.Generic;
using DirectShapeControl.Model.Composition;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Model.Hardware.StrutNuts.Management
{
	public class StrutNutManager
	{
        private static StrutNutManager _instance;

        public IEnumerable<StrutNut> StrutNuts { get; }

        protected StrutNutManager(IEnumerable<StrutNut> strutNuts)
        {
            StrutNuts = strutNuts;
        }

        public StrutNut GetStrutNutByName(string name)
        {
            return StrutNuts.FirstOrDefault(a => a.Name.Equals(name));
        }

        public string GetStrutNutDescriptionByName(string name)
        {
            // Has no null check on the lookup, so an unknown name throws NullReferenceException
            // instead of returning null.
            return GetStrutNutByName(name).Description;
        }

        public static StrutNutManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new StrutNutManager(Composition.Composition.CompositionContainer.GetExportedValues<StrutNut>().ToList());
            }

            return _instance;
        }
    }
}
