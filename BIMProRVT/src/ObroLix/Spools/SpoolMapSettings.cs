/*
 * Holds the options for building spool maps (one or two view setups, the services to include and a
 * titleblock) and adds a helper for composing and splitting spool names. GetDefault fills an
 * instance from the document's first titleblock type, GetValidationErrors collects problems, and
 * IsValid shows them to the user. Settings are written as JSON text or as an XML file and read
 * back from XML; failures are logged instead of thrown. SpoolMapViewCreationSettings keeps its
 * view type and visibility choice in internal enum fields and exposes them through public display
 * strings, so the serializers carry those choices as text.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Families;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using static BradeLia.Net.Utilities.StringValidators;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using VFV = ViewFrames_Revit.Views;
using sExc = System.Exception;


namespace ObroLix.Spools
{
    public class SpoolMapSettings
    {
        /// <summary>
        /// Always validated. SecondView exists from construction but is only checked when
        /// AddSecondView is true.
        /// </summary>
        public SpoolMapViewCreationSettings DefaultView { get; set; }
        public SpoolMapViewCreationSettings SecondView { get; set; }
        /// <summary>
        /// Internal, so XmlSerializer and Json.NET's default settings both skip it; the same holds
        /// for Name and the internal fields below.
        /// </summary>
        internal List<string> ServiceNames { get; set; }
        internal string Name { get; set; }
        public bool CreateSchedule { get; set; }
        public bool AddSecondView { get; set; }
        /// <summary>
        /// Get-only, so XmlSerializer leaves it out. Json.NET still writes it, as an empty string
        /// when no view is set.
        /// </summary>
        public string ViewToDuplicateName { 
            get 
            {
                if(ViewToDuplicate == null)
                    return string.Empty;

                return ViewToDuplicate.Name;
            } 
        }

        internal View ViewToDuplicate;
        internal FamilySymbolSize TitleblockSize;
        public string TitleblockSymbolName { get; set; }


        /// <summary>
        /// Creates the list and both view settings so later code can dereference them without null
        /// checks on a fresh or XML-loaded instance.
        /// </summary>
        public SpoolMapSettings()
        {
            ServiceNames = new List<string>();
            DefaultView = new SpoolMapViewCreationSettings();
            SecondView = new SpoolMapViewCreationSettings();
        }

        /// <summary>
        /// The returned instance has AddSecondView false and no Name or services, so it still fails
        /// validation until those are filled in.
        /// </summary>
        public static SpoolMapSettings GetDefault(Document doc)
        {
            SpoolMapSettings s = new SpoolMapSettings
            {
                DefaultView = new SpoolMapViewCreationSettings(),
                CreateSchedule = true,
                ViewToDuplicate = null
            };

            // Takes whichever titleblock type the collector yields first; when the project has no
            // titleblock types loaded, a null symbol is passed on.
            FamilySymbol titleblockSymbol = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_TitleBlocks)
                .Cast<FamilySymbol>()
                .FirstOrDefault();

            s.TitleblockSize = new FamilySymbolSize(titleblockSymbol);

            return s;
        }


        /// <summary>
        /// Each check appends its own message independently, so several can be returned at once.
        /// For example, Name "  " gives only "Name is blank.", because the invalid-character check
        /// is skipped for blank names.
        /// </summary>
        public List<string> GetValidationErrors()
        {
            List<string> arguments = new List<string>();

            if (this.Name == null)
            {
                arguments.Add("Name not specified.");
            }

            if (this.Name != null)
            {
                if (string.IsNullOrWhiteSpace(this.Name))
                {
                    arguments.Add("Name is blank.");
                }
            }

            // The offending characters are listed with single spaces between them after the
            // message text.
            if (BradeLiaFabClient_NameValidator.IsInvalid(this.Name))
            {
                if (!string.IsNullOrWhiteSpace(this.Name))
                    arguments.Add("Name contains invalid characters " + string.Join<char>(" ", BradeLiaFabClient_NameValidator.GetInvalidChars(this.Name)));
            }

            if (this.ServiceNames == null)
            {
                arguments.Add("Service Names not specified.");
            }

            if (this.ServiceNames.Count == 0)
            {
                arguments.Add("0 Service Names.");
            }

            // None is what the display setter stores when the text matched no known view type.
            if(this.DefaultView.ViewType == SpoolMapViewTypeOption.None)
            {
                arguments.Add("Invalid View Type selected.");
            }

            if (this.TitleblockSize == null)
            {
                arguments.Add("Titleblock not specified.");
            }

            // Uses the same message text as the default-view check, so two identical lines can
            // appear when both views are unset.
            if (this.AddSecondView && this.SecondView.ViewType == SpoolMapViewTypeOption.None)
            {
                arguments.Add("Invalid View Type selected.");
            }

            return arguments;
        }

        /// <summary>
        /// Shows a Revit TaskDialog as a side effect, so it is meant for interactive flows, not
        /// silent checks.
        /// </summary>
        public bool IsValid()
        {
            List<string> validationErrors = GetValidationErrors();

            if (validationErrors.Count > 0)
            {
                TaskDialog.Show("Error", "Argument Errors:\n" + string.Join(System.Environment.NewLine, validationErrors.ToArray()));
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns an empty string on failure, and the exception goes only to the log.
        /// </summary>
        public string SerializeToJSON()
        {
            string jsonString = string.Empty;

            try
            {
                jsonString = JsonConvert.SerializeObject(this);
            }
            catch (sExc e)
            {
                Log.Instance.Error(e);
            }

            return jsonString;
        }

        /// <summary>
        /// Overwrites any existing file. Errors are logged and not rethrown, so callers cannot tell
        /// whether the write succeeded.
        /// </summary>
        internal void SerializeToXml(string filePathName)
        {
            try
            {
                var dirPath = Path.GetDirectoryName(filePathName);

                // StreamWriter cannot create missing folders, so the parent directory is made
                // first.
                if (! Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                XmlSerializer serializer = new XmlSerializer(typeof(SpoolMapSettings));

                using (TextWriter filestream = new StreamWriter(filePathName))
                {
                    serializer.Serialize(filestream, this);
                }
            }
            catch (sExc e)
            {
                Log.Instance.Error(e);
            }
        }

        /// <summary>
        /// Returns null when the file is missing or unreadable. On success, only public read/write
        /// members come from the file: Name, ServiceNames, TitleblockSize and ViewToDuplicate keep
        /// constructor values until they are set.
        /// </summary>
        internal static SpoolMapSettings DeSerializeFromXml(Document doc, string filePathName)
        {
            SpoolMapSettings settings = null;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SpoolMapSettings));

                using (StreamReader reader = new StreamReader(filePathName))
                {
                    // Setting ViewTypeDisplay and NonMappedVisibilityDisplay here converts the
                    // stored text back into the internal enum fields.
                    settings = (SpoolMapSettings)serializer.Deserialize(reader);
                    reader.Close();
                }
            }
            catch (sExc e)
            {
                Log.Instance.Error(e);
            }

            return settings;
        }
    }

    /// <summary>
    /// The enum fields are internal, so the matching string properties are the only way their
    /// values leave or enter through serialization and UI binding.
    /// </summary>
    public class SpoolMapViewCreationSettings : VFV.ViewCreationSettings
    {
        public bool ColorCodeView { get; set; }
        public bool AddSpoolTags { get; set; }
        internal SpoolMapViewTypeOption ViewType;
        internal SpoolMapVisibilityOptions SpoolMapVisibilityOption;
        /// <summary>
        /// The setter compares the text, ignoring case, against each option's description. Any
        /// unmatched text maps to None.
        /// </summary>
        public string NonMappedVisibilityDisplay {
            get => this.SpoolMapVisibilityOption.GetDescription();
            set
            {
                if (value.Equals(SpoolMapVisibilityOptions.Black.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.SpoolMapVisibilityOption = SpoolMapVisibilityOptions.Black;
                }
                else if (value.Equals(SpoolMapVisibilityOptions.Halftone.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.SpoolMapVisibilityOption = SpoolMapVisibilityOptions.Halftone;
                }
                else if (value.Equals(SpoolMapVisibilityOptions.Hide.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.SpoolMapVisibilityOption = SpoolMapVisibilityOptions.Hide;
                }
                else
                {
                    this.SpoolMapVisibilityOption = SpoolMapVisibilityOptions.None;
                }
            } 
        }

        /// <summary>
        /// The getter shows "&lt;None&gt;" for None. That text matches no description in the
        /// setter, so it maps back to None, and the value round-trips.
        /// </summary>
        public string ViewTypeDisplay {
            get
            {
                if(this.ViewType == SpoolMapViewTypeOption.None)
                {
                    return "<None>";
                }

                return this.ViewType.GetDescription();
            }

            set
            {
                if (value.Equals(SpoolMapViewTypeOption.EIsometric.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.ViewType = SpoolMapViewTypeOption.EIsometric;
                }
                else if (value.Equals(SpoolMapViewTypeOption.NEIsometric.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.ViewType = SpoolMapViewTypeOption.NEIsometric;
                }
                else if (value.Equals(SpoolMapViewTypeOption.NIsometric.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.ViewType = SpoolMapViewTypeOption.NIsometric;
                }
                else if (value.Equals(SpoolMapViewTypeOption.NWIsometric.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.ViewType = SpoolMapViewTypeOption.NWIsometric;
                }
                else if (value.Equals(SpoolMapViewTypeOption.Plan.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.ViewType = SpoolMapViewTypeOption.Plan;
                }
                else if (value.Equals(SpoolMapViewTypeOption.SEIsometric.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.ViewType = SpoolMapViewTypeOption.SEIsometric;
                }
                else if (value.Equals(SpoolMapViewTypeOption.SIsometric.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.ViewType = SpoolMapViewTypeOption.SIsometric;
                }
                else if (value.Equals(SpoolMapViewTypeOption.SWIsometric.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.ViewType = SpoolMapViewTypeOption.SWIsometric;
                }
                else if (value.Equals(SpoolMapViewTypeOption.WIsometric.GetDescription(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    this.ViewType = SpoolMapViewTypeOption.WIsometric;
                }
                else
                {
                    this.ViewType = SpoolMapViewTypeOption.None;
                }
            }
        }

        /// <summary>
        /// Serialized as plain booleans with the other public settings.
        /// </summary>
        public bool LayoutDimensions { get; set; }
        public bool GridToGrid { get; set; }

        public SpoolMapViewCreationSettings()
        {
            this.ColorCodeView = true;
            this.AddSpoolTags = true;
            this.ViewType = SpoolMapViewTypeOption.Plan;
            this.SpoolMapVisibilityOption = SpoolMapVisibilityOptions.Hide;
            // The setter re-derives ViewType from the enum member's name, replacing the value
            // assigned above; the following line does the same for the visibility option.
            this.ViewTypeDisplay = this.ViewType.ToString();
            this.NonMappedVisibilityDisplay = this.SpoolMapVisibilityOption.ToString();
            this.LayoutDimensions = true;
            this.GridToGrid = true;
        }
    
    }

    /// <summary>
    /// Carries the parts used to build a spool name for one assembly and provides static helpers
    /// for parsing and checking names.
    /// </summary>
    class SpoolNameData
    {
        /// <summary>
        /// Uses a fixed count of 2, not the stored PreceedingZeroCount. For example, abbreviation
        /// "CW" with IdNumber 7 gives "CW-007".
        /// </summary>
        public string DefaultName
        {
            get
            {
                return GetName(FieldOrder.ServiceId, 2);
            }
        }

        public int IdNumber { get; private set; }
        public int PreceedingZeroCount { get; private set; }
        public string ServiceAbbreviation { get; private set; }

        private AssemblyInstance _assembly;

        public SpoolNameData(AssemblyInstance assembly, string serviceAbbreviation, int idNumber, int preceedingZeroCount)
        {
            _assembly = assembly;
            PreceedingZeroCount = preceedingZeroCount;
            ServiceAbbreviation = serviceAbbreviation;
            IdNumber = idNumber;
        }

        public string GetName(FieldOrder fieldOrder, int preceedingZeroCount)
        {
            string spoolName = string.Empty;
            // "D" plus (count + 1) sets the minimum number of digits. With count 2, 7 becomes
            // "007", while 12345 stays "12345" because nothing is truncated.
            string idNumber = this.IdNumber.ToString("D" + (preceedingZeroCount + 1).ToString());

            switch (fieldOrder)
            {
                case FieldOrder.None:
                    {
                        spoolName = string.Empty;
                        break;
                    }
                case FieldOrder.ServiceId:
                    {
                        spoolName = this.ServiceAbbreviation + "-" + idNumber;
                        break;
                    }
                // Any FieldOrder value other than ServiceId produces an empty name, the same as
                // None.
                default:
                    spoolName = string.Empty;
                    break;
            }

            return spoolName;
        }


        public enum FieldOrder { None = 0, ServiceId = 1 }

        /// <summary>
        /// The lazy prefix takes at least one character and stops at the earliest point where only
        /// digits remain to the end. For example, "CW-0042" gives prefix "CW-" and id "0042", and
        /// "123" gives prefix "1" and id "23".
        /// </summary>
        private static string _spoolNamePattern = "^(?<prefix>.+?)(?<idNumber>[0-9]+?)$";

        private static System.Text.RegularExpressions.Regex _spoolNameRegex = new System.Text.RegularExpressions.Regex(_spoolNamePattern);



        public static string MultipleServiceConvention = "MULTI-SERV";

        /// <summary>
        /// The id is returned as text, so leading zeros are kept. A name that does not end in a
        /// digit, such as "CW-A", yields an empty prefix and "0".
        /// </summary>
        public static void GetPrefixSuffix(string spoolName, out string prefix, out string idNumber)
        {
            System.Text.RegularExpressions.Match match = _spoolNameRegex.Match(spoolName);

            if (!match.Success)
            {
                prefix = string.Empty;
                idNumber = "0";
                return;
            }

            prefix = match.Groups["prefix"].Value;
            idNumber = match.Groups["idNumber"].Value;
        }

        /// <summary>
        /// Gathers the distinct, sorted assembly type names in the model and passes the current
        /// assembly's own name as the one to ignore, so a name already held by the assembly being
        /// renamed is not counted against it.
        /// </summary>
        public static bool IsSpoolNameInUse(Document doc, AssemblyInstance currentAssembly, string spoolName)
        {
            List<string> assemblyTypeNames = SpoolHelpers_Revit.GetModelAssemblies(doc)
                .Select(p => p.AssemblyTypeName)
                .Distinct()
                .Select(p => p)
                .OrderBy(p => p)
                .ToList();


            List<string> assemblyTypeNamesIgnoreList = new List<string> { currentAssembly.AssemblyTypeName };


            return Spooling.SpoolHelpers.IsSpoolNameInUse(assemblyTypeNames, assemblyTypeNamesIgnoreList, spoolName);
        }


    }
}
