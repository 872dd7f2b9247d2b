/*
 * Holds two integer lists for a fabrication condition. Clone builds new lists with ToList, so
 * adding or removing entries on a clone leaves the original lists unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.Rules
{
    public class HangerSettingsFabricationCondition
    {
        public List<int> Services { get; set; } = new List<int>();
        public List<int> Materials { get; set; } = new List<int>();

        /// <summary>
        /// Throws if either list has been set to null.
        /// </summary>
        public HangerSettingsFabricationCondition Clone()
        {
            return new HangerSettingsFabricationCondition
            {
                Services = Services.ToList(),
                Materials = Materials.ToList()
            };
        }
    }
}
