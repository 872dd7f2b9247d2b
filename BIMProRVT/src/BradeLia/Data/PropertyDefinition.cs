/*
 * A field read from an item property, whose SourceType always reads "Property". Its constructor
 * leaves CategoryName null, which makes base equality false until that is set.
 */
namespace BradeLia.Data
{
    public class PropertyDefinition : FieldDefinition
    {
        public override string SourceType
        {
            get { return "Property"; }
            set { }
        }

        public PropertyDefinition() { }

        public PropertyDefinition(string name, string storagetype)
        {
            StorageType = storagetype;
            Name = name;
        }
    }
}
