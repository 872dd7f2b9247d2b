/*
 * Pairs an observable collection of selection view models with the plain selection list taken from
 * settings.
 */
using ZalraVel;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvteRex.DataModels.Colors
{
    internal interface IColorViewModel
    {

        ObservableCollection<ColorSelection_ViewModel> ColorSelections { get; set; }
        List<ColorSelection> ColorSelectionsFromSettings { get; set; }
    }
}
