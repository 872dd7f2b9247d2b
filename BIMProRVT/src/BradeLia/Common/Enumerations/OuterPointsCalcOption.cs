/*
 * Internal choice between Height and Width, with implicit values None 0, Height 1 and Width 2.
 */
namespace BradeLia.Common.Enumerations
{
    internal enum OuterPointsCalcOption
    {
        None = 0,
        Height,
        Width
    }
}
