/*
 * Reads and writes one Fabrication Custom Data entry of a FabricationPart as an ItemProperty,
 * choosing the Revit get or set call by the entry's data type, which the constructor reads once
 * from the FabricationConfiguration. Text values are normalized on read, while integer and real
 * values pass through boxed. Writes parse the property's current Value into the stored type.
 * Create is the entry point that also attaches a key, and Clone rebuilds through Create before
 * copying value state.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using BradeLia.Data;
using BradeLia.Maths.Units;

namespace ObroLix.HELPERS.Creation
{
    /// <summary>
    /// Class representing a property that exists in the Fabrication Custom Data table
    /// </summary>
    internal class ItemProperty_FabCustomData : ItemProperty
    {
        /// <summary>
        /// Text has inch marks and diameter signs spelled out: 1/2"Ø first becomes 1/2 inØ, then
        /// 1/2 in dia. Any data type other than Text, Integer or Real returns null.
        /// </summary>
        private protected override object ReadModelValue()
        {
            switch (FabDataType)
            {
                case FabricationCustomDataType.Text:
                    string result = FabPart.GetPartCustomDataText(CustomPartId);

                    // Check before returning result:

                    if (result.Contains("\""))
                    {
                        result = result.Replace("\"", " in");
                    }

                    if (result.Contains("ø"))
                    {
                        result = result.Replace("ø", " dia");
                    }

                    if (result.Contains("Ø"))
                    {
                        result = result.Replace("Ø", " dia");
                    }

                    return result;

                case FabricationCustomDataType.Integer:

                    return FabPart.GetPartCustomDataInteger(this.CustomPartId);
                case FabricationCustomDataType.Real:

                    return FabPart.GetPartCustomDataReal(this.CustomPartId);
                default:
                    return default;
            }
        }

        /// <summary>
        /// Null when the read value is null; numbers use their default ToString formatting.
        /// </summary>
        private protected override string ReadModelDisplayValue() => this.ReadModelValue()?.ToString();

        /// <summary>
        /// Writes this.Value, not the value argument. Text is skipped when Value is null. Integer
        /// and Real parse Value's string and write nothing when parsing fails, so "12" writes 12
        /// while "12.5" leaves an integer entry unchanged; double.TryParse follows the current
        /// culture.
        /// </summary>
        private protected override void WriteValueToModel(object value)
        {
            switch (FabDataType)
            {
                case FabricationCustomDataType.Text:
                    if (this.Value != null)
                        FabPart.SetPartCustomDataText(CustomPartId, this.Value.ToString());
                    break;

                case FabricationCustomDataType.Integer:
                    if (int.TryParse(this.Value?.ToString() ?? "", out int intVal))
                        FabPart.SetPartCustomDataInteger(CustomPartId, intVal);

                    break;

                case FabricationCustomDataType.Real:
                    if (double.TryParse(this.Value?.ToString() ?? "", out double doubleVal))
                        FabPart.SetPartCustomDataReal(CustomPartId, doubleVal);
                    break;
                default:
                    return;
            }
        }

        protected internal override object Clone()
        {
            // Create re-reads the data type from Config, and CloneValuesFrom then copies this
            // instance's value state onto the copy.
            ItemProperty_FabCustomData result = ItemProperty_FabCustomData.Create(FabPart, Config, CustomPartId, PropertyName, _key);
            result.CloneValuesFrom(this);

            return result;
        }

        protected internal override string Source => "Fabrication Custom Data";

        protected internal override bool IsNumber => FabDataType == FabricationCustomDataType.Integer
            || FabDataType == FabricationCustomDataType.Real;

        protected internal override bool IsString => FabDataType == FabricationCustomDataType.Text;

        public override bool IsInstance => false;

        public override bool IsFabProProperty => false;

        /// <summary>
        /// The key pairs the custom data id with the property name.
        /// </summary>
        protected internal override KeyDefinition GetKeyDefinition() => new KeyDefinition_FabCustomData(this.CustomPartId, this.PropertyName);

        #region Properties
        private FabricationPart FabPart { get; }

        private FabricationConfiguration Config { get; }

        internal int CustomPartId { get; }

        internal FabricationCustomDataType FabDataType { get; }

        protected internal override object SourceObject => FabPart;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves every property at its default, so FabPart and Config are null in an instance
        /// built this way.
        /// </summary>
        public ItemProperty_FabCustomData()
        {
        }

        /// <summary>
        /// config must be non-null, because the data type is read from it here and then stays fixed
        /// for the life of the instance.
        /// </summary>
        private ItemProperty_FabCustomData(FabricationPart fabPart, FabricationConfiguration config, int customPartId, string name) :
            base(name, PropertySource.RevitCustomData)
        {
            FabPart = fabPart;
            Config = config;
            CustomPartId = customPartId;
            FabDataType = config.GetPartCustomDataType(customPartId);
        }

        /// <summary>
        /// _key is set through an object initializer after the constructor runs and stays null when
        /// not given.
        /// </summary>
        internal static ItemProperty_FabCustomData Create(FabricationPart fabPart, FabricationConfiguration config, int customPartId, string name, string key = null)
        {
            return new ItemProperty_FabCustomData(fabPart, config, customPartId, name) { _key = key };
        }

        #endregion

    }
}
