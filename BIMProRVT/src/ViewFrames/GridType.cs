namespace ViewFrames
{
    /// <summary>
    /// Kind of grid laid over a sheet or a view: it decides which column, row and cell classes
    /// the grid builds.
    /// </summary>
    public enum GridType
    {
        Sheet,
        View
    }
}
