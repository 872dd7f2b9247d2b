/*
 * Models the header row of one hanger report: name, quantity, type, support span, description,
 * area and package. It supplies display text, colour and style for a missing name, and exports the
 * fields as bold tab items. The JSON attributes serialize Type, RodOverallSpan, Description,
 * PackageName and Area, but not Name or Quantity, so a JSON round trip loses those two. Equality
 * and hashing use only the five serialized fields. As a result, two headers with different names
 * or quantities count as equal.
 */
using System;
using BradeLia.ViewModels;
using ZalraVel.Excel;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DirectShapeManagement.Models
{
    public class ReportHeader : IViewModel
    {
        private const String DEFAULT_NAME = "<No Name>";

        public ReportHeader()
        { }

        public ReportHeader(String hangerName, Int32 quantity, String hangerType, String rodOverallSpan, String description, String area)
        {
            Name = hangerName;
            Quantity = quantity;
            Type = hangerType;
            RodOverallSpan = rodOverallSpan;
            Description = description;
            Area = area;
        }

        /// <summary>
        /// The copy goes through the Area and PackageName setters, so those two values are stored
        /// via SetNotify, like any other assignment.
        /// </summary>
        public ReportHeader(ReportHeader header)
        {
            this.Name = header.Name;
            this.Quantity = header.Quantity;
            this.Type = header.Type;
            this.RodOverallSpan = header.RodOverallSpan;
            this.Description = header.Description;
            this.Area = header.Area;
            this.PackageName = header.PackageName;
        }

        [JsonIgnore]
        public String DisplayName => string.IsNullOrEmpty(Name) ? DEFAULT_NAME : Name;
        [JsonIgnore]
        public String DisplayColor => !string.Equals(DisplayName, DEFAULT_NAME) ? "Black" : "Red";
        [JsonIgnore]
        public String DisplayStyle => !string.Equals(DisplayName, DEFAULT_NAME) ? "Normal" : "Italic";

        [JsonIgnore]
        public String Name { get; set; }
        [JsonIgnore]
        public Int32 Quantity { get; set; }
        [JsonProperty]
        public String Type { get; set; }
        [JsonProperty]
        public String RodOverallSpan { get; set; }
        [JsonProperty]
        public String Description { get; set; }

        [JsonProperty]
        public String PackageName
        {
            // PackageName and Area have no backing fields here. They are read and written through
            // the view-model Get and SetNotify helpers, keyed by property name.
            get => this.Get<String>(nameof(PackageName), null, null);
            set => this.SetNotify(value, null, nameof(PackageName));

        }

        [JsonProperty]
        public String Area
        {
            get => this.Get<String>(nameof(Area), null, null);
            set => this.SetNotify(value, null, nameof(Area));
        }

        /// <summary>
        /// Returns six bold cells in this order: Name, Type, Quantity, Description, Area, then
        /// RodOverallSpan under the label "Support Span".
        /// </summary>
        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>
            {
                new TabItem(nameof(Name), Name, isBold: true),
                new TabItem(nameof(Type), Type, isBold: true),
                new TabItem(nameof(Quantity), Quantity, isBold: true),
                new TabItem(nameof(Description), Description, isBold: true),
                new TabItem(nameof(Area), Area, isBold: true),
                new TabItem("Support Span", RodOverallSpan, isBold: true)
            };
        }

        /// <summary>
        /// Compares Area, Description, PackageName, RodOverallSpan and Type with static
        /// object.Equals, which treats two nulls as equal. Name and Quantity are ignored.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var model = obj as ReportHeader;

            if (model == null)
                return false;

            if (!Equals(Area, model.Area))
                return false;

            if (!Equals(Description, model.Description))
                return false;

            if (!Equals(PackageName, model.PackageName))
                return false;

            if (!Equals(RodOverallSpan, model.RodOverallSpan))
                return false;

            if (!Equals(Type, model.Type))
                return false;

            return true;
        }

        public override Int32 GetHashCode()
        {
            unchecked
            {
                var hash = 19;
                // Because `?.` yields a null int, each `??` moves on to the next field only when
                // the previous one is null. The result is 437 plus the hash of the first non-null
                // field, in the order Area, Description, PackageName, RodOverallSpan, Type. If
                // Area is null and Description is "x", the result is 437 + "x".GetHashCode(). If
                // all five are null, the result is 0.
                return hash * 23 + Area?.GetHashCode()
                       ?? hash * 23 + Description?.GetHashCode()
                       ?? hash * 23 + PackageName?.GetHashCode()
                       ?? hash * 23 + RodOverallSpan?.GetHashCode()
                       ?? hash * 23 + Type?.GetHashCode()
                       ?? 0;
            }
        }
    }
}
