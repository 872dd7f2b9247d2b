/*
 * Holds one hanger placement rule as a bindable view model. Each user-editable setting is kept as
 * text, raises PropertyChanged when set, and most setters then re-run ComputeIsValidRule. Numeric
 * settings are read through companion properties that parse that text and return -1 when parsing
 * fails, and the validation conditions test for that -1. ComputeIsValidRule walks an ordered list
 * of error and warning conditions, some of which read context lists (model lookups and the current
 * user selection) that are assigned from outside. Its result fills IsValidRule, Status,
 * WarningBoxHeight and StatusBrush, which are not persisted, while Clone copies the settings and
 * the context lists into an independent rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Newtonsoft.Json;
using ObroLix;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Xml.Serialization;
using ObroLix.Hangers.Views;

namespace ObroLix.Hangers.OldSettings._3_5_1
{
    /// <summary>
    /// A rule starts with only the field defaults and stays in step with the view through
    /// INotifyPropertyChanged; validation state is refreshed by the setters, not on read.
    /// </summary>
    public class HangerPlacementRule: INotifyPropertyChanged
    {


        private bool _isBeingEdited;
        private bool _isValidRule;
        private string _status;
        private double _warningBoxHeight;
        private Brush _statusBrush;
        private string _ruleName;
        private Views.HangerServicesView _hanger;
        private bool _isRack;
        private bool _allServicesSelected;
        private bool _allMaterialsSelected;
        private string _hangerRod;
        private int _hangerRodId;
        private bool _attachRodsToStructure;
        private bool _roundBearerLength;
        private bool _hasOffsetFromEnds;
        private bool _distributeHangersEvenly;
        private string _numberOfHangersDisplay;
        private string _attachmentDescription;
        private bool _showAreaOfInfluence;
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument; derived read-only properties such as RackHangersYesNo have no setter of their
        /// own and must be raised by name from the property they depend on.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        public string RuleName
        {
            get => _ruleName;
            set
            {
                _ruleName = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }


        public Views.HangerServicesView Hanger
        {
            get => _hanger;
            set
            {
                _hanger = value;
                OnPropertyChanged();
                // A hanger that is not a bearer hanger forces IsRack off through its setter, so
                // RackHangersYesNo is raised and validation reruns; a null hanger leaves IsRack as
                // it was.
                if (_hanger != null && !_hanger.IsBearerHanger)
                    IsRack = false;
                // Runs even when IsRack was reset above, because a null hanger or a bearer hanger
                // skips that branch and still needs the Hanger == null check refreshed.
                ComputeIsValidRule();
            }
        }
        /// <summary>
        /// When true, the insulation and round/rectangular size conditions are skipped, since each
        /// of them starts with !rule.IsRack.
        /// </summary>
        public bool IsRack
        {
            get => _isRack;
            set
            {
                _isRack = value;
                OnPropertyChanged();
                // RackHangersYesNo is computed from IsRack, so it has to be raised here or bound
                // labels keep the old Yes/No.
                OnPropertyChanged(nameof(RackHangersYesNo));
                ComputeIsValidRule();
            }

        }

        /// <summary>
        /// Not read by any condition, so it only notifies and does not revalidate.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged();
        }
        }

        public bool AllServicesSelected
        {
            get => _allServicesSelected;
            set
            {
                _allServicesSelected = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }


        }
        /// <summary>
        /// Rebuilt on every read; entries that are not strings become null through the as cast
        /// instead of throwing.
        /// </summary>
        public List<string> Services => BindableServices.Select(x => x as string).ToList();


        /// <summary>
        /// Held as objects for list binding; only assigning a new list notifies and revalidates, so
        /// adding to or removing from the existing list changes nothing shown until something else
        /// triggers ComputeIsValidRule.
        /// </summary>
        public List<object> BindableServices
        {
            get => _bindableServices;
            set
            {
                _bindableServices = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedServicesString));
                ComputeIsValidRule();
            }
        }

        public bool AllMaterialsSelected
        {
            get => _allMaterialsSelected;
            set
            {
                _allMaterialsSelected = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }


        }
        public List<string> Materials => BindableMaterials.Select(x => x as string).ToList();


        public List<object> BindableMaterials
        {
            get => _bindableMaterials;
            set
            {
                _bindableMaterials = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedMaterialsString));
                ComputeIsValidRule();
            }
        }


        /// <summary>
        /// None is an error only for non-rack rules; the field starts as Both.
        /// </summary>
        public InsulationOptions ElementInsulation
        {
            get => _elementInsulation;
            set
            {
                _elementInsulation = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        public string MinStraightLengthDisplay
        {
            get => _minStraightLengthDisplay;
            set
            {
                _minStraightLengthDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        /// <summary>
        /// Parses with the current culture: "1.5" gives 1.5, while "abc", an empty string or null
        /// give -1.0. Because -1 marks failure, typing -1 itself is treated as invalid; this value
        /// is checked for rack and non-rack rules alike.
        /// </summary>
        public double MinStraightLength =>
            double.TryParse(MinStraightLengthDisplay, out var value)
            ? value
            : -1.0;



        public string MinRoundSizeDisplay
        {
            get => _minRoundSizeDisplay;
            set
            {
                _minRoundSizeDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        /// <summary>
        /// Same parse-or--1 pattern as MinStraightLength; this and the other round and rectangular
        /// limits are checked only when IsRack is false.
        /// </summary>
        public double MinRoundSize =>
            double.TryParse(MinRoundSizeDisplay, out var value)
            ? value
            : -1;


        public string MaxRoundSizeDisplay
        {
            get => _maxRoundSizeDisplay;
            set
            {
                _maxRoundSizeDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        public double MaxRoundSize =>
            double.TryParse(MaxRoundSizeDisplay, out var value)
            ? value
            : -1;



        public string MinRectHeightDisplay
        {
            get => _minRectHeightDisplay;

            set
            {
                _minRectHeightDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }


        public double MinRectHeight =>
            double.TryParse(MinRectHeightDisplay, out var value)
            ? value
            : -1;



        public string MaxRectHeightDisplay
        {
            get => _maxRectHeightDisplay;

            set
            {
                _maxRectHeightDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }


        public double MaxRectHeight =>
            double.TryParse(MaxRectHeightDisplay, out var value)
            ? value
            : -1;




        public string MinRectWidthDisplay
        {
            get => _minRectWidthDisplay;
            set
            {
                _minRectWidthDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        public double MinRectWidth =>
            double.TryParse(MinRectWidthDisplay, out var value)
            ? value
            : -1;


        public string MaxRectWidthDisplay
        {
            get => _maxRectWidthDisplay;

            set
            {
                _maxRectWidthDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        public double MaxRectWidth =>
            double.TryParse(MaxRectWidthDisplay, out var value)
            ? value
            : -1;



        public string HangerRod
        {
            get => _hangerRod;
            set
            {
                _hangerRod = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        /// <summary>
        /// Neither notifies nor revalidates; the conditions look only at the HangerRod text.
        /// </summary>
        public int HangerRodId
        {
            get => _hangerRodId;
            set
            {
                _hangerRodId = value;
            }
        }


        /// <summary>
        /// Prefix and SuffixNumber are kept as text and no condition reads them, so their
        /// revalidation never changes the outcome by itself.
        /// </summary>
        public string Prefix
        {
            get => _prefix;
            set
            {
                _prefix = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }


        public string SuffixNumber
        {
            get => _suffixNumber;
            set
            {
                _suffixNumber = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }


        /// <summary>
        /// Not read by any condition; the flag is only stored and shown.
        /// </summary>
        public bool AttachRodsToStructure
        {
            get => _attachRodsToStructure;
            set
            {
                _attachRodsToStructure = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }


        public string RodEdgeToElementEdgeDisplay
        {
            get => _rodEdgeToElementEdgeDisplay;
            set
            {
                _rodEdgeToElementEdgeDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }
        /// <summary>
        /// Checked for every rule, rack or not, as is RodCenterToBearerEnd below.
        /// </summary>
        public double RodEdgeToElementEdge =>
            double.TryParse(RodEdgeToElementEdgeDisplay, out var value)
            ? value
            : -1;

        public string RodCenterToBearerEndDisplay
        {
            get => _rodCenterToBearerEndDisplay;
            set
            {
                _rodCenterToBearerEndDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }
        public double RodCenterToBearerEnd =>
            double.TryParse(RodCenterToBearerEndDisplay, out var value)
            ? value
            : -1;



        public bool RoundBearerLength
        {
            get => _roundBearerLength;
            set
            {
                _roundBearerLength = value;
                OnPropertyChanged();
                ComputeIsValidRule();

            }
        }


        public string BearerLengthRoundingDisplay
        {
            get => _bearerLengthRoundingDisplay;
            set
            {
                _bearerLengthRoundingDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();

            }
        }

        /// <summary>
        /// Accepts a plain number or a fraction: "0.25" gives 0.25, "1/8" gives 0.125, while
        /// "1/2/4" (three parts) or "a/8" give -1. Validated only when RoundBearerLength is true.
        /// </summary>
        internal double BearerLengthRounding 
        {
            get 
            {
                // Splitting on '/' lets fraction text through; text without a slash yields a
                // single part and goes to the plain-number branch.
                var text = BearerLengthRoundingDisplay.Split('/');

                if (text.Count() == 1 && double.TryParse(BearerLengthRoundingDisplay, out var doubleValue))
                    return doubleValue;
                
                if (text.Count() == 2 && 
                    double.TryParse(text[0], out var numerator) && 
                    double.TryParse(text[1], out var denominator))
                    return numerator / denominator;

                return -1;
            }
        } 



        /// <summary>
        /// Gates the OffsetFromEnds condition; with the flag off, any offset text is accepted.
        /// </summary>
        public bool HasOffsetFromEnds
        {
            get => _hasOffsetFromEnds;
            set
            {
                _hasOffsetFromEnds = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        public string OffsetFromEndsDisplay
        {
            get => _offsetFromEndsDisplay;
            set
            {
                _offsetFromEndsDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        public double OffsetFromEnds =>
            double.TryParse(OffsetFromEndsDisplay, out var value)
            ? value
            : -1;



        /// <summary>
        /// Chooses which spacing input is validated: true checks NumberOfHangers, false checks
        /// HangerSpacing, and the other one is ignored.
        /// </summary>
        public bool DistributeHangersEvenly
        {
            get => _distributeHangersEvenly;
            set
            {
                _distributeHangersEvenly = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        public string NumberOfHangersDisplay
        {
            get => _numberOfHangersDisplay;
            set
            {
                _numberOfHangersDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }
        /// <summary>
        /// "4" returns 4. "3.7" fails the integer parse, then floors to 3 and rewrites the text to
        /// "3". "-0.5" floors to -1, and null or "x" return 0; both fail the must-be-1-or-more
        /// condition.
        /// </summary>
        public int NumberOfHangers
        {
            get
            {
                if (int.TryParse(NumberOfHangersDisplay, out var value))
                    return value;
                if(double.TryParse(NumberOfHangersDisplay, out var doubleValue))
                {
                    var intValue = (int)Math.Floor(doubleValue);
                    // This setter raises PropertyChanged and calls ComputeIsValidRule from inside
                    // a getter that ComputeIsValidRule itself is usually evaluating; the nested
                    // run reads "3" on the integer path, so it goes only one level deep.
                    NumberOfHangersDisplay = intValue.ToString();
                    return intValue;
                }
                return 0;
            }
        }



        public string HangerSpacingDisplay
        {
            get => _hangerSpacingDisplay;
            set
            {
                _hangerSpacingDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        public double HangerSpacing =>
            double.TryParse(HangerSpacingDisplay, out var value)
            ? value
            : -1;



        /// <summary>
        /// Defaults to true, so AreaOfInfluenceDiameter is validated unless attachments are turned
        /// off.
        /// </summary>
        public bool AddAttachment
        {
            get => _addAttachment;
            set
            {
                _addAttachment = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        /// <summary>
        /// AttachmentDescription and ShowAreaOfInfluence are not read by any condition, so they
        /// only notify.
        /// </summary>
        public string AttachmentDescription
        {
            get => _attachmentDescription;
            set
            {
                _attachmentDescription = value;
                OnPropertyChanged();
            }
        }

        public string RodExtensionLengthDisplay
        {
            get => _rodExtensionLengthDisplay;
            set
            {
                _rodExtensionLengthDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        /// <summary>
        /// Checked for every rule, like RodEdgeToElementEdge.
        /// </summary>
        public double RodExtensionLength =>
            double.TryParse(RodExtensionLengthDisplay, out var value)
            ? value
            : -1;



        public string AreaOfInfluenceDiameterDisplay
        {
            get => _areaOfInfluenceDiameterDisplay;
            set
            {
                _areaOfInfluenceDiameterDisplay = value;
                OnPropertyChanged();
                ComputeIsValidRule();
            }
        }

        public double AreaOfInfluenceDiameter =>
            double.TryParse(AreaOfInfluenceDiameterDisplay, out var value)
            ? value
            : -1;


        public bool ShowAreaOfInfluence
        {
            get => _showAreaOfInfluence;
            set
            {
                _showAreaOfInfluence = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Ordered list: errors first, then model warnings, then selection warnings. The Hanger ==
        /// null error must stay first because the warnings read rule.Hanger without a null check;
        /// ComputeIsValidRule's All, FirstOrDefault and Any stop at the first hit, so those lambdas
        /// run only once a hanger is set. A warning alone also makes IsValidRule false. An empty
        /// Services list would make the All-based warnings true, but that case is already caught by
        /// the services error earlier.
        /// </summary>
        [XmlIgnore]
        internal List<HangerWontPlaceCondition> NonPlacementConditions { get; set; } = new List<HangerWontPlaceCondition>
        {
            // HANGER RULE ERRORS 
            new WontPlace_Error { IsInvalid = x => x.Hanger == null, Message = "Please select a hanger." },
            new WontPlace_Error { IsInvalid = rule => !rule.AllServicesSelected && rule.BindableServices.Count == 0, Message="1 or more Services required for per rule." },
            new WontPlace_Error { IsInvalid = rule => !rule.AllMaterialsSelected && rule.BindableMaterials.Count == 0, Message="1 or more Materials required for per rule." },
            new WontPlace_Error { IsInvalid = rule => !rule.IsRack && rule.ElementInsulation == InsulationOptions.None, Message="Invalid Insulation selected."},
            new WontPlace_Error { IsInvalid = rule => rule.MinStraightLength == -1, Message="Invalid Stright Min Length."},
            new WontPlace_Error { IsInvalid = rule => !rule.IsRack && rule.MinRoundSize == -1, Message="Invalid Min Round Size."},
            new WontPlace_Error { IsInvalid = rule => !rule.IsRack && rule.MaxRoundSize == -1, Message="Invalid Max Round Size."},
            new WontPlace_Error { IsInvalid = rule => !rule.IsRack && rule.MinRectHeight == -1, Message="Invalid Min Rectangular / Oval Length."},
            new WontPlace_Error { IsInvalid = rule => !rule.IsRack && rule.MaxRectHeight == -1, Message="Invalid Max Rectangular / Oval Length."},
            new WontPlace_Error { IsInvalid = rule => !rule.IsRack && rule.MinRectWidth == -1, Message="Invalid Min Rectangular / Oval Width."},
            new WontPlace_Error { IsInvalid = rule => !rule.IsRack && rule.MaxRectWidth == -1, Message="Invalid Max Rectangular / Oval Width."},
            new WontPlace_Error { IsInvalid = rule => String.IsNullOrEmpty(rule.HangerRod), Message="Invalid Hanger Rod."},
            new WontPlace_Error { IsInvalid = rule => rule.RodExtensionLength == -1, Message="Invalid Rod Extension Length."},
            new WontPlace_Error { IsInvalid = rule => rule.RodEdgeToElementEdge == -1, Message="Invalid Rod Edge to Element Edge."},
            new WontPlace_Error { IsInvalid = rule => rule.RodCenterToBearerEnd == -1, Message="Invalid Rod Center to Bearer End."},
            new WontPlace_Error { IsInvalid = rule => rule.RoundBearerLength && rule.BearerLengthRounding == -1, Message="Invalid Bearer Length Rounding."},
            new WontPlace_Error { IsInvalid = rule => rule.HasOffsetFromEnds && rule.OffsetFromEnds == -1, Message="Invalid Offset from Ends."},
            new WontPlace_Error { IsInvalid = rule => rule.DistributeHangersEvenly && !(rule.NumberOfHangers > 0), Message="Distribute Hangers Evenly >> Number of Hangers must be 1 or greater."},
            new WontPlace_Error { IsInvalid = rule => !rule.DistributeHangersEvenly && rule.HangerSpacing == -1, Message="Invalid Hanger Spacing."},
            new WontPlace_Error { IsInvalid = rule => rule.AddAttachment && rule.AreaOfInfluenceDiameter == -1, Message="Invalid Area of Influence Diameter."},

            // AIP MODEL WARING MESSAGES 
            new WontPlace_Warn { IsInvalid = rule => rule.UnfoundHangers.Contains(rule.Hanger.HangerName), Message="Rule not applicable for current MODEL: No matching hangers."},
            new WontPlace_Warn { IsInvalid = rule => !rule.AllServicesSelected && rule.Services.All(y => !rule.Hanger.AvailableServices.Contains(y)), Message="The selected hanger does not exist for any of the selected services."},
            new WontPlace_Warn { IsInvalid = rule => !rule.AllServicesSelected && rule.Services.All(x => rule.UnfoundServices.Contains(x)), Message="Rule not applicable for current MODEL: No matching services."},
            new WontPlace_Warn { IsInvalid = rule => !rule.AllMaterialsSelected && rule.Materials.All(x => rule.UnfoundMaterials.Contains(x)), Message="Rule not applicable for current MODEL: No matching materials."},
            new WontPlace_Warn { IsInvalid = rule => rule.UnfoundHangerRods.Contains(rule.HangerRod), Message="Rule not applicable for current MODEL: No matching hanger rods."},

            // USER SELECTION BASED WARNING MESSAGES 
            new WontPlace_Warn { IsInvalid = rule => !rule.SelectedHangers.Contains(rule.Hanger), Message="Rule not applicable for current SELECTION: No matching hangers."},
            new WontPlace_Warn { IsInvalid = rule => !rule.AllServicesSelected && rule.Services.All(x => !rule.SelectedServices.Contains(x)), Message="Rule not applicable for current SELECTION: No matching services."},
            new WontPlace_Warn { IsInvalid = rule => !rule.AllMaterialsSelected && rule.Materials.All(x => !rule.SelectedMaterials.Contains(x)), Message="Rule not applicable for current SELECTION: No matching materials."},
        };


        /// <summary>
        /// The unfound and selected lists below are plain auto-properties, so assigning them does
        /// not revalidate; call ComputeIsValidRule after updating them. With Services ["A","B"],
        /// UnfoundServices ["A"] gives no warning and ["A","B"] gives one, because the warning
        /// needs every selected service to be unfound.
        /// </summary>
        [XmlIgnore]
        public List<string> UnfoundServices { get; set; } = new List<string>();

        /// <summary>
        /// The selection warning fires only when no rule service appears here: Services ["A","B"]
        /// with SelectedServices ["B"] passes, while an empty SelectedServices warns, unless
        /// AllServicesSelected is set.
        /// </summary>
        [XmlIgnore]
        public List<string> SelectedServices { get; set; } = new List<string>();

        [XmlIgnore]
        public List<string> UnfoundMaterials { get; set; } = new List<string>();

        [XmlIgnore]
        public List<string> SelectedMaterials { get; set; } = new List<string>();

        /// <summary>
        /// Compared with the HangerRod text; UnfoundHangers below is compared with
        /// Hanger.HangerName.
        /// </summary>
        [XmlIgnore]
        public List<string> UnfoundHangerRods { get; set; } = new List<string>();

        [XmlIgnore]
        public List<string> UnfoundHangers { get; set; } = new List<string>();

        /// <summary>
        /// Matched against Hanger with List.Contains, so it depends on the element type's equality;
        /// an empty list gives the selection warning for any rule that has a hanger.
        /// </summary>
        [XmlIgnore]
        public List<Views.HangerServicesView> SelectedHangers { get; set; } = new List<Views.HangerServicesView>();



        private List<object> _bindableServices = new List<object>();
        private List<object> _bindableMaterials = new List<object>();
        /// <summary>
        /// The default texts all parse, so a new rule passes the numeric checks, yet it still
        /// starts invalid: Hanger and HangerRod are null and BindableServices is empty.
        /// </summary>
        private InsulationOptions _elementInsulation = InsulationOptions.Both;
        private string _minStraightLengthDisplay = "1.0";
        private string _minRoundSizeDisplay = "0.25";
        private string _maxRoundSizeDisplay = "48";
        private string _minRectHeightDisplay = "0.25";
        private string _maxRectHeightDisplay = "48";
        private string _minRectWidthDisplay = "0.25";
        private string _maxRectWidthDisplay = "48";
        private string _prefix = "H-";
        private string _suffixNumber = "1";
        private string _rodExtensionLengthDisplay = "1.0";
        private string _rodEdgeToElementEdgeDisplay = "1.0";
        private string _rodCenterToBearerEndDisplay = "1.0";
        private string _bearerLengthRoundingDisplay = "1.0";
        public string _offsetFromEndsDisplay = "1.0";
        private string _hangerSpacingDisplay = "8.0";
        private bool _addAttachment = true;
        private string _areaOfInfluenceDiameterDisplay = "3.0"; 


        /// <summary>
        /// Nothing here calls ComputeIsValidRule, so IsValidRule stays false and Status null until
        /// a setter runs or the method is called.
        /// </summary>
        public HangerPlacementRule()
        {

        }



        /// <summary>
        /// The lists are copied with ToList, so adding or removing items on the copy leaves the
        /// source alone while the items are shared. Each setter revalidates the half-filled copy;
        /// the context lists come first so those passes see them, and IsRack follows Hanger so a
        /// non-bearer reset cannot overwrite the copied value. IsSelected and IsBeingEdited are not
        /// copied.
        /// </summary>
        public HangerPlacementRule Clone()
        {
            return new HangerPlacementRule
            {
                UnfoundServices = UnfoundServices.ToList(),
                SelectedServices = SelectedServices.ToList(),
                UnfoundMaterials = UnfoundMaterials.ToList(),
                SelectedMaterials = SelectedMaterials.ToList(),
                UnfoundHangerRods = UnfoundHangerRods.ToList(),
                UnfoundHangers = UnfoundHangers.ToList(),
                SelectedHangers = SelectedHangers.ToList(),

                RuleName = RuleName,
                Hanger = Hanger?.Clone(),
                IsRack = IsRack,

                AllServicesSelected = AllServicesSelected,
                BindableServices = BindableServices.ToList(),

                AllMaterialsSelected = AllMaterialsSelected,
                BindableMaterials = BindableMaterials.ToList(),

                ElementInsulation = ElementInsulation,
                MinStraightLengthDisplay = MinStraightLengthDisplay,
                MinRoundSizeDisplay = MinRoundSizeDisplay,
                MaxRoundSizeDisplay = MaxRoundSizeDisplay,
                MinRectHeightDisplay = MinRectHeightDisplay,
                MaxRectHeightDisplay = MaxRectHeightDisplay,
                MinRectWidthDisplay = MinRectWidthDisplay,
                MaxRectWidthDisplay = MaxRectWidthDisplay,
                HangerRod = HangerRod,
                HangerRodId = HangerRodId,
                Prefix = Prefix,
                SuffixNumber = SuffixNumber,
                AttachRodsToStructure = AttachRodsToStructure,
                RodEdgeToElementEdgeDisplay = RodEdgeToElementEdgeDisplay,
                RodCenterToBearerEndDisplay = RodCenterToBearerEndDisplay,
                RoundBearerLength = RoundBearerLength,
                BearerLengthRoundingDisplay = BearerLengthRoundingDisplay,

                HasOffsetFromEnds = HasOffsetFromEnds,
                OffsetFromEndsDisplay = OffsetFromEndsDisplay,
                DistributeHangersEvenly = DistributeHangersEvenly,
                NumberOfHangersDisplay = NumberOfHangersDisplay,
                HangerSpacingDisplay = HangerSpacingDisplay,
                AddAttachment = AddAttachment,
                AttachmentDescription = AttachmentDescription,
                RodExtensionLengthDisplay = RodExtensionLengthDisplay,
                AreaOfInfluenceDiameterDisplay = AreaOfInfluenceDiameterDisplay,
                ShowAreaOfInfluence = ShowAreaOfInfluence,
            };
        }


        /// <summary>
        /// Excluded from XML only; unlike the status properties below it carries no JsonIgnore.
        /// </summary>
        [XmlIgnore]
        public bool IsBeingEdited
        {
            get => _isBeingEdited;
            set
            {
                _isBeingEdited = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Display-only text: Services ["A","B"] becomes "A,\nB", one per line.
        /// </summary>
        [XmlIgnore]
        public string RackHangersYesNo => IsRack ? "Yes" : "No";
        [XmlIgnore]
        public string SelectedServicesString => string.Join(",\n", Services ?? new List<string>());
        [XmlIgnore]
        public string SelectedMaterialsString => string.Join(",\n", Materials ?? new List<string>());

        /// <summary>
        /// This and the next three properties are excluded from both JSON and XML and are only ever
        /// written by ComputeIsValidRule, so a loaded rule shows them once a setter runs or the
        /// method is called.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool IsValidRule
        {
            get => _isValidRule;
            set
            {
                _isValidRule = value;
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public double WarningBoxHeight
        {
            get => _warningBoxHeight;
            set
            {
                _warningBoxHeight = value;
                OnPropertyChanged();
            }
        }


        [JsonIgnore]
        [XmlIgnore]
        public Brush StatusBrush
        {
            get => _statusBrush;
            set
            {
                _statusBrush = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Given a hanger and valid services, leaving DistributeHangersEvenly off with spacing text
        /// "abc" yields IsValidRule false, height 22, Status "Invalid Hanger Spacing." and a red
        /// brush; if only a selection warning fires, the brush is goldenrod. IsValidRule is set
        /// first because the next two lines read it, and the conditions are evaluated again in each
        /// pass.
        /// </summary>
        public void ComputeIsValidRule()
        {
            IsValidRule = NonPlacementConditions.All(x => !x.IsInvalid(this));
            // Collapses the warning box to zero height when valid; otherwise gives it a fixed 22.
            WarningBoxHeight = IsValidRule ? 0 : 22;
            // Shows the message of the first failing condition in list order; "Unknown Error"
            // appears only if that condition's Message is null.
            Status = !IsValidRule
                ? NonPlacementConditions.Where(x => x.IsInvalid(this)).Select(x => x.Message).FirstOrDefault() ?? "Unknown Error"
                : "";

            // Errors outrank warnings for the colour, and the warning pass runs only when no error
            // fires, which also keeps the Hanger-dereferencing warnings away from a null Hanger.
            StatusBrush = NonPlacementConditions.OfType<WontPlace_Error>().Any(x => x.IsInvalid(this))
                          ? Brushes.Red
                          : NonPlacementConditions.OfType<WontPlace_Warn>().Any(x => x.IsInvalid(this))
                            ? Brushes.Goldenrod
                            : Brushes.Black;
        }



        /// <summary>
        /// IsInvalid returns true when the condition applies to the rule, and Message becomes
        /// Status when it is the first one that applies.
        /// </summary>
        internal class HangerWontPlaceCondition
        {
            public Func<HangerPlacementRule, bool> IsInvalid;
            public string Message;
        }

        /// <summary>
        /// Neither subclass adds members; only the type matters, since OfType uses it to choose red
        /// for errors and goldenrod for warnings.
        /// </summary>
        internal class WontPlace_Error: HangerWontPlaceCondition
        {

        }

        internal class WontPlace_Warn: HangerWontPlaceCondition
        {

        }




    }
}
