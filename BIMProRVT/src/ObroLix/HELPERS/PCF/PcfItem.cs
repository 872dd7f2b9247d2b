/*
 * Builds the PCF data for a spool. Revit exports each non-joint fabrication part to its own .pcf
 * file in the temp folder. The header lines come from the first of those files, and each file is
 * then parsed into one PcfItem and deleted. ReadFromFile reads the first component block of a file
 * up to the MATERIALS line, and ReadWattsInfo adds part size, wall thickness and job, package and
 * spool details to an item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Net.Extensions.Primitives;
using PriraFen.Controllers_2_5;
using BradeLia.Revit.Utilities;
using Newtonsoft.Json;
using ObroLix.Spools;

namespace ObroLix.HELPERS.PCF
{
    /// <summary>
    /// Only the public Items and Units properties reach the JSON; the internal Headers and Name are
    /// left out.
    /// </summary>
    public class PcfFile
    {
        #region PROPERTIES

        internal List<string> Headers { get; private set; }
        [JsonProperty("items")]
        public List<PcfItem> Items { get; private set; }
        internal string Name { get; private set; }
        [JsonProperty("units")]
        public string Units { get; private set; }

        #endregion

        #region METHODS
        /// <summary>
        /// Returns null when no exported file matches a part of the spool; otherwise Items holds
        /// one entry per matched file.
        /// </summary>
        internal static PcfFile Create(SpoolAssembly spool, Job job, PriraFen.Controllers_2_5.Package package)
        {
            string targetDirectory = System.IO.Path.GetTempPath();

            if(!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }

            PcfFile pcfFile = new PcfFile();

            pcfFile.Name = string.Concat(spool.Assembly.AssemblyTypeName, ".PCF");

            pcfFile.Items = new List<PcfItem>();

            // Each part is written to the temp folder as <UniqueId>.pcf; joints and elements that
            // are not fabrication parts produce no file.
            foreach (BIMProElement_Revit part in spool.SpoolElements)
            {
                ExportToPCF(spool.Assembly.Document, targetDirectory, part);
            }

            // Only .pcf files in the temp folder named after a part of this spool are picked up.
            string[] pcfFiles = Directory.GetFiles(targetDirectory, "*.pcf")
                .Where(f => spool.SpoolElements.Any(p => p.Element.UniqueId.Equals(Path.GetFileNameWithoutExtension(f), StringComparison.InvariantCultureIgnoreCase)))
                .ToArray();
            
            // Returning here keeps an empty match list from reaching pcfFiles[0].
            if (pcfFiles is not null && pcfFiles.Length == 0) return null;

            // Headers must be read before the loop because ReadFromFile deletes each file it
            // reads; the first file's header stands for the whole spool.
            pcfFile.Headers = PcfItem.GetHeaders(pcfFiles[0], job);

            for (int i = 0; i < pcfFiles.Length; i++)
            {
                string file = pcfFiles[i];

                string partUniqueId = Path.GetFileNameWithoutExtension(file);

                // The lookup finds a part, since the file list was filtered with the same
                // case-insensitive UniqueId comparison.
                BIMProElement_Revit bimproElement = spool.SpoolElements.FirstOrDefault(p=>p.Element.UniqueId.Equals(partUniqueId, StringComparison.InvariantCultureIgnoreCase));

                PcfItem item = PcfItem.ReadFromFile(file, bimproElement);

                pcfFile.Items.Add(item);
            }

            return pcfFile;
        }
        /// <summary>
        /// GetTempPath ends with a directory separator, so plain concatenation gives a full file
        /// path.
        /// </summary>
        private static void ExportToPCF(Document doc, string directory, BIMProElement_Revit element)
        {
            if (!element.IsJoint)
            {
                FabricationPart? p = element.Element as FabricationPart;
                if (p is not null)
                {
                    List<ElementId> ids = new List<ElementId>();
                    ids.Add(p.Id);
                    string path = directory + p.UniqueId + ".pcf";
                    Autodesk.Revit.DB.Fabrication.FabricationUtils.ExportToPCF(doc, ids, path);
                }
            }
        }
        /// <summary>
        /// Newtonsoft serializes only public members by default, and it uses the JsonProperty names
        /// as keys.
        /// </summary>
        internal string SerializeToJSON()
        {
            return JsonConvert.SerializeObject(this);
        }
        #endregion
    }

    /// <summary>
    /// Equality and hashing use UniqueComponentIdentifier, which ReadFromFile sets to the file
    /// name, that is, the UniqueId of the exported part.
    /// </summary>
    public class PcfItem
    {
        #region FIELDS AND PROPERTIES
        /// <summary>
        /// Anchored at both ends, so a line matches only when it is exactly one component keyword;
        /// ELBOW-REDUCING still matches whole because the $ anchor forces the regex past ELBOW.
        /// </summary>
        private static string _startLinePattern = @"^(BEND|CAP|COUPLING|CROSS|ELBOLET|ELBOW|ELBOW-REDUCING|FLANGE|FLANGE-REDUCING-CONCENTRIC|MISC_COMPONENT|MULTI-PORT-COMPONENT|PIPE|" +
            @"REDUCER-CONCENTRIC-TEED|REDUCER-CONCENTRIC|REDUCER-ECCENTRIC-TEED|REDUCER-ECCENTRIC|TEE-SET-ON|TEE|VALVE|WELD)$";
        private static string _endLinePattern = @"^(MATERIALS)$";
        private static Regex _startLineRegex = new Regex(_startLinePattern);
        private static Regex _endLineRegex = new Regex(_endLinePattern);
        [JsonProperty("pcf_element_type_name")]
        public string Name { get; set; }
        [JsonProperty("pcf_centre_point")]
        public PcfCoord CenterPoint { get; set; }
        [JsonProperty("pcf_skey")]
        public string SKey { get; set; }
        [JsonProperty("tag_number")]
        public string ItemCode { get; set; }
        [JsonProperty("source_name")]
        public string ItemDescription { get; set; }
        [JsonProperty("pcf_element_type")]
        public string PcfElementType { get; set; }
        [JsonProperty("pcf_end_points")]
        public List<PcfCoord> EndPoints { get; set; } = new List<PcfCoord>();
        [JsonProperty("pcf_branch_points")]
        public List<PcfCoord> BranchPoints { get; set; } = new List<PcfCoord>();
        [JsonProperty("piping_spec")]
        public string PipingSpec { get; set; }
        [JsonProperty("spool_unique_id")]
        public string SpoolIdentifier { get; set; }
        [JsonProperty("unique_id")]
        public string UniqueComponentIdentifier { get; set; }
        [JsonProperty("item_attributes")]
        public List<PcfAttribute> ItemAttributes { get; set; } = new List<PcfAttribute>();
        [JsonProperty("weight")]
        public string Weight { get; set; }
        [JsonProperty("size")]
        public string Size { get; set; }
        [JsonProperty("wall_thickness")]
        public double WallThickness { get; set; }
        [JsonProperty("user_id")]
        public int? UserID { get; set; }
        [JsonProperty("job_name")]
        public string JobName { get; set; }
        [JsonProperty("job_number")]
        public string JobNumber { get; set; }
        [JsonProperty("job_id")]
        public string JobID { get; set; }
        [JsonProperty("package_name")]
        public string PackageName { get; set; }
        [JsonProperty("package_id")]
        public int? PackageID { get; set; }
        [JsonProperty("spool_name")]
        public string SpoolName { get; set; }
        [JsonProperty("spool_id")]
        public int? SpoolID { get; set; }

        #endregion FIELDS AND PROPERTIES

        #region METHODS
        /// <summary>
        /// Returns null if the file is missing, and deletes the file as soon as its lines are read.
        /// Parsing starts at the first keyword line. When its block ends, at MATERIALS or at the
        /// end of the file, idx jumps past the last line, so later blocks are not read. A file with
        /// no keyword gives an item with empty fields.
        /// </summary>
        internal static PcfItem ReadFromFile(string fileName, BIMProElement_Revit bimproElement)
        {
            FileInfo fileInfo = new FileInfo(fileName);

            if (fileInfo is null || !fileInfo.Exists)
                return null;

            PcfItem pcfItem = new PcfItem();

            string[] lines = File.ReadAllLines(fileName);
            
            File.Delete(fileName);

            for (int idx = 0; idx < lines.Length; idx++)
            {
                Match match = _startLineRegex.Match(lines[idx]);

                if(match.Success)
                {
                    string tagOverride = string.Empty;
                    string value = match.ToString();

                    // For a set-on tee the hole size comes from the part's geometry: the first
                    // solid with edges gives its first edge, and if that edge is an arc its
                    // diameter is converted from Revit's internal feet to inches. A radius of
                    // 0.0625 gives 0.0625 × 2 × 12 = 1.5, so tagOverride becomes " HoleSize 1.5".
                    if (value.Equals("TEE-SET-ON"))
                    {
                        Solid correctSolid = bimproElement.Element.GetSolids().ToList().FirstOrDefault(p => p.Edges is not null && p.Edges.Size > default(int));
                        Edge edge = correctSolid?.Edges?.OfType<Edge>()?.FirstOrDefault();

                        Arc n = edge?.AsCurve() as Arc;

                        if (n is not null)
                        {
                            tagOverride = " HoleSize " + (n.Radius * 2.0 * 12.0).ToString();
                        }
                    }

                    pcfItem.Name = value;
                    pcfItem.UniqueComponentIdentifier = Path.GetFileNameWithoutExtension(fileName);

                    // Parsing resumes on the line after the keyword; each later line is split on
                    // spaces and handled according to its first token, and first tokens not listed
                    // in the switch change nothing.
                    idx++;
                    while(idx < lines.Length)
                    {
                        var matchEnd = _endLineRegex.Match(lines[idx]);
                        if(matchEnd.Success)
                        {
                            //MATERIALS, end of element
                            idx = lines.Length;
                            break;
                        }
                        else
                        {
                            var items = lines[idx].Trim().Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                            PcfCoord coord;
                            
                            switch(items[0])
                            {
                                // Numbers are parsed with the invariant culture so a decimal point
                                // reads correctly under any user locale; this case expects at
                                // least five tokens.
                                case "END-POINT":
                                    // END-POINT is read as x y z size and, optionally, an
                                    // end type.
                                    coord = new PcfCoord(pcfItem, Convert.ToDouble(items[1], CultureInfo.InvariantCulture), Convert.ToDouble(items[2], CultureInfo.InvariantCulture), Convert.ToDouble(items[3], CultureInfo.InvariantCulture), Convert.ToDouble(items[4], CultureInfo.InvariantCulture), items.Length > 5 ? items[5] : string.Empty);
                                    pcfItem.EndPoints.Add(coord);
                                    break;
                                case "BRANCH1-POINT":
                                    // A branch point with more than four tokens carries a size and,
                                    // optionally, an end type; otherwise it has coordinates only.
                                    if(items.Length > 4)
                                    {
                                        coord = new PcfCoord(pcfItem, Convert.ToDouble(items[1], CultureInfo.InvariantCulture), Convert.ToDouble(items[2], CultureInfo.InvariantCulture), Convert.ToDouble(items[3], CultureInfo.InvariantCulture), Convert.ToDouble(items[4], CultureInfo.InvariantCulture), items.Length > 5 ? items[5] : string.Empty);
                                        pcfItem.BranchPoints.Add(coord);
                                    }
                                    else
                                    {
                                        // Without a size token the point keeps the default Size of
                                        // -1 and end type None.
                                        coord = new PcfCoord(pcfItem, Convert.ToDouble(items[1], CultureInfo.InvariantCulture), Convert.ToDouble(items[2], CultureInfo.InvariantCulture), Convert.ToDouble(items[3], CultureInfo.InvariantCulture));
                                        pcfItem.BranchPoints.Add(coord);
                                    }
                                    break;
                                // Each CENTRE-POINT line replaces the previous one, so the last
                                // one in the block is kept.
                                case "CENTRE-POINT":
                                    coord = new PcfCoord(pcfItem, Convert.ToDouble(items[1], CultureInfo.InvariantCulture), Convert.ToDouble(items[2], CultureInfo.InvariantCulture), Convert.ToDouble(items[3], CultureInfo.InvariantCulture));
                                    pcfItem.CenterPoint = coord;
                                    break;
                                // SKEY, ITEM-CODE, SPOOL-IDENTIFIER and WEIGHT keep only the first
                                // token after the keyword, while ITEM-DESCRIPTION and PIPING-SPEC
                                // rejoin all remaining tokens with single spaces.
                                case "SKEY":
                                    if (items.Length > 1)
                                        pcfItem.SKey = items[1];
                                    else
                                        pcfItem.SKey = string.Empty;

                                    break;
                                case "ITEM-CODE":
                                    if (items.Length > 1)
                                        pcfItem.ItemCode = items[1];
                                    else
                                        pcfItem.ItemCode = string.Empty;

                                    break;
                                // The tee hole size is appended only when the description has text
                                // after the keyword.
                                case "ITEM-DESCRIPTION":
                                    if (items.Length > 1)
                                    {
                                        if (!string.IsNullOrWhiteSpace(tagOverride.Trim()))
                                            pcfItem.ItemDescription = string.Concat(string.Join(" ", items, 1, items.Length - 1), tagOverride);
                                        else
                                            pcfItem.ItemDescription = string.Join(" ", items, 1, items.Length - 1);
                                    }
                                    else
                                        pcfItem.ItemDescription = string.Empty;

                                    break;
                                // Marks the item as a fabrication item; any tokens after the
                                // keyword are not read.
                                case "FABRICATION-ITEM":
                                    pcfItem.PcfElementType = ObroLix.HELPERS.PCF.PcfElementType.FabricationItem.GetDescription();
                                    break;
                                case "PIPING-SPEC":
                                    if (items.Length > 1)
                                        pcfItem.PipingSpec = string.Join(" ", items, 1, items.Length - 1);
                                    else
                                        pcfItem.PipingSpec = string.Empty;

                                    break;
                                case "SPOOL-IDENTIFIER":
                                    if (items.Length > 1)
                                        pcfItem.SpoolIdentifier = items[1];
                                    else
                                        pcfItem.SpoolIdentifier = string.Empty;

                                    break;
                                // The text after the keyword is split at the first '=' only, and
                                // the value loses its first and last characters. For example,
                                // ITEM-ATTRIBUTE0 Grade='A=1' gives the name Grade and the value
                                // A=1.
                                case "ITEM-ATTRIBUTE0":
                                    if(items.Length > 1)
                                    {
                                        string[] attribueNameValue = lines[idx].Trim().Substring(items[0].Length).Trim().Split(new char[] { '=' }, 2);
                                        string attributeValue = attribueNameValue.Length > 1 ? attribueNameValue[1] : string.Empty;
                                        PcfAttribute attribute = new PcfAttribute(attribueNameValue[0], attributeValue.Length > 1 ? attributeValue.Substring(1, attributeValue.Length - 2) : attributeValue);
                                        pcfItem.ItemAttributes.Add(attribute);
                                    }
                                    else
                                        pcfItem.ItemCode = string.Empty;
                                    break;
                                case "WEIGHT":
                                    if (items.Length > 1)
                                        pcfItem.Weight = items[1];
                                    else
                                        pcfItem.Weight = string.Empty;

                                    break;
                            }
                        }
                        idx++;
                    }
                }
            }
            return pcfItem;
        }
        /// <summary>
        /// Sets size and wall thickness only for fabrication parts, then records job, package and
        /// spool details. The spool id is read as an integer from the parameter found by
        /// FpSpoolId.GUID, and UserID is fixed at 1.
        /// </summary>
        internal void ReadWattsInfo(Job job, PriraFen.Controllers_2_5.Package package, Element element)
        {
            FabricationPart part = element as FabricationPart;
            
            if(part is not null)
            {
                this.Size = part.Size;
                this.WallThickness = part.MaterialThickness;
            }

            this.UserID = 1;
            this.JobID = job.Id.ToString();
            this.PackageID = package.Id;
            this.JobName = job.JobName;
            this.JobNumber = job.JobNumber;
            this.PackageName = package.PackageName;
            this.SpoolName = element.get_Parameter(BuiltInParameter.ASSEMBLY_NAME)?.AsString();
            this.SpoolID = element.get_Parameter(FpSpoolId.GUID).AsInteger();
        }
        /// <summary>
        /// Collects every line before the first component keyword, or the whole file if there is
        /// none, and returns null if the file does not exist. Unlike ReadFromFile, it leaves the
        /// file in place.
        /// </summary>
        internal static List<string> GetHeaders(string fileName, Job job)
        {
            List<string> headers = new List<string>();
            
            FileInfo fileInfo = new FileInfo(fileName);

            if (fileInfo is null || !fileInfo.Exists)
                return null;

            string[] lines = File.ReadAllLines(fileName);

            string jobName = job.JobName;
            string jobNumber = job.JobNumber;

            for (int idx = 0; idx < lines.Length; idx++)
            {
                Match match = _startLineRegex.Match(lines[idx]);

                if (match.Success)
                {
                    //end of header
                    break;
                }

                // The job is added to any line containing PROJECT-IDENTIFIER: for job name JobA,
                // number 100 and id 7, "PROJECT-IDENTIFIER " becomes "PROJECT-IDENTIFIER JobA,100
                // (7)".
                if (lines[idx].Contains("PROJECT-IDENTIFIER"))
                {
                    lines[idx] += jobName + "," + jobNumber + " (" + job.Id.ToString() + ")";
                }

                headers.Add(lines[idx]);
            }

            return headers;
        }

        #endregion

        #region OVERRIDES
        /// <summary>
        /// Two items with the same identifier are equal, including two whose identifier is null;
        /// GetHashCode uses the same field, so the two methods agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is PcfItem item)
            {
                if (this.UniqueComponentIdentifier == item.UniqueComponentIdentifier)
                    return true;
            }
            return false;
        }
        public override int GetHashCode()
        {
            return -646148034 + EqualityComparer<string>.Default.GetHashCode(this.UniqueComponentIdentifier);
        }

        #endregion
    }
}
