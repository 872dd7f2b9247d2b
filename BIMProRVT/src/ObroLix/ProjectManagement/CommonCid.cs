namespace ObroLix.ProjectManagement
{
    /// <summary>
    /// Item custom ids (CIDs) that mark a missing item as a hanger. The pattern numbers are not
    /// held anywhere in this code, so these values match no real CID: until they are filled in,
    /// missing items are read as non-hangers.
    /// </summary>
    internal enum CommonCid
    {
        Hanger = -1,
        HangerAssembly = -2,
        HangerAttachment = -3
    }
}
