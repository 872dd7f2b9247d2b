namespace Tags.Model
{
    /// <summary>
    /// What a spool sheet rule's tags show: joint numbering, and the text note type, prefix and
    /// suffix of continuation notes.
    /// </summary>
    public interface ITagValueSettings
    {
        bool AlphabeticalJointTags { get; set; }
        bool UniqueJointTags { get; set; }
        string TextNoteTypeName { get; set; }
        string Prefix { get; set; }
        string Suffix { get; set; }
    }
}
