namespace ViewFrames.Schedules
{
    /// <summary>
    /// Columns a spool sheet schedule can show.
    /// </summary>
    public enum ScheduleColumns
    {
        Tag,
        Quantity,
        Size,
        Description,
        Length,
        Weight,
        Material,
        Service,
        Insulation,
        EndPrep1,
        EndPrep2,
        EndPrep3,
        EndPrep4,
        HangerRodSize,
        HangerRodLength1,
        HangerRodLength2
    }
}
