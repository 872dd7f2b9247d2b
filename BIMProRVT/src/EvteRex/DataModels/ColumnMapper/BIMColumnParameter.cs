/*
 * Describes one BIM parameter that a column mapping can use, identified by name, group and
 * property source and tied to a list of categories. Key joins name and group into the lookup
 * string the rule view model uses. isAssigned tells a real choice from a placeholder. Equals and
 * GetHashCode compare name, group, source and categories, and category order does not matter, so
 * equal instances hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace EvteRex.DataModels.ColumnMapper
{
    public class BIMColumnParameter : IColumnParameter
    {
        /// <summary>
        /// Returns null when Categories is null or empty, "Multiple" for two or more names, and the
        /// single name otherwise.
        /// </summary>
        public string DisplayCategories
        {
            get
            {
                if (Categories == null)
                {
                    return Categories?.FirstOrDefault();
                }

                if (Categories.Count() > 1)
                {
                    return "Multiple";
                }
                else
                {
                    return Categories.FirstOrDefault();
                }
            }
        }
        public string BIMParamName { get; set; }
        public List<string> Categories { get; set; }
        public string ParamGroup { get; set; }

        public string PropertySourceDescription { get; set; }

        public BIMColumnParameter(string paramName, List<string> categories, string paramGroup, string propertySourceDescription)
        {
            BIMParamName = paramName;
            Categories = categories;
            ParamGroup = paramGroup;
            PropertySourceDescription = propertySourceDescription;
        }

        public BIMColumnParameter()
        {

        }

        /// <summary>
        /// The placeholder for name and group is "&lt;None&gt;", while the placeholder for the
        /// source is "None". Null fields pass as assigned.
        /// </summary>
        public bool isAssigned()
        {
            if (BIMParamName != "<None>" && ParamGroup != "<None>" && PropertySourceDescription!= "None")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// For example, name "Length" and group "Dimensions" give "Length.Dimensions", and the
        /// placeholder entry gives "&lt;None&gt;.&lt;None&gt;".
        /// </summary>
        public string Key => BIMParamName + "." + ParamGroup;

        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            var other = (BIMColumnParameter)obj;

            // Both lists are sorted in place, so the same names in a different order compare
            // equal.
            Categories?.Sort();
            other.Categories?.Sort();

            return BIMParamName == other.BIMParamName &&
                   ParamGroup == other.ParamGroup &&
                   PropertySourceDescription == other.PropertySourceDescription &&
                   (Categories == null ? other.Categories == null : other.Categories != null && Categories.SequenceEqual(other.Categories));
        }

        public override int GetHashCode()
        {
            // Hashes a sorted copy of the categories, so their order does not change the hash,
            // which matches Equals. The unchecked block lets the multiply-add wrap on overflow,
            // and null fields add 0.
            var sortedCategories = Categories?.OrderBy(c => c).ToList() ?? new List<string>();

            unchecked
            {
                int hash = 17;
                hash = hash * 23 + (BIMParamName != null ? BIMParamName.GetHashCode() : 0);
                hash = hash * 23 + (ParamGroup != null ? ParamGroup.GetHashCode() : 0);
                hash = hash * 23 + (PropertySourceDescription != null ? PropertySourceDescription.GetHashCode() : 0);

                foreach (var category in sortedCategories)
                {
                    hash = hash * 23 + (category != null ? category.GetHashCode() : 0);
                }

                return hash;
            }
        }
    }
}
