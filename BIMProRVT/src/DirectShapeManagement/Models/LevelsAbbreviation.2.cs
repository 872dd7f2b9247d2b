/*
 * Pairs a level name with an override value. The class is marked Serializable and has both a
 * two-argument and a parameterless constructor.
 */
using System;

namespace DirectShapeManagement.Models
{
    [Serializable]
    public class LevelsAbbreviation
    {
        public string Name { get; set; }
        public string OverrideValue { get; set; }

        public LevelsAbbreviation(string name, string overrideValue)
        {
            Name = name;
            OverrideValue = overrideValue;
        }

        public LevelsAbbreviation()
        {
        }
    }
}
