namespace CalviRex.Helpers.Enums
{
    /// <summary>
    /// Where one step of a package upload stands, as reported through
    /// BatchProcessingProgressEventArgs: Uploading while the requests run, then one of
    /// Success, Failed or Canceled.
    /// </summary>
    public enum OperationStatus
    {
        Uploading,
        Success,
        Failed,
        Canceled
    }
}
