namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// Kind of object held in a view grid cell.
    /// </summary>
    enum ViewCellContentsType
    {
        None,
        TagHeadLocation,
        Text,
        IndependentTag,
        Dimension,
        TextNote,
        Geometry
    }
}
