/*
 * Loads an XML settings file, lets a subclass change it and writes it back. The generic layer
 * names the file after T plus ".xml", for example SelectAllLikeSettings.xml, and checks once at
 * construction whether it exists in the directory. UpgradeSettings does nothing if it did not, so
 * a file created later is skipped.
 */
using BradeLia.XMLSettings;
using System.IO;

namespace BradeLia.ParametersTransition.Settings;


public abstract class SettingsUpgrade_Base<T> : SettingsUpgrade_Base where T : ISettingsXML, new() 
{
    public abstract void UpgradeSettings(SettingsXML<T> settings);

    public override void UpgradeSettings()
    {
        if (SettingsExsist)
        {
            // Writing back happens only after the typed upgrade returns without throwing.
            SettingsXML<T> settings = new(SettingsDirectory, isAlsoGeneric: true);

            UpgradeSettings(settings);

            settings.SerializeToXML();

        }
    }

    public override string SettingsName { get; }
    public override bool SettingsExsist { get; }

    protected SettingsUpgrade_Base(string settingsDirectory) : base(settingsDirectory)
    {
        SettingsName = typeof(T).Name + ".xml";

        string settingFile = Path.Combine(settingsDirectory, SettingsName);

        SettingsExsist = File.Exists(settingFile);
    }
}

public abstract class SettingsUpgrade_Base
{
    public abstract void UpgradeSettings();
    public abstract string SettingsName { get; }
    public abstract bool SettingsExsist { get; }

    private protected string SettingsDirectory { get; }

    protected SettingsUpgrade_Base(string settingsDirectory)
    {
        SettingsDirectory = settingsDirectory;
    }

}
