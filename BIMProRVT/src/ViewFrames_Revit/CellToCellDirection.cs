namespace ViewFrames_Revit
{
    /// <summary>
    /// Direction from one grid cell to a neighbouring one; rows count upward from the bottom.
    /// </summary>
    enum CellToCellDirection
    {
        None,
        UpLeft,
        Up,
        UpRight,
        Left,
        Right,
        DownLeft,
        Down,
        DownRight
    }
}
