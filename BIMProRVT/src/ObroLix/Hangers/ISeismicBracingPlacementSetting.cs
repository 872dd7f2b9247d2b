/*
 * Read-write seismic bracing settings: a selected brace type plus, for lateral and for
 * longitudinal splayed bracing, an on/off flag and a spacing held as a Length.
 */
using BradeLia.Maths.Units;
using MelleVik.Commands;

namespace ObroLix.Hangers
{
    public interface ISeismicBracingPlacementSetting
    {
        BraceType SelectedBraceType
        {
            get;
            set;
        }

        bool AddLateralBracing
        {
            get;
            set;
        }

        Length LateralBracingSpacing
        {
            get;
            set;
        }

        bool AddLongitudinalSplayedBracing
        {
            get;
            set;
        }

        Length LongitudinalSplayedBracingSpacing
        {
            get;
            set;
        }
    }
}
