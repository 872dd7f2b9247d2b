/*
 * Describes one hanger report row by name, quantity, type, support span, description, area and
 * package. It supplies display text, colour and style that flag a missing name, and the row's
 * column values as TabItem entries. Equality uses only description and type.
 */
using System;
using System.Collections.Generic;
using BradeLia.ViewModels;
using Newtonsoft.Json;
using ZalraVel.Excel;

namespace DirectShapeManagement.Models
{
    public class ReportHeader : IViewModel
    {
        /// <summary>
        /// Placeholder shown when Name is null or empty; the display colour and style compare
        /// against it.
        /// </summary>
        private const string DEFAULT_NAME = "<No Name>";

        public ReportHeader()
        {

        }

        public ReportHeader(string hangerName, int quantity, string hangerType, string rodOverallSpan,
            string description, string area)
        {
            Name = hangerName;
            Quantity = quantity;
            Type = hangerType;
            RodOverallSpan = rodOverallSpan;
            Description = description;
            Area = area;
        }

        /// <summary>
        /// Copy constructor; unlike the six-argument constructor it also carries PackageName over.
        /// </summary>
        public ReportHeader(ReportHeader header)
        {
            Name = header.Name;
            Quantity = header.Quantity;
            Type = header.Type;
            RodOverallSpan = header.RodOverallSpan;
            Description = header.Description;
            Area = header.Area;
            PackageName = header.PackageName;
        }

        [JsonIgnore()]
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(Name))
                    return Name;
                return DEFAULT_NAME;
            }
        }

        [JsonIgnore()]
        public string DisplayColor
        {
            get
            {
                // Red when the placeholder is shown, Black otherwise; a Name that is literally the
                // placeholder text also turns red.
                return (!string.Equals(DisplayName, DEFAULT_NAME)) ? "Black" : "Red";
            }
        }

        [JsonIgnore()]
        public string DisplayStyle
        {
            get
            {
                return (!string.Equals(DisplayName, DEFAULT_NAME)) ? "Normal" : "Italic";
            }
        }

        /// <summary>
        /// Name and Quantity are left out of JSON output, so a round trip brings them back as null
        /// and 0.
        /// </summary>
        [JsonIgnore()]
        public string Name { get; set; }

        [JsonIgnore()]
        public int Quantity { get; set; }

        [JsonProperty()]
        public string Type { get; set; }
        [JsonProperty()]
        public string RodOverallSpan { get; set; }
        [JsonProperty()]
        public string Description { get; set; }

        [JsonProperty()]
        public string PackageName
        {
            // Stored by property name through the base Get and SetNotify helpers rather than a
            // backing field.
            get { return Get<string>("PackageName"); }
            set { SetNotify(value, propertyName: "PackageName"); }
        }

        [JsonProperty()]
        public string Area
        {
            get { return Get<string>("Area"); }
            set { SetNotify(value, propertyName: "Area"); }
        }

        public IEnumerable<TabItem> GetValues()
        {
            // Column order is Name, Type, Quantity, Description, Area, then Support Span taken
            // from RodOverallSpan.
            return new List<TabItem>()
            {
                new TabItem("Name",Name, true, 11d, false),
                new TabItem("Type",Type, true, 11d, false),
                new TabItem("Quantity",Quantity, true, 11d, false),
                new TabItem("Description",Description, true, 11d, false),
                new TabItem("Area",Area, true, 11d, false),
                new TabItem("Support Span",RodOverallSpan, true, 11d, false)
            };
        }

        /// <summary>
        /// Two headers are equal when Description and Type match; Name, Quantity, Area and
        /// PackageName are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            var header = obj as ReportHeader;
            if (header == null) return false;
            return string.Equals(Description, header.Description)
                   && string.Equals(Type, header.Type);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Yields 437 plus Description's hash when Description is set, otherwise 437 plus
                // Type's hash, otherwise 0; equal headers share both fields, so their hashes
                // agree.
                return ((19) * 23 + Description?.GetHashCode()) ??
                       ((19) * 23 + Type?.GetHashCode() ?? 0);
            }
        }
    }
}
