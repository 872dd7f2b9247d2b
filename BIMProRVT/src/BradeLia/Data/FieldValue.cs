/*
 * Pairs a field definition with its value, serialized under the JSON names "definition" and
 * "value".
 */
using BradeLia.Common.Interfaces;
using Newtonsoft.Json;

namespace BradeLia.Data
{
    public class FieldValue : IFieldValue
    {

        #region Properties

        [JsonProperty(PropertyName = "definition")]
        public FieldDefinition FieldDefinition { get; set; }
        /// <summary>
        /// Setting through the interface stores null when given some other IFieldDefinition
        /// implementation, because of the as cast.
        /// </summary>
        IFieldDefinition IFieldValue.FieldDefinition { get => this.FieldDefinition; set => this.FieldDefinition = value as FieldDefinition; }
        [JsonProperty(PropertyName = "value")]
        public object Value { get; set; }

        #endregion

        #region Public Override Methods

        public override string ToString()
        {
            var _name = this.FieldDefinition == null ? string.Empty : this.FieldDefinition.Name;
            var _value = this.Value == null ? string.Empty : this.Value.ToString();

            // A null definition or value prints as empty text, for example ": 5" for a value with
            // no definition.
            return _name + @": " + _value;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Shallow copy: the clone shares the same definition object and value object as the
        /// original.
        /// </summary>
        public FieldValue Clone()
        {
            return new FieldValue()
            {
                FieldDefinition = this.FieldDefinition,
                Value = this.Value,
            };
        }

        #endregion
    }
}
