/*
 * Maps hanger settings to their naming abbreviation. It takes the naming configuration from the
 * caller, or from the document's extensible storage with defaults filling an empty result. The
 * public method only settles which configuration to use. GetAbbreviation then dispatches on the
 * runtime type name, and two helpers handle the cases that need more than one configured value:
 * trapezes by tier count and clevis hangers by subtype. Any unlisted type returns the settings
 * object's own Abbreviation.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeRevitManagement;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models.NamingConfigurations;
using DirectShapeRevitManagement.ExtensibleStorage;
using DirectShapeRevitManagement.Models.NamingConfigurations;
using DirectShapeRevitManagement.Settings;
using DirectShapeControl.Model.Hangers.Settings;

namespace DirectShapeRevitManagement
{
    public class HangerSettingsReceiver
    {
        public static string GetHangerAbbreviation(Document doc, HangerSettings setting, HangerNamingRevitConfiguration namingSettings = null)
        {
            // With no configuration supplied, every call reads and deserializes the stored
            // configuration again, so a caller naming many hangers can pass one in to avoid
            // repeating that.
            if (namingSettings == null)
            {
                namingSettings = HangerNamingSettings.DeserializeSettings(HangersNamingConfigExtensibleStorage.Get(doc));
                // CopyFrom fills the deserialized object in place, and only when it is empty;
                // otherwise the stored values stand without defaults.
                if (namingSettings.IsEmpty())
                {
                    namingSettings.CopyFrom(new DefaultHangerRevitNamingSettings());
                }
            }

            return GetAbbreviation(namingSettings, setting);
        }

        private static string GetAbbreviation(HangerNamingRevitConfiguration namingConfiguration, HangerSettings setting)
        {
            // Dispatch is by GetType().Name, the exact runtime type without namespace, so
            // subclasses of these settings types are not matched and fall to the default branch.
            switch (setting.GetType().Name)
            {
                case "TrapezeHangerSettings":
                    return GetTrapezeAbbreviation(namingConfiguration, setting);
                case "ClevisHangerSettings":
                    return GetClevisAbbreviation(namingConfiguration, setting);
                case "JHangerSettings":
                    return namingConfiguration.JHookAbbreviation.Value;
                case "PipeConduitClampHangerSettings":
                    return namingConfiguration.A270ConduitClampAbbreviation.Value;
                case "AdjustableSwivelRingHangerSettings":
                    return namingConfiguration.AdjustableSwivelAbbreviation.Value;
                case "BandHangerSettings":
                    return namingConfiguration.BandAbbreviation.Value;
                case "HalfStrapHangerSettings":
                    return namingConfiguration.HalfStrapAbbreviation.Value;
                case "FullStrapHangerSettings":
                    return namingConfiguration.FullStrapAbbreviation.Value;
                case "RoundStrapHangerSettings":
                    return namingConfiguration.RoundStrapAbbreviation.Value;
                case "PipeRollerHangerSettings":
                    return namingConfiguration.PipeRollerAbbreviation.Value;
                case "CableClevisHangerSettings":
                    return namingConfiguration.CableClevisAbbreviation.Value;
                default:
                    return setting.Abbreviation;
            }
        }

        private static string GetTrapezeAbbreviation(HangerNamingRevitConfiguration namingConfiguration, HangerSettings hangerSettings)
        {
            // The switch matched on the name alone, so a same-named class from another namespace
            // fails this cast and returns its own abbreviation.
            if (!(hangerSettings is TrapezeHangerSettings trapezeSettings))
            {
                return hangerSettings.Abbreviation;
            }

            // The index is the number of trapezes minus one: two trapezes read
            // TierAbbreviations[1]. Zero trapezes give -1, and ElementAtOrDefault returns null for
            // negative or too-large indexes, which leads to the fallback below.
            int tierIndex = trapezeSettings.Trapezes.Count - 1;
            ConfigurationItem<string> abbreviationItem = namingConfiguration.TierAbbreviations.ElementAtOrDefault(tierIndex);
            if (abbreviationItem != null)
            {
                return abbreviationItem.Value;
            }
            return hangerSettings.Abbreviation;
        }

        private static string GetClevisAbbreviation(HangerNamingRevitConfiguration namingConfiguration, HangerSettings hangerSettings)
        {
            if (!(hangerSettings is ClevisHangerSettings clevisSettings))
            {
                return hangerSettings.Abbreviation;
            }

            // Each of the three known subtypes reads its own configured entry; any other value
            // keeps the settings object's abbreviation.
            switch (clevisSettings.Type)
            {
                case DirectShapeControl.Model.Enums.ClevisHangerTypes.DEFAULT:
                    return namingConfiguration.ClevisAbbreviation.Value;
                case DirectShapeControl.Model.Enums.ClevisHangerTypes.SHIELD:
                    return namingConfiguration.ClevisShieldAbbreviation.Value;
                case DirectShapeControl.Model.Enums.ClevisHangerTypes.SADDLE:
                    return namingConfiguration.ClevisInsulatedSaddleAbbreviation.Value;
                default:
                    return clevisSettings.Abbreviation;
            }
        }
    }
}
