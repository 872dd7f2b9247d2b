/*
 * An ISizable that also exposes an MEP element.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Units;

namespace HangerWorksPro.HangerSizing
{
    public interface IElementSizable : ISizable
    {
        IElement_MEP Element_MEP { get; }
    }
}
