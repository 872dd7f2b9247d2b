using BradeLia.Maths.Units;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObroLix.DrawingAndProductivity
{
    /// <summary>
    /// This class defines the settings for automatic fitting placement.
    /// All length values default to FEET.
    /// </summary>
    internal class AutoJointRules
    {
        /// <summary>
        /// Length of Stock pipe considered to be reasonable in Feet. 
        /// Minimum Length shoud be enough for a single service fitting to be placed.
        /// Additional fittings shall be placed EVERY MaxLength.
        /// </summary>
        public double MaxLengthInFeet { get; set; }

        /// <summary>
        /// Minimum length of stock required to place a fitting. 
        /// A fitting will not be placed for sections shorter than this. 
        /// </summary>
        public double MinLengthInFeet { get; set; }

        /// <summary>
        /// If true, couplings will be added to joint solution intead of PCAs, where when applicable.
        /// </summary>
        public bool InsertCouplings { get; set; }

        /// <summary>
        /// Service names to which automatic joints apply; empty after ResetDefaults.
        /// </summary>
        public List<string> AllowedServiceNames { get; set; }

        public AutoJointRules()
        {
            ResetDefaults();
        }
        /// <summary>
        /// Defaults: a joint every 20 ft, nothing placed on runs under 10 ft, and no couplings.
        /// </summary>
        public void ResetDefaults()
        {
            InsertCouplings = false;
            MaxLengthInFeet = 20;
            MinLengthInFeet = 10;
            AllowedServiceNames = new List<string>();
        }

        /// <summary>
        /// Serializes all public properties, including the allowed service list, as JSON.
        /// </summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
