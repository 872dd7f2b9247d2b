namespace CalviRex.Helpers.Enums
{
    /// <summary>
    /// How far a package got, kept with the package so that a retry resumes at the step that
    /// failed: None (nothing saved yet, start with drawings), the step that failed, or Success.
    /// </summary>
    public enum PackageUploadStatus
    {
        None,
        DrawingsUploadFailed,
        FabProObjectUploadFailed,
        ConduitBendDataUploadFailed,
        Success
    }
}
