/*
 * Keys a built-in Revit parameter by its integer value written as a string, so 42 becomes "42"; an
 * int converts to this type implicitly.
 */
namespace BradeLia.Data
{
    internal class KeyDefinition_BuiltInRevitParam : KeyDefinition
    {
        internal override string GetKey() => string.Format("{0}", BuiltInParamIntValue);
        internal int BuiltInParamIntValue { get; }
        internal KeyDefinition_BuiltInRevitParam(int builtInParamIntValue) => this.BuiltInParamIntValue = builtInParamIntValue;
        public static implicit operator KeyDefinition_BuiltInRevitParam(int builtInParameterIntValue) => new KeyDefinition_BuiltInRevitParam(builtInParameterIntValue);
    }
}
