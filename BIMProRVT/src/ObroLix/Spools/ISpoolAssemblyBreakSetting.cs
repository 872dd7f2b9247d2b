namespace ObroLix.Spools
{
    /// <summary>
    /// Spool assembly break setting.
    /// </summary>
    public interface ISpoolAssemblyBreakSetting
    {
        /// <summary>
        /// Maximum count.
        /// </summary>
        int MaxCount { get; set; }

        /// <summary>
        /// Keep last element.
        /// </summary>
        bool KeepLastElement { get; set; }

        /// <summary>
        /// Keep remaining straight.
        /// </summary>
        bool KeepRemainingStraight { get; set; }

        /// <summary>
        /// Checks whether the rule is followed for the given object.
        /// </summary>
        bool IsRuleFollowed(object obj);
    }
}
