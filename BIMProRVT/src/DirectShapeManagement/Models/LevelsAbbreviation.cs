/*
 * Maps a level name to an override value, as a serializable object with a full constructor and an
 * empty one.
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
