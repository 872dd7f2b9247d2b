/*
 * Describes a field by category, source type, storage type and name, all held as strings.
 */
namespace BradeLia.Common.Interfaces
{
    public interface IFieldDefinition
    {
        string CategoryName { get; set; }
        string SourceType { get; set; }
        string StorageType { get; set; }
        string Name { get; set; }
       
    }
}
