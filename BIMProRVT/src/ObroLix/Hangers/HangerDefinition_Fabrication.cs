using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.Extensions;
using BradeLia.Maths.Units;
using BradeLia;
using Length = BradeLia.Maths.Units.Length;

namespace ObroLix.Hangers
{
    /// <summary>
    /// Hanger definition that places a fabrication part from a fabrication service button; the base
    /// name is built once, when the object is constructed.
    /// </summary>
    class HangerDefinition_Fabrication : IHangerDefinition
    {
        #region Constructors
        //constructors
        public HangerDefinition_Fabrication(HangerPlacementRule hangerPlacementRule, FabricationServiceButton button, bool isBearer, Connector connector, double distanceFromConnector, List<Element> hosts, XYZ coord, string materialAbbreviation, string serviceAbbreviation)
        {
            HangerPlacementRule = hangerPlacementRule;
            HangerButton = button;
            Connector = connector;
            // The distance passed in is in decimal feet, which is the unit stated explicitly here.
            DistanceFromConnector = new Length(distanceFromConnector, BradeLia.Maths.Units.LengthUnits.DecimalFeet);
            Hosts = hosts;
            IsBearer = isBearer;
            Coord = coord;
            MaterialAbbreviation = materialAbbreviation;
            ServiceAbbreviation = serviceAbbreviation;
            // Must come after the rule and the abbreviations are assigned, because the name reads
            // them; setting those properties later leaves HangerBaseName unchanged.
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
        /// The Fabrication Service Button associated with this Hanger
        /// </summary>
        public FabricationServiceButton HangerButton { get; set; }
        /// <summary>
        /// The fabrication part created for this hanger
        /// </summary>
        public FabricationPart FabricationPartHanger { get; private set; }
        /// <summary>
        /// The hanger object
        /// </summary>
        public object Hanger { get { return FabricationPartHanger; } }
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
                // Any fabrication part host in the Cable Tray Fitting category needs 1 inch of
                // clearance; a null or empty host list, or hosts with none of these, falls back to
                // 1/32 inch.
                if (Hosts == null || Hosts.Count <= 0
                    || !Hosts.Any(p => p is FabricationPart part
                        && part.Category.Id.GetValue_Integer() == -2008193))//Cable Tray Fitting
                    return new Length("1/32\"");
                return new Length("1\"");
            }
        }
        /// <summary>
        /// The hosts this Hanger was created on.
        /// </summary>
        public List<Element> Hosts { get; set; }
        /// <summary>
        /// Container for the hanger's condition, if applicable
        /// </summary>
        public int Condition { get; set; }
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
        /// <param name="hanger">hanger fabrication part</param>
        public void SetHanger(FabricationPart hanger)
        {
            FabricationPartHanger = hanger;
        }
        #endregion
        #region methods for IHangerDefinition implementation
        /// <summary>
        /// Method for generating the hanger base name
        /// </summary>
        private string getHangerBaseName()
        {
            // Ordered by Order; a text entry adds its text, "Material" and "Service" add the
            // abbreviations, and other properties add only their delimiter, with a null delimiter
            // treated as empty.
            IEnumerable<string> hangerNameList = HangerPlacementRule.HangerNameParts
                .OrderBy(x => x.Order)
                .Select(x => x.IsTextEntry ? x.TextEntryValue + x.Delimiter : 
                x.HangerPartProperty == "Material" ? MaterialAbbreviation + x.Delimiter :
                x.HangerPartProperty == "Service" ? ServiceAbbreviation + x.Delimiter : x.Delimiter??"");

            // Parts are concatenated directly, because the separators come from each part's own
            // delimiter.
            return string.Join("", hangerNameList);;
        }
        #endregion
    }
}
