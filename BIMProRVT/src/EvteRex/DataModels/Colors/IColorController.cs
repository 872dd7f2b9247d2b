/*
 * Holds color selections, resolves a System.Drawing color for one, maps a transparency integer,
 * and applies colors with a success flag.
 */
using ZalraVel;
using System.Collections.Generic;
using System.Drawing;

namespace EvteRex.DataModels.Colors
{
    public interface IColorController
    {
        List<ColorSelection> ColorSelections { get; set; }

        Color GetSelectedColor(ColorSelection colorSelection);
        int GetTransparencyValue(int transparencyValue);

        bool ApplyColor();

    }
}
