/*
 * Holds one spool drawing that is exchanged with a server as JSON and sorted by name in natural
 * order. Only members marked JsonProperty are serialized, under the server's field names. The
 * static methods pass each request to ClientHelper, using the RestClient the caller supplies. For
 * sorting, CompareTo builds a SortableName for each drawing the first time it is compared. That
 * name is split into text and integer parts and compared part by part, so digit runs compare by
 * value.
 */
using BradeLia;
using BradeLia.Fab.Authentication;
using PriraFen.Controllers_2_5;
using PriraFen.Data_CAD;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PriraFen.Controllers_CAD
{
    /// <summary>
    /// Opt-in mode means the UI, the settings, Items, Files, PdfPath and the upload flags never
    /// reach the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Drawing : IComparable<Drawing>
    {
        /// <summary>
        /// Cached split of Name that CompareTo builds on its first comparison. It is not rebuilt if
        /// Name changes afterwards, and it is kept out of both JSON and XML output.
        /// </summary>
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public SortableName m_pSortableName;

        /// <summary>
        /// GetSpoolPath and GetDefaultFile read the drawing folder and the current package from
        /// here, so it must be set before either is called.
        /// </summary>
        public UIModel _ui;
        public CadMepSettings _cmSettings;

        #region Public Properties

        [Browsable(true)]
        [JsonIgnore]
        public bool Upload { get; set; }

        [Browsable(true)]
        [JsonIgnore]
        public bool UploadFile { get; set; }

        [Browsable(false)]
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        /// <summary>
        /// Sent as "SpoolName". The same value is returned by ToString and is the key used for
        /// sorting.
        /// </summary>
        [Browsable(true)]
        [JsonProperty(PropertyName = "SpoolName")]
        public string Name { get; set; }

        [Browsable(false)]
        [JsonIgnore]
        public int? SpoolColor { get; set; }

        [Browsable(false)]
        [JsonProperty(PropertyName = "JobID")]
        public int? JobID { get; set; }

        [Browsable(false)]
        [JsonProperty(PropertyName = "PackageID")]
        public int? PackageId { get; set; }

        [Browsable(false)]
        [JsonProperty(PropertyName = "FlowID")]
        public int? FlowID { get; set; }

        [JsonProperty(PropertyName = "dueDate")]
        public DateTime DueDate { get; set; }

        [JsonProperty(PropertyName = "TimeStamp")]
        public DateTime? TimeStamp { get; set; }

        [Browsable(true)]
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonIgnore]
        public string PdfPath { get; set; }

        [Browsable(true)]
        [JsonIgnore]
        public string MapToSpoolName { get; set; } = string.Empty;



        #endregion

        public Drawing()
        {

        }

        /// <summary>
        /// Adds up ItemWeight across Items; an empty list gives 0.
        /// </summary>
        public double GetWeight()
        {
            double weight = 0;
            foreach (var item in Items)
            {
                weight += item.ItemWeight;
            }
            return weight;
        }

        [Browsable(false)]
        [JsonIgnore]
        public List<FabProObject> Items { get; set; } = new List<FabProObject>();

        [JsonIgnore]
        public List<string> Files { get; set; } = new List<string>();

        public override string ToString()
        {
            return Name;
        }

        #region REST API calls to Server for Drawing manipulation

        public static string ApiGetSpools() => Config.API_GET_SPOOLS;

        private string ApiPutSpool() => Config.API_PUT_SPOOL;
        /// <summary>
        /// The drawing's Id goes with the request as an "id" parameter.
        /// </summary>
        public static Drawing PostOne(Drawing drawing, string filePathName, RestClient client)
        {
            return ClientHelper.PostOne<Drawing>(Config.API_POST_SPOOL, drawing, null, new Dictionary<string, string>() { { "id", drawing.Id.ToString() } }, client);
        }

        public static void PostOneFile(Drawing drawing, RestClient client)
        {
            // The Id replaces the "{id}" placeholder in the upload path, and a null Id leaves that
            // segment empty. The file at PdfPath is uploaded under the field name "SpoolFile".
            ClientHelper.PostOneFile(Config.API_PUT_FILE.Replace("{id}", drawing.Id.ToString()), drawing.PdfPath, "SpoolFile", null, null, null, client);
        }

        public static Drawing GetOne(int jobId, int packageId, int drawingId, RestClient client)
        {
            // The drawing id is sent twice, as "SpoolID" and as "id".
            return ClientHelper.GetOne<Drawing>(Config.API_GET_SPOOL, null,
               new Dictionary<string, string>() { { "JobID", jobId.ToString() },
                                                { "PackageID", packageId.ToString() },
                                                { "SpoolID", drawingId.ToString() },
                                                { "id", drawingId.ToString() }},
               null, client);
        }

        public static List<Drawing> GetMany(int jobId, int packageId, RestClient client)
        {
            // Job and package are sent as parameters, so the server returns only the drawings of
            // that package.
            return ClientHelper.GetMany<Drawing>("/api/drawings", null,
                new Dictionary<string, string>() {
                                                { "JobID", jobId.ToString() },
                                                { "PackageID", packageId.ToString() }},
                    null, client);
        }
        #endregion
        #region Private & Utility methods

        private string GetDefaultFile()
        {
            return string.Format("{0}.pdf", Name, _ui.Package.PackageName);
        }

        private string GetSpoolPath(string spoolName)
        {
            // Builds DwgFolder\PackageName\spoolName. When no file exists there, an empty string
            // is returned rather than null, so callers should test for empty.
            string dwgPath = string.Format(@"{0}\{1}\{2}", _ui.DwgFolder(), _ui.Package.PackageName, spoolName);

            return !File.Exists(dwgPath) ? string.Empty : dwgPath;
        }
        #endregion

        #region Sorting

        /// <summary>
        /// Fills the cache on both sides as needed, so one comparison can also initialise the other
        /// drawing. With this ordering "Spool2" sorts before "Spool10", because 2 and 10 are
        /// compared as numbers.
        /// </summary>
        public int CompareTo(Drawing pOther)
        {
            if (m_pSortableName == null)
            {
                m_pSortableName = new SortableName(Name);
            }
            if (pOther.m_pSortableName == null)
            {
                pOther.m_pSortableName = new SortableName(pOther.Name);
            }
            return m_pSortableName.CompareTo(pOther.m_pSortableName);
        }

        // Bunch of classes to help us sort by custom naming scheme where the string name "lastName" isn't sufficient to ensure sorted order.
        public class SortableName : IComparable<SortableName>
        {
            #region Data Members

            /// <summary>
            /// Each match is one maximal run of ASCII digits.
            /// </summary>
            private static String s_sIntPattern = "([0-9]+)";
            private List<SortableNamePart> m_lNameParts;

            private String m_sName;

            private static Regex s_pIntRegex = new Regex(s_sIntPattern);

            #endregion

            #region Public Properties

            public String Name { get { return m_sName; } }

            #endregion

            #region Privates

            /// <summary>
            /// Example "10A-3". The match "10" at index 0 adds an empty text part and then int 10.
            /// The match "3" at index 4 adds "A-" and then int 3. Nothing follows, so the parts are
            /// ["", 10, "A-", 3]. A text part, possibly empty, always comes before each number, so
            /// parts at the same index line up between names.
            /// </summary>
            private static List<SortableNamePart> SplitByIntSets(string sInput)
            {
                List<SortableNamePart> lReturn = new List<SortableNamePart>();

                int iStringStartIndex = 0;
                foreach (Match pMatch in s_pIntRegex.Matches(sInput))
                {
                    int iMatchIndex = pMatch.Index;

                    // Add any text found before the number.
                    string sPre = sInput.Substring(iStringStartIndex, iMatchIndex - iStringStartIndex);
                    lReturn.Add(new SortableNamePart(sPre));

                    int iValue;
                    // If the match value turns out to be an in, add that into the list.
                    if (int.TryParse(pMatch.Value, out iValue))
                    {
                        lReturn.Add(new SortableNamePart(iValue));
                    }
                    // Else just add its value as a regular string.
                    else
                    {
                        lReturn.Add(new SortableNamePart(pMatch.Value));
                    }

                    iStringStartIndex = iMatchIndex + pMatch.Value.Length;
                }

                // Get the text between the last match and the end of the string.
                if (iStringStartIndex < sInput.Length)
                {
                    string sPost = sInput.Substring(iStringStartIndex, sInput.Length - iStringStartIndex);
                    lReturn.Add(new SortableNamePart(sPost));
                }

                return lReturn;
            }

            #endregion

            #region Publics

            public SortableName(string sName)
            {
                m_sName = sName;

                m_lNameParts = SplitByIntSets(Name ?? string.Empty);
                // A null or empty name produces no parts. The single empty text part guarantees
                // that CompareTo always finds a part at index 0.
                if (m_lNameParts.Count == 0)
                {
                    m_lNameParts.Add(new SortableNamePart(string.Empty));
                }
            }

            #endregion

            #region IComparable

            public int CompareTo(SortableName pOther)
            {
                // SortableNamePart does not override Equals, so IndexOf matches by reference and
                // returns the current loop position.
                foreach (var pNamePart in m_lNameParts)
                {
                    // get iterator for this node.
                    int iIndex = m_lNameParts.IndexOf(pNamePart);

                    // If the two strings aren't equal, use that result.
                    int iCompare = pNamePart.CompareTo(pOther.m_lNameParts[iIndex]);
                    if (iCompare != 0)
                    {
                        return iCompare;
                    }
                    // If the both strings have more path parts, but this parts just now were equal, continue checking those.
                    else if (m_lNameParts.Count > pOther.m_lNameParts.Count && (pOther.m_lNameParts.Count != (iIndex + 1) && m_lNameParts.Count != (iIndex + 1)))
                    {
                        continue;
                    }
                    else if (pOther.m_lNameParts.Count > m_lNameParts.Count && (pOther.m_lNameParts.Count != (iIndex + 1) && m_lNameParts.Count != (iIndex + 1)))
                    {
                        continue;
                    }
                    // If this string has more parts than the other and they were all equal, this one is lower.
                    else if (m_lNameParts.Count > pOther.m_lNameParts.Count)
                    {
                        return 1;
                    }
                    // Same as above for other. They have more parts but this partis so far equal, hence they are lower.
                    else if (pOther.m_lNameParts.Count > m_lNameParts.Count)
                    {
                        return -1;
                    }
                }

                // If we were equal to this point, they must be totally equal.
                return 0;
            }

            #endregion
        }

        // Struct representing each numerical or plaintext segments in a file path.
        private class SortableNamePart : IComparable<SortableNamePart>
        {
            /// <summary>
            /// Holds an int for a digit run that parsed, otherwise a string.
            /// </summary>
            private object m_pNamePart;

            #region Publics

            // If this string name part represents text or a number.
            public object NamePart { get { return m_pNamePart; } }
            public SortableNamePart(object pNamePart)
            {
                m_pNamePart = pNamePart;
            }
            #endregion

            #region IComparable

            public int CompareTo(SortableNamePart pOther)
            {
                // Any part sorts after a null one.
                if (pOther == null)
                {
                    return 1;
                }

                // Reference check only; two separate parts with equal values fall through to the
                // value comparisons below.
                if (this == pOther)
                {
                    return 0;
                }
                // If both of lhs and rhs are values
                else if (NamePart is int && pOther.NamePart is int)
                {
                    return ((int)NamePart).CompareTo((int)pOther.NamePart);
                }
                // Else just handle the case where only one is value and not the other.
                else if (NamePart is string && pOther.NamePart is int)
                {
                    return -1;
                }
                else if (NamePart is int && pOther.NamePart is string)
                {
                    return 1;
                }
                // Else they must both be strings so just compare them.
                else
                {
                    // string.CompareTo uses the current culture's rules, so the text order can
                    // vary with the culture.
                    return ((string)NamePart).CompareTo((string)pOther.NamePart);
                }
            }

            #endregion
        }

        #endregion
    }
}
