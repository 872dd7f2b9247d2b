using System.Reflection;

using BradeLia;

namespace BradeLia.PropertyData.PropertyDefinitions
{
    /// <summary>
    /// Reads and writes one named public property of TProp through reflection.
    /// </summary>
    public abstract class Class_PropDefinition<TSource, TProp>
       : PropertyDefinition<TSource, TProp>, IClass_PropertyDefintion<TSource, TProp>        
       where TSource : class
       where TProp : class
    {

        public override object ReadValue(TSource source, TProp prop)
        {
            if (prop == null) { return null; }//hint-- only when property It self is null
                                              //hint-- value of actual property is what you have to give as output ( not the wrapper) 

            if ((PropertyInfo?.CanRead != true) ||
                 PropertyInfo.GetIndexParameters().Length > 0)
            {
                return null;
            }

            return PropertyInfo.GetValue(prop);

        }
        public override string ReadDisplayValue(TSource source, TProp prop)
        {
            return ReadValue(source, prop)?.ToString();
        }

        public override void WriteValue(TSource source, TProp prop, object value)
        {
            // Writes to read-only or indexed properties are ignored without notice.
            if ((PropertyInfo?.CanWrite == true) &&
                 PropertyInfo.GetIndexParameters().Length == 0)
            {
                PropertyInfo.SetValue(prop, value);
            }
        }
        protected Class_PropDefinition(PropertyKey key) : base(key)
        {
            //Class is a non primitive type, so it has many internal properties anc it need to have PropertyInfo          
            PropertyInfo = typeof(TProp).GetProperty(key.Name);
        }
        public PropertyInfo PropertyInfo { get; }

    }
}
