/*
 * Reads and writes one fabrication part custom data entry, identified by a numeric id kept as the
 * first data item of the property key. The property is the element cast to FabricationPart.
 * ReadValue and WriteValue both look up the entry's data type in the document's fabrication
 * configuration and dispatch to the text, integer or real accessors. Text reads replace inch marks
 * and diameter signs with words. Writes turn the value into a string and parse it for the numeric
 * types.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions
{
    internal class FabPartCustomData_PropDefiniton : 
        ElementPropertyDefinition<FabricationPart>
    {
        public const string Type = "FabPart_CustomData";

        public override FabricationPart RetrieveProperty(Element source) =>
            source as FabricationPart;

        public override string ReadDisplayValue(Element source, FabricationPart prop)
            => this.ReadValue(source, prop)?.ToString();

        public override object ReadValue(Element source, FabricationPart prop)
        {
            // A non-fabrication element arrives here as null, since RetrieveProperty uses an as
            // cast.
            if(prop is null)
                return null;

            // A null type means the configuration or the custom data type could not be found, and
            // the read gives null.
            var fabDataType = this.getFabCustomDataType(prop);

            if (fabDataType is null)
                return null;

            switch (fabDataType)
            {
                case FabricationCustomDataType.Text:
                    var txt = prop.GetPartCustomDataText(this.CustomPartId);

                    // Each replacement is separate. For example, Ø 1/2" first becomes Ø 1/2 in and
                    // then becomes " dia 1/2 in", with a leading space.
                    if (txt.Contains("\""))
                        txt = txt.Replace("\"", " in");
                    if (txt.Contains("ø"))
                        txt = txt.Replace("ø", " dia");
                    if (txt.Contains("Ø"))
                        txt = txt.Replace("Ø", " dia");
                    return txt;

                case FabricationCustomDataType.Integer:
                    return prop.GetPartCustomDataInteger(this.CustomPartId);
                case FabricationCustomDataType.Real:
                    return prop.GetPartCustomDataReal(this.CustomPartId);
            }

            // Reached only for a data type not handled by the three cases above.
            return null;
        }

        public override void WriteValue(Element source, FabricationPart prop, object value)
        {
            if (prop is null)
                return;

            var fabDataType = this.getFabCustomDataType(prop);

            if (fabDataType is null)
                return;

            // A null value becomes an empty string. For Text that clears the entry; for Integer
            // and Real the parse fails and nothing is written.
            var val = (value?.ToString() ?? string.Empty);

            switch (fabDataType)
            {
                case FabricationCustomDataType.Text:
                    prop.SetPartCustomDataText(this.CustomPartId, val);
                    break;

                case FabricationCustomDataType.Integer:
                    // Parsing uses the current culture; input that does not parse is dropped
                    // without any log or exception.
                    if(int.TryParse(val, out int i))
                        prop.SetPartCustomDataInteger(this.CustomPartId, i);
                    break;

                case FabricationCustomDataType.Real:
                    if (double.TryParse(val, out double d))
                        prop.SetPartCustomDataReal(this.CustomPartId, d);
                    break;
            }
        }



        /// <summary>
        /// int.MinValue when the key's first data item is not an integer.
        /// </summary>
        public int CustomPartId { get; }

        private FabricationCustomDataType? _fabDataType { get; set; }
        /// <summary>
        /// Only a non-null type is cached, so a failed lookup is retried on the next call. Once
        /// set, the cached type is reused for every later part, whatever document it belongs to.
        /// </summary>
        private FabricationCustomDataType? getFabCustomDataType(FabricationPart prop)
        {
            if(this._fabDataType is null)
                this._fabDataType = FabricationConfiguration
                    .GetFabricationConfiguration(prop.Document)
                    ?.GetPartCustomDataType(this.CustomPartId);

            return this._fabDataType;
        }

        /// <summary>
        /// The id goes into the key data as text; for example, id 12 gives data ["12"], which the
        /// key constructor parses back to 12.
        /// </summary>
        public FabPartCustomData_PropDefiniton(string propertyName, int id) :
            this(new PropertyKey(
                Type, 
                propertyName,
                new List<string>()
                {
                    $"{id}"
                }))
        { }

        public FabPartCustomData_PropDefiniton(PropertyKey propertyKey) : 
            base(propertyKey)
        {
            // The key must carry at least one data item, because Data[0] is indexed directly.
            this.CustomPartId = int.TryParse(propertyKey.Data[0], out int cPid) ?
                cPid : int.MinValue;
        }
    }
}
