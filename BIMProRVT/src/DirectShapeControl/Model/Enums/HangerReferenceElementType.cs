namespace DirectShapeControl.Model.Enums
{
    /// <summary>
    /// Kind of element a hanger can be aligned to, as kept in the hanger reference cache.
    /// </summary>
    public enum HangerReferenceElementType
    {
        Mep,
        Level,
        ReferencePlane,
        RevitLink,
        Floor
    }
}
