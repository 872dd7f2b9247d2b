/*
 * Reads and writes one fabrication custom data field of a FabricationPart. The field is chosen by
 * CustomPartId, which is parsed from the first data entry of the property key. Before each read or
 * write, the field's data type is looked up in the fabrication configuration of the part's
 * document and cached on the definition. That type then selects the text, integer or real
 * accessor. An unknown type, a missing configuration or a null part makes a read return null and
 * makes a write do nothing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using BradeLia.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions
{
    internal class FabPartCustomData_PropDefiniton :
        ElementPropertyDefinition<FabricationPart>
    {
        public const string Type = "FabPart_CustomData";
        public override FabricationPart RetrieveProperty(Element source)
        {
            return source as FabricationPart;
        }

        public override string ReadDisplayValue(Element source, FabricationPart prop)
        {
            // The display text is the ToString of the boxed value, so integers and reals are
            // formatted with the current culture, and a null value stays null.
            return ReadValue(source, prop)?.ToString();
        }
        public override object ReadValue(Element source, FabricationPart prop)
        {
            if(prop == null) 
                return null;

            var customDataType = getFabCustomDataType(prop);
            if (customDataType == null)
            {                
                return null;
            }

            switch (customDataType)
            {
                case FabricationCustomDataType.Text:
                    {
                        var text = prop.GetPartCustomDataText(CustomPartId);

                        // Unit marks are spelled out for display: the text 3"Ø becomes 3 in dia,
                        // because the inch quote and both cases of the diameter sign are replaced.
                        if (text.Contains("\""))
                            text = text.Replace("\"", " in");

                        if (text.Contains("ø"))
                            text = text.Replace("ø", " dia");

                        if (text.Contains("Ø"))
                            text = text.Replace("Ø", " dia");

                        return text;
                    }
                case FabricationCustomDataType.Integer:
                    {
                        return prop.GetPartCustomDataInteger(CustomPartId);
                    }
                case FabricationCustomDataType.Real:
                    {
                        return prop.GetPartCustomDataReal(CustomPartId);
                    }
            }

            return null;
        }
        public override void WriteValue(Element source, FabricationPart prop, object value)
        {
            if (prop == null)
                return;

            var customDataType = getFabCustomDataType(prop);
            if (customDataType == null)
            {
                return;
            }
            // A null value is written as an empty string. For integer and real fields, text that
            // fails to parse is skipped without logging, and the stored value stays unchanged.
            var propStr = value?.ToString() ?? string.Empty;
            switch (customDataType)
            {
                case FabricationCustomDataType.Text:
                    {
                        prop.SetPartCustomDataText(CustomPartId, propStr);
                        break;
                    }
                case FabricationCustomDataType.Integer:
                    {
                        if(int.TryParse(propStr, out var i))
                        {
                            prop.SetPartCustomDataInteger(CustomPartId, i);
                        }
                        break;
                    }
                case FabricationCustomDataType.Real:
                    {
                        if (double.TryParse(propStr, out var d))
                        {
                            prop.SetPartCustomDataReal(CustomPartId, d);
                        }
                        break;
                    }
            }
        }

        FabricationCustomDataType? _fabDataType { get; set; }
        private FabricationCustomDataType? getFabCustomDataType(FabricationPart prop)
        {
            // A null lookup result, such as from a document without a fabrication configuration,
            // is not cached, so the next call queries again. Once a type is found, it is reused
            // for every later part this definition handles.
            _fabDataType =
                _fabDataType
                ?? FabricationConfiguration
                    .GetFabricationConfiguration(
                        prop.Document)?
                    .GetPartCustomDataType(
                        CustomPartId);

            return _fabDataType;
        }
        public FabPartCustomData_PropDefiniton(string propertyName, int id) :
                this(new PropertyKey(
                    "FabPart_CustomData", 
                    propertyName,
                    new List<string> { $"{id}" }))
        { }
        public FabPartCustomData_PropDefiniton(PropertyKey propertyKey) :
                base(propertyKey)
        {
            // A non-numeric first data entry gives int.MinValue as the id; the key must carry at
            // least one data entry.
            CustomPartId = int.TryParse(propertyKey.Data[0], out var i) ? i : int.MinValue;
        }
        /// <summary>
        /// Custom part identifier index identify a custom data field independently 
        /// if there are other custom data fields in your XML configuration file
        /// </summary>
        public int CustomPartId { get; }
    }    
}
