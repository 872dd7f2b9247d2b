/*
 * Hanger washer and nut selections, each stored as a string.
 */
namespace DirectShapeControl.Model
{
    public interface IWasherStyled
    {
        #region Properties

        string HangerWasher { get; set; }
        string HangerNut { get; set; }

        #endregion
    }
}
