/*
 * Bindable seismic bracing settings persisted as XML. Each property reads through Get with a
 * default and writes through SetNotify. Values never set read as cable bracing, both bracing kinds
 * off, and spacings of 10 for lateral and 40 for longitudinal bracing, in foot-inch units.
 */
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using OldRevitHangers = MelleVik;

namespace ObroLix.Hangers
{
    public class SeismicBracingPlacementSettings : IViewModel, ISettingsXML, ISeismicBracingPlacementSetting
    {
        public BRADELIA_Version SettingsVersion { get; set; }

        public BRADELIA_Version MiniumCompatibleVersion => new BRADELIA_Version(3, 5, 2, 0);

        public OldRevitHangers.Commands.BraceType SelectedBraceType
        {
            get => Get<OldRevitHangers.Commands.BraceType>(defaultValue: OldRevitHangers.Commands.BraceType.Cable);
            set => SetNotify(value);
        }

        public bool AddLateralBracing
        {
            get => Get<bool>(defaultValue: false);
            set => SetNotify(value);
        }

        public Length LateralBracingSpacing
        {
            get => Get<Length>(nameof(LateralBracingSpacing), () => new Length(10, LengthUnits.FractionalFootInches));
            set => SetNotify(value);
        }

        public bool AddLongitudinalSplayedBracing
        {
            get => Get<bool>(defaultValue: false);
            set => SetNotify(value);
        }

        public Length LongitudinalSplayedBracingSpacing
        {
            get => Get<Length>(nameof(LongitudinalSplayedBracingSpacing), () => new Length(40, LengthUnits.FractionalFootInches));
            set => SetNotify(value);
        }
    }
}
