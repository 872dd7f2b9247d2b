namespace CalviRex.Helpers.Enums
{
    /// <summary>
    /// The outcome of one upload step of a package.
    /// </summary>
    public enum UploadStatus
    {
        Success,
        Fail
    }
}
