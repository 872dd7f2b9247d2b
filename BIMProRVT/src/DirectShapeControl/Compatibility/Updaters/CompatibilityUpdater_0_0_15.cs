/*
 * Moves trapeze hanger settings from 0.0.15 to 0.0.16 by giving every trapeze and every condition
 * a ChannelSize tier size built from its tier type and old channel depth. Rollback undoes this by
 * copying each tier size's channel depth back. Update runs only when the stored version differs
 * from ToVersion, while Rollback always runs. Both set the version first and finish by writing the
 * settings to the hanger through HangerParametersUtils.SetHangerProperties. The class is exported
 * through MEF as an ICompatibilityUpdater.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Utils;
using DirectShapeModel;
using BradeLia.Net.Extensions.Primitives;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using static DirectShapeControl.Static.Constants.Geometry;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    internal class CompatibilityUpdater_0_0_15 : ICompatibilityUpdater
    {

        /// <summary>
        /// Filled on first read of PossibleTierTypes with every TrapezeHangerTierTypes value, then
        /// reused by this instance for each later description lookup.
        /// </summary>
        private List<DirectShapeControl.Model.Enums.TrapezeHangerTierTypes> _possibleTierTypes;

        public int Order => 15;
        public string FromVersion => "0.0.15";
        public string ToVersion => "0.0.16";
        public bool IsImportant => true;

        private List<DirectShapeControl.Model.Enums.TrapezeHangerTierTypes> PossibleTierTypes
        {
            get
            {
                if (_possibleTierTypes == null)
                {
                    _possibleTierTypes = EnumExtensions.GetEnumValues(typeof(DirectShapeControl.Model.Enums.TrapezeHangerTierTypes)).Cast<DirectShapeControl.Model.Enums.TrapezeHangerTierTypes>().ToList();
                }
                return _possibleTierTypes;
            }
        }

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            // Settings already at 0.0.16 are left alone, so a second Update converts nothing
            // again.
            if (!hangerSettings.Version.Equals(this.ToVersion))
            {
                hangerSettings.Version = this.ToVersion;
                if (hangerSettings is TrapezeHangerSettings trapezeHangerSettings)
                {
                    // Trapezes and conditions are converted by the same rule, each from its own
                    // type and channel depth.
                    for (int i = 0; i < trapezeHangerSettings.Trapezes.Count; i++)
                    {
                        trapezeHangerSettings.Trapezes[i].TierSize = GetNewTierSize(trapezeHangerSettings.Trapezes[i].Type, trapezeHangerSettings.Trapezes[i].ChannelDepth);
                    }
                    hangerSettings.Conditions.ForEach(c => c.TierSize = GetNewTierSize(c.HangerType, c.ChannelDepth));
                }
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }
        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            // No version check here: the version goes back to 0.0.15 even if the settings were
            // never updated.
            hangerSettings.Version = this.FromVersion;
            if (hangerSettings is TrapezeHangerSettings trapezeHangerSettings)
            {
                for (int i = 0; i < trapezeHangerSettings.Trapezes.Count; i++)
                {
                    // Only ChannelDepth is read back from TierSize.
                    trapezeHangerSettings.Trapezes[i].ChannelDepth = trapezeHangerSettings.Trapezes[i].TierSize.ChannelDepth;
                }
                hangerSettings.Conditions.ForEach(c => c.ChannelDepth = c.TierSize.ChannelDepth);
            }
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

        /// <summary>
        /// Matches the type string against each tier type's description; when none matches, as with
        /// null or an unknown name, a default ChannelSize() is returned.
        /// </summary>
        private ChannelSize GetNewTierSize(string type, double oldChannelDepth)
        {
            foreach (var tierType in PossibleTierTypes)
            {
                if (tierType.GetDescription().Equals(type))
                {
                    return GetNewTierSize(tierType, oldChannelDepth);
                }
            }
            return new ChannelSize();
        }
        /// <summary>
        /// The old depth is always the first argument; the second and third depend on the type.
        /// Example: LAngle with depth 0.125 gives (0.125, 0.125, TIER_MATERIAL_THICKNESS), Strut
        /// with 0.25 gives (0.25, 1.625 / 12.0 ≈ 0.1354, TIER_MATERIAL_THICKNESS).
        /// </summary>
        private ChannelSize GetNewTierSize(DirectShapeControl.Model.Enums.TrapezeHangerTierTypes type, double oldChannelDepth)
        {
            switch (type)
            {
                case Model.Enums.TrapezeHangerTierTypes.LAngle:
                    return new ChannelSize(oldChannelDepth,
                        oldChannelDepth,
                        Trapeze.TIER_MATERIAL_THICKNESS);
                case Model.Enums.TrapezeHangerTierTypes.Strut:
                    return new ChannelSize(oldChannelDepth,
                        1.625 / 12.0,
                        Trapeze.TIER_MATERIAL_THICKNESS);
                case Model.Enums.TrapezeHangerTierTypes.DoubleStrut:
                    return new ChannelSize(oldChannelDepth,
                        1.625 / 12.0,
                        Trapeze.TIER_MATERIAL_THICKNESS);
                // StrongBack sets the second and third values to zero.
                case Model.Enums.TrapezeHangerTierTypes.StrongBack:
                    return new ChannelSize(oldChannelDepth,
                        0,
                        0);
                // Any other tier type is built the same way as LAngle.
                default:
                    return new ChannelSize(oldChannelDepth,
                        oldChannelDepth,
                        Trapeze.TIER_MATERIAL_THICKNESS);
            }
        }
    }
}
