/*
 * Key definitions whose key is a Guid. KeyDefinition_GUID holds the Guid and returns it as the
 * key, and each subclass only adds ways to build one: from a Guid, from a Guid string, or from a
 * string, tuple or Tuple through an implicit conversion, so tables of keys can be written as
 * literals. A name stored with the Guid never enters the key, so two definitions with the same
 * Guid give the same key whatever their names or subclass. Two subclasses also expose that Guid
 * through ISharedParameter.
 */
using System;

namespace BradeLia.Data
{
    public class KeyDefinition_GUID: KeyDefinition
    {
        /// <summary>
        /// The key is the Guid in its default hyphenated form, independent of any name.
        /// </summary>
        internal override string GetKey() => GUID.ToString();
        internal Guid GUID { get; }
        /// <summary>
        /// The Guid is set only here and has no setter, so a definition's key cannot change after
        /// construction.
        /// </summary>
        internal KeyDefinition_GUID(Guid guid) => GUID = guid;
    }

    internal class KeyDefinition_SharedParam_ProjectInfo : KeyDefinition_GUID
    {
        /// <summary>
        /// new Guid throws FormatException when the string is not a valid Guid; the implicit
        /// conversions below go through this path too.
        /// </summary>
        public KeyDefinition_SharedParam_ProjectInfo(string guid) : base(new Guid(guid)) { }
        public KeyDefinition_SharedParam_ProjectInfo(Guid guid) : base(guid) { }

        /// <summary>
        /// Lets a plain Guid string stand where this type is expected; an invalid string throws at
        /// the assignment, not at a later lookup.
        /// </summary>
        public static implicit operator KeyDefinition_SharedParam_ProjectInfo(string guid) => new KeyDefinition_SharedParam_ProjectInfo(guid);
    }

    public class KeyDefinition_SharedParam_BIMPro : KeyDefinition_GUID
    {
        public string ParameterName { get; }
        /// <summary>
        /// ParameterName is stored for reference and has no effect on Key.
        /// </summary>
        public KeyDefinition_SharedParam_BIMPro(string guid, string parameterName) : base(new Guid(guid))
        {
            this.ParameterName = parameterName;
        }

        public KeyDefinition_SharedParam_BIMPro(Guid guid) : base(guid) { }

        /// <summary>
        /// A (guid, name) value tuple converts directly, so the Guid string is parsed first and the
        /// name kept beside it.
        /// </summary>
        public static implicit operator KeyDefinition_SharedParam_BIMPro((string guid, string parameterName) parameter) =>
            new KeyDefinition_SharedParam_BIMPro(parameter.guid, parameter.parameterName);
    }

    internal class KeyDefinition_SharedParam_BradeLiaBIM : KeyDefinition_GUID, ISharedParameter
    {
        /// <summary>
        /// Name has a public setter, unlike GUID, so it can be changed without changing the key.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Explicit interface implementation exposes the same Guid that forms the key.
        /// </summary>
        Guid ISharedParameter.GUID => GUID;

        public KeyDefinition_SharedParam_BradeLiaBIM(string guid, string propertyName) : base(new Guid(guid))
        {
            Name = propertyName;
        }

        /// <summary>
        /// Built this way, Name stays null.
        /// </summary>
        public KeyDefinition_SharedParam_BradeLiaBIM(Guid guid) : base(guid) { }

        public static implicit operator KeyDefinition_SharedParam_BradeLiaBIM((string guid, string name) tuple) =>
            new KeyDefinition_SharedParam_BradeLiaBIM(tuple.guid, tuple.name);

    }

    internal class KeyDefinition_SharedParam_HangerWorks : KeyDefinition_GUID
    {
        public string PropertyName { get; set; }

        public KeyDefinition_SharedParam_HangerWorks(string guid, string propertyName) : base(new Guid(guid))
        {
            PropertyName = propertyName;
        }

        public KeyDefinition_SharedParam_HangerWorks(Guid guid) : base(guid) { }

        /// <summary>
        /// Takes a System.Tuple rather than a value tuple; Item1 is parsed as the Guid and Item2
        /// kept as PropertyName.
        /// </summary>
        public static implicit operator KeyDefinition_SharedParam_HangerWorks(Tuple<string, string> tuple) => new KeyDefinition_SharedParam_HangerWorks(tuple.Item1, tuple.Item2);

    }

    /// <summary>
    /// A shared parameter of the hanger model (KeyDefs.HangerWorksPro), written as (guid, parameter name).
    /// </summary>
    internal class KeyDefinition_SharedParam_HangerWorksPro : KeyDefinition_GUID, ISharedParameter
    {
        public string Name { get; }

        Guid ISharedParameter.GUID => GUID;

        /// <summary>
        /// This is the only constructor, so every instance is built from a Guid string and a name,
        /// never from a Guid value.
        /// </summary>
        public KeyDefinition_SharedParam_HangerWorksPro(string guid, string propertyName) : base(new Guid(guid))
        {
            Name = propertyName;
        }

        public static implicit operator KeyDefinition_SharedParam_HangerWorksPro((string guid, string propertyName) parameter) =>
            new KeyDefinition_SharedParam_HangerWorksPro(parameter.guid, parameter.propertyName);
    }

    internal class KeyDefinition_SharedParam_SysQue : KeyDefinition_GUID
    {
        /// <summary>
        /// Only the Guid is stored here; both constructors end in the same key for the same Guid.
        /// </summary>
        public KeyDefinition_SharedParam_SysQue(string guid) : base(new Guid(guid)) { }
        public KeyDefinition_SharedParam_SysQue(Guid guid) : base(guid) { }

        public static implicit operator KeyDefinition_SharedParam_SysQue(string guid) => new KeyDefinition_SharedParam_SysQue(guid);
    }

    internal class KeyDefinition_SharedParam_Quaretix : KeyDefinition_GUID
    {
        public KeyDefinition_SharedParam_Quaretix(string guid) : base(new Guid(guid)) { }
        public KeyDefinition_SharedParam_Quaretix(Guid guid) : base(guid) { }

        /// <summary>
        /// A string conversion like the one above, with the same FormatException on a malformed
        /// Guid.
        /// </summary>
        public static implicit operator KeyDefinition_SharedParam_Quaretix(string guid) => new KeyDefinition_SharedParam_Quaretix(guid);
    }
}
