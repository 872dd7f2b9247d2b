/*
 * Lazily builds one shared manager over the HangerTopBolt parts exported by the container, copying
 * them into a list on the first GetInstance call. It finds bolts by exact name.
 */
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeModel.Enums;
using DirectShapeControl.Model.Composition;

namespace DirectShapeControl.Model.HangetTopBolts.Management
{
    public class HahgerTopBoltManager
    {
        private static HahgerTopBoltManager instance = null;

        public IEnumerable<HangerTopBolt> HangerTobBolts { get; }

        protected HahgerTopBoltManager(IEnumerable<HangerTopBolt> hangerTopBolts)
        {
            HangerTobBolts = hangerTopBolts;
        }

        /// <summary>
        /// Returns the bolt object itself, or null for an unknown name.
        /// </summary>
        public HangerTopBolt GetHangerTopBoltName(string name)
        {
            return HangerTobBolts.FirstOrDefault(a => a.Name.Equals(name));
        }

        public string GetTopBoltDescriptionByName(string name)
        {
            // Reads Description from the lookup without a null check, so an unknown name raises
            // NullReferenceException.
            return GetHangerTopBoltName(name).Description;
        }

        public static HahgerTopBoltManager GetInstance()
        {
            if (instance == null)
            {
                instance = new HahgerTopBoltManager(Composition.Composition.CompositionContainer.GetExportedValues<HangerTopBolt>().ToList());
            }

            return instance;
        }
    }
}
