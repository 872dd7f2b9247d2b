/*
 * Holds a key paired with a value, both set by the constructor and changeable later.
 */
namespace DirectShapeManagement.Models
{
    public class Abbreviation
    {
        public string Key { get; set; }
        public string Value { get; set; }
        
        public Abbreviation(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
