namespace ViewFrames.Sheets
{
    /// <summary>
    /// Whether a spool sheet is made as an assembly sheet or as a plain project sheet.
    /// </summary>
    public enum SpoolSheetStorageOption
    {
        AssemblySheet,
        ProjectSheet
    }
}
