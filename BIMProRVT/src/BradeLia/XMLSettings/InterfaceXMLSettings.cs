/*
 * Versioned XML settings: a settings file carries its version. A forwards-compatible class gives
 * MiniumCompatibleVersion and an earlier type, and rebuilds from an old instance.
 */
using System;

namespace BradeLia.XMLSettings
{
    public interface IClassForwardsCompatible
    {
        BRADELIA_Version MiniumCompatibleVersion { get; }
        Type GetPreviousType(BRADELIA_Version version);
        void BuildFromOldVersion<T>(T oldClass, string folderPath);
    }

    public interface ISettingsXML
    {
        BRADELIA_Version SettingsVersion { get; set; }
    }
}
