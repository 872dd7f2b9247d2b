namespace ViewFrames.Schedules
{
    /// <summary>
    /// Columns of the joint tracking schedule.
    /// </summary>
    public enum JointColumns
    {
        Tag,
        Size,
        Quantity,
        Description,
        Material
    }
}
