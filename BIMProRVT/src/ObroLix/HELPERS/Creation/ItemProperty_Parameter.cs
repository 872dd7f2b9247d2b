/*
 * Wraps one Revit parameter of an element as an ItemProperty: it reads the parameter's value and
 * display text, writes values back by choosing a setter from the value's runtime type, and works
 * out where the parameter comes from. Create collects the parameter's shared GUID, built-in id and
 * the element's family name, and GetPropertySource turns them into a PropertySource. That
 * PropertySource then drives both the Source label and the KeyDefinition built by
 * GetKeyDefinition. The live Parameter is looked up lazily on the parent element by its
 * Definition, so a copy bound to another element finds its own parameter on first use.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using BradeLia.Common;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Data;
using Constants = BradeLia.Common.Constants;

namespace ObroLix.HELPERS.Creation
{
    class ItemProperty_Parameter : ItemProperty
    {
        /// <summary>
        /// Holds the BuiltInParameter cast to int, which is INVALID when the definition is not an
        /// InternalDefinition.
        /// </summary>
        public int BuiltInParamIntValue { get; private set; }
        /// <summary>
        /// Guid.Empty when the parameter is neither shared nor backed by an ExternalDefinition.
        /// </summary>
        public Guid SharedParameterGuid { get; private set; }
        /// <summary>
        /// Family name with any ".rfa" suffix removed; it is empty for elements that are not a
        /// FamilyInstance.
        /// </summary>
        internal string FamilyName { get; private set; }

        internal Definition ParameterDefinition { get; }

        internal Parameter Parameter => parameter.Value;
        /// <summary>
        /// Resolved through parentElement and ParameterDefinition rather than holding the Parameter
        /// given to Create, so the element lookup waits until the first read or write.
        /// </summary>
        private Lazy<Parameter> parameter;

        /// <summary>
        /// Captured at construction, so IsNumber and IsString work without resolving the lazy
        /// Parameter.
        /// </summary>
        internal StorageType StorageType { get; }

        private Element parentElement { get; }
        protected internal override object SourceObject => parentElement;


        private protected override object ReadModelValue()
        {
            return Parameter.GetParameterValue();
        }


        private protected override string ReadModelDisplayValue()
        {
            return Parameter.GetParameterDisplayValue();
        }


        private protected override void WriteValueToModel(object value)
        {
            SetParameterValue(value);
        }

        /// <summary>
        /// Reads Parameter, so building this text also forces the lazy lookup.
        /// </summary>
        private string getErrorMessage(object value)
        {
            return "Failed to write to parameter"
                   + $"\n\tElementId: {Parameter.Element.Id.GetValue_Integer()}"
                   + $"\n\tValue.GetType(): {value.GetType().FullName}"
                   + $"\n\tValue: {value}"
                   + $"\n\tParameter: {Parameter.Definition.Name}"
                   + $"\n\tParameter.StorageType: {Parameter.StorageType}";
        }

        /// <summary>
        /// A null value clears the parameter by writing an empty string. The specific type arms
        /// come before the fallback arm. The fallback writes value.ToString() only when it differs
        /// from the type's full name, which is what the default object.ToString returns, so it only
        /// accepts types whose ToString gives real text. Any other type reaches the
        /// ArgumentException arm.
        /// </summary>
        private void SetParameterValue(object value)
        {
            try
            {
                var ok = value switch
                {
                    null     => Parameter.SetParameterValue(string.Empty),
                    bool v   => Parameter.SetParameterValue(v),
                    int v    => Parameter.SetParameterValue(v),
                    double v => Parameter.SetParameterValue(v),
                    string v => Parameter.SetParameterValue(v),
                    ElementId v => Parameter.SetParameterValue(v),
                    IDisplayValue v => Parameter.SetParameterValue(v),
                    _ when value.ToString() != value.GetType().FullName => Parameter.SetParameterValue(value.ToString()),
                    _        => throw new ArgumentException(value.GetType().FullName +
                                                            " object type is not setable by ElementDataPool and ItemProperty_Parameter")
                };

                // A false result means the setter rejected the value. It is only logged at debug
                // level, not raised.
                if (!ok)
                {
                    Log.Instance.Debug(getErrorMessage(value));
                }

            }
            catch (Exception e)
            {
                // Exceptions, including the ArgumentException from the last switch arm, are logged
                // and swallowed, so a failed write does not stop the caller.
                Log.Instance.Error(e, $"getErrorMessage(value)\n{e.Message}");
            }
        }

        /// <summary>
        /// The clone keeps the same parent element and key, then takes this property's current
        /// values through CloneValuesFrom.
        /// </summary>
        protected internal override object Clone()
        {
            var clone = Create(parentElement, this, _key);
            clone.CloneValuesFrom(this);
            return clone;
        }

        /// <summary>
        /// Sources are paired into one label each, split by instance or type; any PropertySource
        /// not listed gives "N/A".
        /// </summary>
        protected internal override string Source => PropertySource switch
        {
            PropertySource.BIMProSharedParameter or PropertySource.BIMProFamilyParameter =>
                IsInstance ? "BIMPro Parameter (Instance)" : "BIMPro Parameter (Type)",

            PropertySource.HangerWorksSharedParameter or PropertySource.HangerWorksFamilyParameter =>
                IsInstance ? "BrateRio HangerWorks Parameter (Instance)" : "BrateRio HangerWorks Parameter (Type)",

            PropertySource.RevitSharedParameter or
            PropertySource.SysQueSharedParameter or
            PropertySource.QuaretixSharedParameter =>
                IsInstance ? "Shared Parameter (Instance)" : "Shared Parameter (Type)",

            PropertySource.RevitBuiltInParameter =>
                IsInstance ? "Built In Parameter (Instance)" : "Built In Parameter (Type)",

            PropertySource.RevitFamilyParameter =>
                IsInstance ? "Family Parameter (Instance)" : "Family Parameter (Type)",

            _ => "N/A"
        };

        /// <summary>
        /// A parameter with ElementId storage counts as neither a number nor a string.
        /// </summary>
        protected internal override bool IsNumber => StorageType == StorageType.Integer ||
                                                     StorageType == StorageType.Double;

        protected internal override bool IsString => StorageType == StorageType.String;
        public override bool IsInstance { get; }

        /// <summary>
        /// Shared-parameter sources are keyed by GUID, the built-in source by its int value, and
        /// family sources by PropertyName. Sources not listed return null.
        /// </summary>
        protected internal override KeyDefinition GetKeyDefinition()
        {
            return PropertySource switch
            {
                PropertySource.BIMProSharedParameter => new KeyDefinition_SharedParam_BIMPro(SharedParameterGuid),

                PropertySource.HangerWorksSharedParameter => new KeyDefinition_SharedParam_HangerWorks(SharedParameterGuid),

                PropertySource.SysQueSharedParameter => new KeyDefinition_SharedParam_SysQue(SharedParameterGuid),

                PropertySource.QuaretixSharedParameter => new KeyDefinition_SharedParam_Quaretix(SharedParameterGuid),

                PropertySource.RevitSharedParameter => new KeyDefinition_GUID(SharedParameterGuid),

                PropertySource.RevitBuiltInParameter => new KeyDefinition_BuiltInRevitParam(BuiltInParamIntValue),

                PropertySource.HangerWorksFamilyParameter => new KeyDefinition_Family_HangerWorks(PropertyName),

                PropertySource.BIMProFamilyParameter => new KeyDefinition_Family_BIMPro(PropertyName),

                PropertySource.RevitFamilyParameter => new KeyDefinition_SourceAndProperty(PropertyName, PropertySource),

                _ => null
            };
        }

        public ItemProperty_Parameter() { }

        /// <summary>
        /// The definition name becomes PropertyName in the base class.
        /// </summary>
        private ItemProperty_Parameter(Element element, Parameter param, bool isInstanceParameter, PropertySource revitPropertyType,
            Guid sharedParameterGuid, int builtInParamIntValue, string familyName) :
            base(param.Definition.Name, revitPropertyType)
        {
            parentElement = element;
            ParameterDefinition = param.Definition;
            StorageType = param.StorageType;
            IsInstance = isInstanceParameter;
            SharedParameterGuid = sharedParameterGuid;
            BuiltInParamIntValue = builtInParamIntValue;
            FamilyName = familyName;

            parameter = new Lazy<Parameter>(() => parentElement.get_Parameter(ParameterDefinition));
        }
        /// <summary>
        /// Copies every piece of metadata from another instance but binds to a new element; the
        /// lazy lookup then resolves the parameter with the same Definition on that element.
        /// </summary>
        private ItemProperty_Parameter(Element element, ItemProperty_Parameter other) :
            base(other.PropertyName, other.PropertySource)
        {
            parentElement = element;
            ParameterDefinition = other.ParameterDefinition;
            StorageType = other.StorageType;
            IsInstance = other.IsInstance;
            SharedParameterGuid = other.SharedParameterGuid;
            BuiltInParamIntValue = other.BuiltInParamIntValue;
            FamilyName = other.FamilyName;

            parameter = new Lazy<Parameter>(() => parentElement.get_Parameter(ParameterDefinition));
        }

        internal static ItemProperty_Parameter Create(Element element, ItemProperty_Parameter other, string? key = null)
        {
            return new ItemProperty_Parameter(element, other) { _key = key };
        }

        /// <summary>
        /// The GUID comes from param.GUID when the parameter is shared, otherwise from an
        /// ExternalDefinition, otherwise it is Guid.Empty. For example, a symbol family name
        /// "Hanger.rfa" becomes "Hanger" before it is classified.
        /// </summary>
        internal static ItemProperty_Parameter Create(Element element, Parameter param, bool isInstanceParameter, string key = null)
        {
            var sharedParameterGuid = param.IsShared ? param.GUID : (param.Definition as ExternalDefinition)?.GUID ?? Guid.Empty;
            var builtInParameter = (BuiltInParameter)((param.Definition as InternalDefinition)?.BuiltInParameter ?? BuiltInParameter.INVALID);
            var familyName = (element as FamilyInstance)?.Symbol?.FamilyName ?? string.Empty;
            if (familyName.EndsWith(".rfa", StringComparison.OrdinalIgnoreCase))
                familyName = familyName.Substring(0, familyName.Length - ".rfa".Length);

            var itemSource = GetPropertySource(sharedParameterGuid, builtInParameter, familyName);

            return new ItemProperty_Parameter(element, param, isInstanceParameter, itemSource,
                sharedParameterGuid, (int)builtInParameter, familyName) { _key = key };
        }

        /// <summary>
        /// Precedence is GUID first, then built-in id, then family name. A parameter with a
        /// non-empty GUID is therefore never classified by its family, and only a parameter with no
        /// GUID and no built-in id reaches the family check.
        /// </summary>
        internal static PropertySource GetPropertySource(Guid guid, BuiltInParameter builtInParameterName, string familyName)
        {
            if (guid != Guid.Empty) return getSharedParameterPropertySource(guid);

            return builtInParameterName != BuiltInParameter.INVALID ?
                PropertySource.RevitBuiltInParameter :
                getFamilyPropertySource(familyName);
        }

        /// <summary>
        /// The groupings are checked in order and the first one containing the GUID wins; a GUID
        /// found in none of them counts as a plain Revit shared parameter.
        /// </summary>
        private static PropertySource getSharedParameterPropertySource(Guid guid)
        {
            if (KeyDefs.Groupings.BIMProSharedParamGuids.Contains(guid))
                return PropertySource.BIMProSharedParameter;

            if (KeyDefs.Groupings.HangerWorksSharedParamGuids.Contains(guid))
                return PropertySource.HangerWorksSharedParameter;

            if (KeyDefs.Groupings.SysQueSharedParamGuids.Contains(guid))
                return PropertySource.SysQueSharedParameter;

            if (KeyDefs.Groupings.QuaretixSharedParamGuids.Contains(guid))
                return PropertySource.QuaretixSharedParameter;

            return PropertySource.RevitSharedParameter;
        }

        /// <summary>
        /// Names found in neither family list, including the empty name given to elements that are
        /// not a FamilyInstance, fall through to RevitFamilyParameter.
        /// </summary>
        private static PropertySource getFamilyPropertySource(string familyName)
        {
            if (Constants.BIMProFamilies.AllFamilies.Contains(familyName))
                return PropertySource.BIMProFamilyParameter;

            if (Constants.HWLegacyFamilies.AllFamilies.Contains(familyName))
                return PropertySource.HangerWorksFamilyParameter;


            return PropertySource.RevitFamilyParameter;
        }
    }
}
