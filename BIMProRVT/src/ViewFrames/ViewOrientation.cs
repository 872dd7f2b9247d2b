namespace ViewFrames
{
    /// <summary>
    /// Direction a view looks from: the six orthographic sides and the four isometric corners.
    /// </summary>
    public enum ViewOrientation
    {
        Top,
        Bottom,
        Front,
        Back,
        Left,
        Right,
        IsoNE,
        IsoNW,
        IsoSE,
        IsoSW
    }
}
