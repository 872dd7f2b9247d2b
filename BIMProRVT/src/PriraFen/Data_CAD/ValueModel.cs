/*
 * Pairs a name, fixed when the object is built, with a value of any type that can be set later.
 */
namespace PriraFen.Data_CAD
{
    public class ValueModel
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public ValueModel(string pName)
        {
            Name = pName;
        }

    }
}
