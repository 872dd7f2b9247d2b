namespace HangerWorksPro.HangerSizing
{
    /// <summary>
    /// Marks hanger content that can carry several runs at once (a strut hanger can, a clevis
    /// hanger cannot).
    /// </summary>
    public interface ISupportsMultiRun
    {
    }
}
