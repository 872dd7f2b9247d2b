/*
 * Builds filter expression text in the style of ADO.NET row filters, using ISNULL, CONVERT, LIKE
 * and #-wrapped dates. SearchItem keeps a column's distinct search strings and turns each into a
 * substring LIKE test. FilterItem keeps a column's distinct values and turns each into either a
 * LIKE test or an equality test. In both classes, null column values are compared as empty text
 * and the tests are ORed inside parentheses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

namespace ObroLix.BRADELIA.WPF
{
    internal class SearchItem
    {
        public string Column { get; }
        /// <summary>
        /// Add and Remove keep this list free of duplicates, but the public setter lets a caller
        /// replace it directly.
        /// </summary>
        public List<string> Searches { get; set; } = new List<string>();

        public SearchItem(string column, string searchString)
        {
            Column = column;
            Add(searchString);
        }

        public void Add(string searchString)
        {
            if (!Searches.Contains(searchString))
            {
                Searches.Add(searchString);
            }
        }

        public void Remove(string searchString)
        {
            if (Searches.Contains(searchString))
            {
                Searches.Remove(searchString);
            }
        }

        /// <summary>
        /// Rebuilt from the current Searches on every read.
        /// </summary>
        public string SearchString { get { return searchString(); } }

        private string searchString()
        {
            List<string> ss = new List<string>();
            foreach (string s in Searches)
            {
                // Example: column Name with searches ab and c'd gives (ISNULL(CONVERT([Name],
                // System.String),'') LIKE '%ab%' OR ISNULL(CONVERT([Name], System.String),'') LIKE
                // '%c''d%'); with no searches the result is ().
                ss.Add(string.Format("ISNULL(CONVERT([{0}], System.String),'') LIKE '%{1}%'", Column, EscapeLikeValue(s)));
            }
            return string.Format("({0})", string.Join(" OR ", ss));
        }

        /// <summary>
        /// Wraps LIKE wildcards and brackets in brackets so they match literally, and doubles
        /// single quotes so they stay inside the quoted literal. Example: 50%[a] becomes
        /// 50[%][[]a[]]. A null value converts to empty text.
        /// </summary>
        internal static string EscapeLikeValue(object value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in Convert.ToString(value))
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                {
                    sb.Append('[').Append(c).Append(']');
                }
                else if (c == '\'')
                {
                    sb.Append("''");
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only doubles single quotes, for equality literals where wildcards have no meaning; a
        /// null input returns null.
        /// </summary>
        internal static string EscapeValue(string value)
        {
            return value?.Replace("'", "''");
        }
    }

    internal class FilterItem
    {
        public string Column { get; }
        public List<object> Values { get; set; }

        /// <summary>
        /// Selects LIKE matching (true) or exact equality (false) in filterString.
        /// </summary>
        private bool ColumnContains { get; set; }

        public FilterItem(string column, object value, bool contains = false)
        {
            Column = column;
            Values = new List<object> { value };
            ColumnContains = contains;
        }

        /// <summary>
        /// This overload compares only the column name. It does not override object.Equals, so List
        /// lookups such as Contains do not use it.
        /// </summary>
        public bool Equals(string column)
        {
            return Column == column;
        }

        /// <summary>
        /// Values.Contains uses object.Equals, so a boxed int 3 and a double 3.0 count as two
        /// separate values.
        /// </summary>
        public void Add(object value)
        {
            if (!Values.Contains(value))
            {
                Values.Add(value);
            }
        }

        public void Remove(object value)
        {
            if (Values.Contains(value))
            {
                Values.Remove(value);
            }
        }

        public string FilterString { get { return filterString(); } }

        private string filterString()
        {
            List<string> ss = new List<string>();

            if (ColumnContains)
            {
                foreach(object obj in Values)
                {
                    string s = "";
                    if(obj == null || obj == DBNull.Value)
                    {
                        s += string.Format("ISNULL(CONVERT([{0}], System.String),'') = ''", Column); //try to find any values that were set to null or DBNull.Value
                        ss.Add(s);
                    }
                    else
                    {
                        // In contains mode, every non-null value becomes a substring match against
                        // the column's text.
                        ss.Add(string.Format("ISNULL(CONVERT([{0}], System.String),'') LIKE '%{1}%'", Column, SearchItem.EscapeLikeValue(obj)));
                    }
                }
            }
            else
            {
                foreach (object obj in Values)
                {
                    string s = "";
                    if(obj == null || obj == DBNull.Value)
                    {
                        s += string.Format("ISNULL(CONVERT([{0}], System.String),'') = ''", Column); //try to find any values that were set to null or DBNull.Value
                        ss.Add(s);
                    }
                    else
                    {
                        // A string is compared exactly against the column converted to text, so
                        // it's becomes CONVERT([col], System.String) = 'it''s'.
                        if ((obj as string) != null)
                        {
                            s = string.Format("CONVERT([{0}], System.String) = '{1}'", Column, SearchItem.EscapeValue((string)obj));
                        }
                        else
                        {
                            // A non-string value is written out as invariant text, so 3.5 gives
                            // [col] = 3.5; a date is also wrapped in #, as the filter syntax needs.
                            s = string.Format(CultureInfo.InvariantCulture, obj is DateTime ? "[{0}] = #{1}#" : "[{0}] = {1}", Column, obj);
                        }
                        ss.Add(s);
                    }

                }
            }
            // Example in equality mode: values A and null on column Col yield (CONVERT([Col],
            // System.String) = 'A' OR ISNULL(CONVERT([Col], System.String),'') = '').
            return string.Format("({0})", string.Join(" OR ", ss));
        }
    }

}
