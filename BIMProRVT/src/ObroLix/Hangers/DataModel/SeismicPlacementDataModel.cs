/*
 * Wraps the seismic bracing settings store, exposes its XML settings object, and offers every
 * brace type except None with its description.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using MelleVik.Commands;

namespace ObroLix.Hangers.DataModel
{
    public class SeismicPlacementDataModel
    {
        public Dictionary<BraceType, string?> AvailableBracingTypes =>
            BradeLia.Net.Extensions.Primitives.EnumExtensions.GetEnumValues<BraceType>()
                .Where(x=> x != BraceType.None)
                .ToDictionary(x => x, x => x.GetDescription());

        public SettingsXML<SeismicBracingPlacementSettings> Settings { get; }

        /// <summary>
        /// Each read goes through Settings, so it reflects whatever object Settings currently
        /// holds.
        /// </summary>
        public SeismicBracingPlacementSettings XMLSettings => Settings.XMLSettings;

        public SeismicPlacementDataModel(SettingsXML<SeismicBracingPlacementSettings> settings)
        {
            Settings = settings;
        }
    }
}
