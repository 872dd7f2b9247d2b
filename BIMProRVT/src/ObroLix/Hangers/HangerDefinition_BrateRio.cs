using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.Extensions;
using BradeLia.Maths.Units;

namespace ObroLix.Hangers
{
    /// <summary>
    /// Hanger definition that places a family instance from a family symbol; it keeps the placement
    /// rule, hosts, location and a base name built once, when the object is constructed.
    /// </summary>
    class HangerDefinition_BrateRio : IHangerDefinition
    {
        #region Constructors
        //constructors
        public HangerDefinition_BrateRio(HangerPlacementRule hangerPlacementRule, FamilySymbol hangerSymbol, bool isBearer, Connector connector, double distanceFromConnector, List<Element> hosts, XYZ coord, string materialAbbreviation, string serviceAbbreviation)
        {
            HangerPlacementRule = hangerPlacementRule;
            HangerSymbol = hangerSymbol;
            Connector = connector;
            DistanceFromConnector = new Length(distanceFromConnector);
            Hosts = hosts;
            IsBearer = isBearer;
            Coord = coord;
            MaterialAbbreviation = materialAbbreviation;
            ServiceAbbreviation = serviceAbbreviation;
            // Must run after the rule and both abbreviations are set, since the name reads them;
            // later changes to those properties do not rebuild HangerBaseName.
            HangerBaseName = getHangerBaseName();
        }
        #endregion
        #region IHangerDefinition
        /// <summary>
        /// The location that the hanger should be placed at.
        /// </summary>
        public XYZ Coord { get; set; }
        /// <summary>
        /// The placement rule for the hanger, including the desired host type.
        /// </summary>
        public HangerPlacementRule HangerPlacementRule { get; set; }
        /// <summary>
        /// The BrateRio Hanger Symbol associated with this Hanger
        /// </summary>
        public FamilySymbol HangerSymbol { get; set; }
        /// <summary>
        /// The generic model family instance for this hanger
        /// </summary>
        public FamilyInstance FamilyInstanceHanger { get; set; }
        /// <summary>
        /// The hanger object
        /// </summary>
        public object Hanger { get { return FamilyInstanceHanger; } }
        /// <summary>
        /// The connector on the producing entity that caused this hanger to be created.
        /// </summary>
        public Connector Connector { get; set; }
        /// <summary>
        /// The distance the intent object needs to be raised to account for the hanger.
        /// </summary>
        public Length DistanceFromConnector { get; set; }
        /// <summary>
        /// The minimum offset that this hanger and its attachments requires in order for it to not clash with its host
        /// </summary>
        public Length MinimumOffsetForHosts
        {
            get
            {
                // Any fabrication part host in the Cable Tray Fitting category raises the offset
                // to 1 inch; a null or empty host list, or hosts with none of these, gets the 1/32
                // inch minimum.
                if (Hosts == null || Hosts.Count <= 0
                    || !Hosts.Any(p => p is FabricationPart part
                        && part.Category.Id.GetValue_Integer() == -2008193))//Cable Tray Fitting
                    return new Length(1.0 / 384.0);//1/32"
                return new Length(1.0 / 12.0);//1"
            }
        }
        /// <summary>
        /// The hosts this Hanger was created on.
        /// </summary>
        public List<Element> Hosts { get; set; }
        /// <summary>
        /// If the hanger will be a bearer hanger
        /// </summary>
        public bool IsBearer { get; set; }
        /// <summary>
        /// The abbreviation for the host's material
        /// </summary>
        public string MaterialAbbreviation { get; set; }
        /// <summary>
        /// The abbreviation for the service for which this Hanger is being created
        /// </summary>
        public string ServiceAbbreviation { get; set; }
        /// <summary>
        /// A string containing all the hanger name parts except for its sizer part 
        /// </summary>
        public string HangerBaseName { get; set; }
        /// <summary>
        /// Method used to store a created Hanger into this hanger definition object
        /// </summary>
        /// <param name="hanger"></param>
        public void SetHanger(FamilyInstance hanger)
        {
            FamilyInstanceHanger = hanger;
        }
        #endregion
        #region methods for IHangerDefinition implementation
        /// <summary>
        /// Method for generating the hanger base name
        /// </summary>
        private string getHangerBaseName()
        {
            // Parts are joined in their Order value, each followed by its delimiter; a text entry
            // adds its own text, "Material" and "Service" add the abbreviations, and any other
            // property adds only its delimiter.
            IEnumerable<string> hangerNameList = HangerPlacementRule.HangerNameParts
                .OrderBy(x => x.Order)
                .Select(x => x.IsTextEntry ? x.TextEntryValue + x.Delimiter :
                x.HangerPartProperty == "Material" ? MaterialAbbreviation + x.Delimiter :
                x.HangerPartProperty == "Service" ? ServiceAbbreviation + x.Delimiter : x.Delimiter ?? "");
            // Joined with no separator, since each part already carries its delimiter; for
            // example, material "CU" with delimiter "-" then service "DW" with no delimiter gives
            // "CU-DW".
            return string.Join("", hangerNameList);
        }
        #endregion
    }
}
