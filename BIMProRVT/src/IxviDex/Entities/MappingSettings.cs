/*
 * Column mapping settings with separate lists for drawing columns and work item columns, each a
 * named group of id and value pairs. The last class, which has JsonProperty keys, is a separate
 * shape whose ids and data are all strings.
 */
using System;
using System.Collections.Generic;

namespace IxviDex.Entities
{
    [Serializable]
    public class MappingSettings
    {
        public List<ColumnsCollection> DrawingColumns { get; set; } = new List<ColumnsCollection>();
        public List<ColumnsCollection> WorkItemsColumns { get; set; } = new List<ColumnsCollection>();

        public MappingSettings() { }
    }

    [Serializable]
    public class ColumnsCollection
    {
        public string ColumnName { get; set; }
        public List<CustomColumnSetting> Columns { get; set; } = new List<CustomColumnSetting>();
        
        public ColumnsCollection() { }

        /// <summary>
        /// The list is stored as given, not copied, so later changes made by the caller show up
        /// here, and passing null replaces the empty default.
        /// </summary>
        public ColumnsCollection(string columnName, List<CustomColumnSetting> columns)
        {
            ColumnName = columnName;
            Columns = columns;
        }
    }

    [Serializable]
    public class CustomColumnSetting
    {
        public int? Id { get; set; }
        public string Value { get; set; }
        public CustomColumnSetting() { }
        public CustomColumnSetting(int? id, string value)
        {
            Id = id;
            Value = value; 
        }
    }

    public class CustomColumnsData_Puttable
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "parent_id")]
        public string ParentId { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "custom_columns_id")]
        public string CustomColumnsId { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "data")]
        public string Data { get; set; }
    }
}
