namespace Rules.Model
{
    /// <summary>
    /// A rule that holds size conditions of type T, compared against the element size chosen by
    /// SizeType.
    /// </summary>
    public interface IRulesConditions<T>
    {
        T Conditions { get; set; }
        SizeType SizeType { get; set; }
    }
}
