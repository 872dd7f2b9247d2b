/*
 * Pairs a key with a value; the constructor sets both and both stay writable.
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
