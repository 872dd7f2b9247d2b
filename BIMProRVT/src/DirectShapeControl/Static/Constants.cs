/*
 * Collects the fixed strings and numbers shared by the hanger code, in nested static classes
 * grouped by topic: UI captions and messages, file and storage names, transaction names, naming
 * patterns, and geometric sizes and ratios. The classes hold no mutable state. The only logic is a
 * few values derived from others, such as INSIDE_WIDTH from channel width and wall thickness,
 * INVALID_GUID from Guid.Empty, and lengths built through BradeLia.Maths.Units when their class is
 * first used. Members declared const are copied into calling code at compile time, while static
 * readonly members are read at run time. That difference matters when changing a value that
 * another assembly reads.
 */
using System;

namespace DirectShapeControl.Static
{
    public static class Constants
    {
        /// <summary>
        /// AUTO and None are static readonly rather than const, so they are compared at run time
        /// and cannot be used as case labels in a switch.
        /// </summary>
        internal static readonly string AUTO = "Auto";

        internal static readonly string None = "None";

        /// <summary>
        /// Built from Guid.Empty when the type initializes; it must be static readonly because a
        /// const may not call a method such as ToString.
        /// </summary>
        public static readonly string INVALID_GUID = Guid.Empty.ToString();

        /// <summary>
        /// As a public const, this text is compiled into any other assembly that reads it, so a
        /// change reaches those callers only after they are rebuilt.
        /// </summary>
        public const string BRADELIA_HANGERS_VERSION = "0.0.16";

        public static readonly int HARDWARE_QUANTITY_PER_CONNECTION = 2;

        /// <summary>
        /// VARIES_VALUE, AUTO_VALUE and INVALID_VALUE are -3, -2 and -1. All are negative and all
        /// differ, so an equality test picks out exactly one of them.
        /// </summary>
        public static readonly int VARIES_VALUE = -3;

        public static readonly int AUTO_VALUE = -2;

        public static readonly int INVALID_VALUE = -1;

        public static readonly string DIFFERENT_VALUES = "<varies>";

        public static readonly string MULTILEVEL = "Multilevel";

        #region UI

        public static class UI
        {
            /// <summary>
            /// Each id is braced GUID text in a form Guid.Parse accepts, and the three ids in this
            /// class all differ from one another.
            /// </summary>
            public static readonly string HANGER_MANAGER_ID = "{63F50492-561D-4993-B55E-17FAB3F211F9}";

            public static readonly string DOCKABLE_HEALTH_CHECK_ID = "{4901511C-C04B-46F9-9FB1-2263A9AE3708}";

            public static readonly string DOCKABLE_ID = "{59077E07-2D89-4E25-946B-E0C963978EF6}";

            internal static readonly string HANGER_MANAGER_PANE_TITLE = "Hanger Manager";

            internal static readonly string HEALTH_CHECK_PANE_TITLE = "Hanger Health Check";

            internal static readonly string PANE_TITLE = "BRADELIA Properties";

            internal static readonly string NONE_AUTO_DETECTED_RULE = "No valid rules found";

            /// <summary>
            /// Pattern for string.Format: a rule named Main gives Rule "Main" already exists., with
            /// the escaped quotes ending up around the name.
            /// </summary>
            internal static readonly string DUPLICATE_RULE_MESSAGE = "Rule \"{0}\" already exists.";

            internal static readonly string FIX_HANGERS_COMPLETED = "The \"Fix Hangers\" action has been completed.";

            internal static readonly string FIX_HANGERS_COMPLETED_RESULTS = "The \"Fix Hangers\" action has been completed with the results:";

            internal static readonly string DALRONO_POPUP_TITLE = "DALRONO BRADELIA";

            internal static readonly string ERROR_TITLE = "Error";

            internal static readonly string WARNING_TITLE = "Warning";

            internal static readonly string INFO_TITLE = "Information";

            internal static readonly string CONFIRMATION_TITLE = "Confirmation";

            internal static readonly string DUCT_ASSIGN_WARNING_TITLE = "Multiple Duct Runs Not Supported";

            internal static readonly string DUCT_ASSIGN_WARNING_MESSAGE = "You are attempting to add an additional run of Duct onto an existing trapeze run. The current version of the software only supports a single run of conduits per trapeze run.";

            internal static readonly string OK_TEXT = "OK";

            internal static readonly string NO_VALID_GALRINIX_PRIMARY_MESSAGE = "No valid GalriNix selected.";

            internal static readonly string NO_VALID_GALRINIX_SECONDARY_MESSAGE = "Please select valid elements to place hangers.";

            internal static readonly string TYPE_CAN_NOT_BE_CHANGED_HERE_PRIMARY_MESSAGE = "Hanger type cannot be changed here.";

            internal static readonly string TYPE_CAN_NOT_BE_CHANGED_HERE_SECONDARY_MESSAGE = "Please use the Hanger Properties panel to change the Hanger type.";

            internal static readonly string UPDATE_VERSION_INFO = "All hangers will be updated. If the version of the hangers is not up to date, it will also be updated. Canceling this operation can break some snapping logic.";

            internal static readonly string UPDATE_ERROR_TITLE = "Update Hangers Failed – All Changes Reverted";

            internal static readonly string UPDATE_ERROR_MESSAGE = "The update could not be completed due to a system error. All hanger changes have been reverted.";

            internal static readonly string ROLLBACK_ERROR_MESSAGE = "Rollback hangers failed. Please do not save changes.";

            internal const string DocumentSwitchedMessage = "The active document switched. Re-scan to update hanger list.";

            internal const string DocumentChangedMessage = "Hanger changes detected. Re-scan to update hanger list.";

            internal const string HangerRulesSavedMessage = "Hanger rules have been successfully saved";

            /// <summary>
            /// Both saved-message durations are 2d, written as double literals so no conversion is
            /// needed where a double is expected.
            /// </summary>
            internal const double HangerRulesSavedMessageDuration = 2d;

            internal const string HangerSettingsSavedMessage = "Hanger settings have been successfully saved";

            internal const double HangerSettingsSavedMessageDuration = 2d;

            internal static readonly string DISSOCIATE_LAST_MEP_CONFIRMATION = "Attempting to dissociate the last MEP from a group of hangers. All hangers associated with this MEP will be removed. Are you sure?";

            /// <summary>
            /// PICK_GALRINIX_TO_FIX_SNAPPING_TEXT ends with the same Ctrl sentence, so a change of
            /// wording has to be made in both.
            /// </summary>
            internal static readonly string EDIT_HANGER_SPACING_TEXT = "Select Element(s) containing existing hangers. Hold down Ctrl to automatically select elements along a run";

            internal static readonly string ATTACH_GALRINIX_TO_TIER_TEXT = "Select Tier to attach Pipes/Conduits on Both Sides.";

            internal static readonly string PICK_GALRINIX_TO_FIX_SNAPPING_TEXT = "Select MEP(s) to snap hangers. Hold down Ctrl to automatically select elements along a run";

            internal const string HangersRulesSaveFuncionalityTitle = "Save Hangers Rules";

            internal const string HangersRulesExportFuncionalityTitle = "Export Hangers Rules";

            internal const string HangersRulesImportFuncionalityTitle = "Import Hangers Rules";

            /// <summary>
            /// The rule-name messages below come in primary and secondary pairs. Several secondary
            /// texts contain a \n, which starts the bracketed note on its own line when shown as
            /// multi-line text.
            /// </summary>
            internal const string HangersRulesGeneralFirstPrimaryMessage = "Some of the rules do not have name.";

            internal const string HangersRulesSaveFuncionalitySecondPrimaryMessage = "Rules without name cannot be saved.";

            internal const string HangersRulesGeneralSecondaryMessage = "Please rename all rules and try again.";

            internal const string HangersRulesSaveFuncionalitySecondaryMessage = "Continue saving?\n(Rules without name will not be saved)";

            internal const string HangersRulesCloseFuncionalitySecondaryMessage = "Continue closing?\n(Rules without name will not be saved)";

            internal const string HangersRulesImportFuncionalityPrimaryMessage = "Rules without a name cannot be imported.";

            internal const string HangersRulesImportFuncionalityFirstSecondaryMessage = "Continue importing? (Rules without name will not be imported)";

            internal const string HangersRulesImportFuncionalitySecondSecondaryMessage = "Please select another file and try again";

            internal const string HangersRulesExportFuncionalityPrimaryMessage = "Rules without name cannot be exported.";

            internal const string HangersRulesExportFuncionalitySecondaryMessage = "Continue exporting? (Rules without name will not be exporting)";

            internal const string HangerRulesSelectedDeletePrimaryMessage = "Are you sure you want to delete the selected hanger rules?";

            internal const string HangersRulesCountValidationPrimaryMessage = "You have removed all existing rules";

            internal const string HangersRulesCountValidationSecondPrimaryMessage = "Continue saving?\n(After saving, the rules will be lost)";

            internal const string HangersRulesDuplicateValidationSecondaryMessage = "Please rename the rules with identical names and try again";

            internal const string HangersRulesDuplicateValidationPrimaryMessage = "Duplicate names issue";

            public class OptionBarMsg
            {
                internal static readonly string SelectElementDefaultMsg = "Select element";

                internal static readonly string SelectBeamSideMSg = "Select the side on the beam to which the clamp is to be attached.";

                internal static readonly string SelectDimensionsPointMsg = "Select a point to place the dimensions";

                internal static readonly string SelectPerpendicularElementsMsg = "Select perpendicular elements";

                internal static readonly string SelectFirstHangerAttachHangerToHanger = "Select the hanger to be attached to another hanger";

                internal static readonly string SelectSecondHangerAttachHangerToHanger = "Select the target trapeze hanger";

                internal static readonly string SelectFirstHangerAttachRodsToRods = "Select a hanger whose rod needs to be attached to another rod";

                internal static readonly string SelectSecondHangerAttachRodsToRods = "Select the target hanger to which the rod of the first hanger will be attached";

                internal static readonly string SELECT_PIPES_WITH_HANGERS = "Select the pipes with hangers you want to align.";

                internal static readonly string SELECT_REFERENCE_PIPE_WITH_HANGERS = "Select reference pipe with hangers.";
            }

            #region Hanger rules

            public static class Rules
            {
                public static readonly string DEFAULT_NAME = "New Hanger Placement Rule";
            }

            #endregion

            public class Properties
            {
                /// <summary>
                /// Pattern for string.Format: string.Format(TIER_NUMBER, 2) gives "Tier #2".
                /// </summary>
                public static readonly string TIER_NUMBER = "Tier #{0}";

                public static readonly string ELEVATION = "Elevation (Bot | Top)";
            }

        }
        #endregion

        #region Names

        public static class Names
        {
            public static readonly string ALIGNED_ELEMENTS_PROPERTIES = "alignedToDsProperties";

            public static readonly string DIRECT_SHAPE_PROPERTIES_GROUP = "Test group";

            public static readonly string ALIGNMENT_PROPERTIES_GROUP = "Test alignment group";

            /// <summary>
            /// These file names carry no directory, so the folder they end up in is decided
            /// wherever they are combined into a full path.
            /// </summary>
            public static readonly string SHARED_FILE = "sharedHangers.txt";

            public static readonly string PLACEMENT_RULE_FILE = "placement_settings.json";

            public static readonly string PLACEMENT_SETTINGS_FILE = "place_hangers_settings.json";

            public static readonly string GLOBAL_HANGER_SETTINGS_FILE = "global_hanger_settings.json";
        }
        #endregion

        #region Tags
        public static class Tags
        {
            public static readonly string ROD_1 = "Hanger rod 1";

            public static readonly string ROD_TOP_1 = "Hanger rod top face 1";

            public static readonly string TRAPEZE = "Hanger trapeze";
        }
        #endregion

        #region Transactions

        internal static class Transactions
        {
            /// <summary>
            /// UPDATE_STORAGE_TRANSACTION is the only const in this class; the other names are
            /// static readonly.
            /// </summary>
            internal const string UPDATE_STORAGE_TRANSACTION = "Update BradeLia Storage.";

            internal static readonly string TYPE_CREATION_TRANSACTION = "create hanger type";

            internal static readonly string CREATION_TRANSACTION = "create hanger";

            internal static readonly string UPDATE_TRANSACTION = "update hanger";

            internal static readonly string UPDATE_TRAPEZE_TRANSACTION = "update hanger";

            internal static readonly string PARAMS_CREATION = "create custom shared params";

            internal static readonly string SET_PARAMETERS_VALUES = "Apply Hanger Settings";

            internal static readonly string ELEMENT_ALIGNMENT = "create hanger geometry alignment";

            internal static readonly string ALIGN_HANGERS = "Align Single Hangers";

            internal static readonly string DIRECT_SHAPE_HANGER_CREATION = "create and place hangers";

            internal static readonly string DIRECT_SHAPE_HANGER_ASSIGNMENT = "assign hangers to GalriNix";

            internal static readonly string DIRECT_SHAPE_HANGER_UNASSIGNMENT = "unassign hangers to GalriNix";

            internal static readonly string DIRECT_SHAPE_HANGER_DISTRIBUTION_UPDATE = "Update Hanger Spacing";

            internal static readonly string CONNECTION_CREATION = "create connection for automatic GalriNix fix";

            internal static readonly string CONNECTION_CREATION_GROUP = "Automatic GalriNix fix";

            internal static readonly string PICK_POINT_TO_DIRECT_HANGER_PLACEMENT = "Pick placement direction point";

            internal static readonly string EDIT_SPACING_COMMAND = "Edit Hanger Spacing";

            internal static readonly string FIX_SNAPPING = "Fix BRADELIA hangers snapping.";

            internal static readonly string FIX_HANGERS = "Fix BRADELIA hangers";

            internal static readonly string CREATE_ANCHOR_STYLE_TRANSACTION = "Create BradeLia anchor style";

            internal static readonly string CREATE_ANCHOR_MATERIAL_TRANSACTION = "Create BradeLia anchor material";

            internal static readonly string CREATE_PLACEMENT_RULES_STORAGE_TRANSACTION = "Placement rules storage creation";

            internal static readonly string UPDATE_PLACEMENT_RULES_STORAGE_TRANSACTION = "Placement rules storage update";

            internal static readonly string CREATE_PLACEMENT_RULES_STORAGE_ELEMENT_TRANSACTION = "Placement Rules storage element creation";

            internal static readonly string DELETE_PLACEMENT_RULES_STORAGE_TRANSACTION = "Placement rules storage deleting";

            internal static readonly string REFRESH_PLACEMENT_RULES_STORAGE_SCHEMA_TRANSACTION = "Placement rules storage schema refresh";

            internal static readonly string UPDATE_HANGERS_NAMING_STORAGE_TRANSACTION = "Hangers naming storage update";

            internal static readonly string UPDATE_ROUNDING_STORAGE_TRANSACTION = "Rounding storage update";

            internal static readonly string ATTACH_GALRINIX_ON_BOTH_SIDES_TRANSACTION = "Attach Pipes/Conduits on Both Sides";

            internal static readonly string MULTI_TRADE_PLACE_HANGER = "Multi-Trade Place Hanger";

            internal static readonly string QUICK_PLACE_HANGER = "Quick Place Hanger";

            internal static readonly string QUICK_PLACE_HANGERS = "Quick Place Hangers";

            internal static readonly string MoveHangerByAttachToBeam = "Move Hanger/Element for clamp connection";

            internal static readonly string MoveHangerByAttachToHanger = "Move Hanger to connect to the hanger";

            internal static readonly string UpdateHangerProperties = "Update hanger properties";

            internal static readonly string ConnectRodsToRods = "Connect Rods To Rods";

            internal static readonly string AttachHangerToHanger = "Attach Hanger To Hanger";

            /// <summary>
            /// An array exposed as IEnumerable&lt;string&gt;, so checking a name against it goes
            /// through enumeration such as LINQ Contains. That uses the default case-sensitive
            /// ordinal string equality, so "drag" would not match "Drag".
            /// </summary>
            internal static readonly System.Collections.Generic.IEnumerable<string> MOVE_TRANSACTIONS = new string[]
            {
                "Drag",
                "Move",
                "Align",
                "Rotate"
            };
        }
        #endregion

        #region Anchors

        /// <summary>
        /// Holds only material and style names. Anchor sizes live in the separate Geometry.Anchors
        /// class, so code outside must qualify which Anchors it means.
        /// </summary>
        internal static class Anchors
        {
            /// <summary>
            /// {0} receives a colour name from ColorCodes, so GREEN gives
            /// "BradeLia_Anchor_Material_Green".
            /// </summary>
            internal static readonly string ANCHOR_MATERIAL_NAME = "BradeLia_Anchor_Material_{0}";

            /// <summary>
            /// Uses the same colour slot as ANCHOR_MATERIAL_NAME: formatting with ColorCodes.RED
            /// gives "BradeLia_Anchor_Style_Red".
            /// </summary>
            internal static readonly string ANCHOR_STYLE_NAME = "BradeLia_Anchor_Style_{0}";

            /// <summary>
            /// Ten colour names, in the capitalized form that is inserted into the material and
            /// style name patterns.
            /// </summary>
            internal static class ColorCodes
            {
                internal static readonly string BROWN = "Brown";

                internal static readonly string GREEN = "Green";

                internal static readonly string YELLOW = "Yellow";

                internal static readonly string RED = "Red";

                internal static readonly string PURPLE = "Purple";

                internal static readonly string AQUA = "Aqua";

                internal static readonly string GRAY = "Gray";

                internal static readonly string ORANGE = "Orange";

                internal static readonly string BLACK = "Black";

                internal static readonly string WHITE = "White";
            }
        }
        #endregion

        #region Rods
        internal static class Rods
        {
            /// <summary>
            /// With 3 this gives "Rod #3"; Wires.NAME_PATTERN follows the same form and gives "Wire
            /// #3".
            /// </summary>
            internal static readonly string NAME_PATTERN = "Rod #{0}";
        }
        #endregion

        #region Wires
        internal static class Wires
        {
            internal static readonly string NAME_PATTERN = "Wire #{0}";
        }
        #endregion

        #region Geometry
        internal static class Geometry
        {
            internal const int CoordArrayLength = 3;

            internal static readonly double INSULATION_INSERT_LENGTH = 1d;

            internal static readonly double EDGE_THICKNESS = 0.03;

            internal static readonly double TIER_STEP = 1;

            internal static readonly double PIPE_LINE_LENGTH = 3;

            internal static readonly double PLANE_BUILDER_STEP = 5;

            internal static readonly double ROD_DUCT_DISTANCE = 0.05;

            /// <summary>
            /// E is 10^-6, matching E_DIGIT of 6. Rounding to six decimals moves a value by at most
            /// half of E, so a tolerance of E absorbs that rounding.
            /// </summary>
            internal static readonly double E = 0.000001;

            /// <summary>
            /// SNAPPING_E is two hundred times E, a looser tolerance.
            /// </summary>
            internal static readonly double SNAPPING_E = 0.0002;

            internal static readonly double DEFAULT_OFFSET_TOLERANCE = 0.0001d;

            internal static readonly double DEFAULT_ANGLE_TOLERANCE = 0.0001d;

            internal static readonly int E_DIGIT = 6;

            /// <summary>
            /// 1d / 384d keeps the division in double and gives about 0.0026042, the same value as
            /// Strap.MIN_DISTANCE_BETWEEN_HALVES.
            /// </summary>
            internal static readonly double TRAPEZE_HANGER_UPDATE_TOLERANCE = 1d / 384d;

            internal static readonly double SLOPE_PRECISION = 0.00001;

            /// <summary>
            /// ZERO_SLOPE_PRECISION, 0.0002, is twenty times SLOPE_PRECISION.
            /// </summary>
            internal static readonly double ZERO_SLOPE_PRECISION = 0.0002;

            /// <summary>
            /// Math.PI / 3 radians, which is 60 degrees.
            /// </summary>
            internal static readonly double SLOPE_LIMIT = Math.PI / 3;

            internal static readonly double REVIT_MAX_DISTANCE = 52800;

            #region Anchors
            internal static class Anchors
            {
                internal static readonly double ANCHOR_MATERIAL_THICKNESS = 0.002;

                internal static readonly double ANCHOR_STOPPER_THICKNESS = 0.001;

                internal static readonly double ANCHOR_BASE_HEIGHT = 0.15;

                internal static readonly double ANCHOR_SCREW_HEIGHT = 0.1;
            }
            #endregion

            #region Clevis
            internal static class Clevis
            {
                internal static readonly double BOLT_SCALE = 1.5;

                internal static readonly double MAX_SNAP_DISTANCE = 0.05;
            }
            #endregion

            #region Trapeze
            internal static class Trapeze
            {
                /// <summary>
                /// 1.625 / 12 is a constant double expression worked out at compile time, about
                /// 0.1354167. DEFAULT_CHANNEL_WIDTH and DEFAULT_CHANNEL_DEPTH take this same value.
                /// </summary>
                public const double TIER_SIZE = 1.625 / 12;

                /// <summary>
                /// 0.064 of TIER_SIZE: about 0.1354167 × 0.064 = 0.0086667.
                /// </summary>
                internal static readonly double TIER_MATERIAL_THICKNESS = TIER_SIZE * 0.064;

                public const double DEFAULT_CHANNEL_WIDTH = TIER_SIZE;

                public const double DEFAULT_CHANNEL_DEPTH = TIER_SIZE;

                /// <summary>
                /// KINK_WIDTH, KINK_HEIGHT and KINK_DISTANCE work out to 0.03125, 0.0234375 and
                /// about 0.0729167.
                /// </summary>
                internal static readonly double KINK_WIDTH = 0.375 / 12;

                internal static readonly double KINK_HEIGHT = 0.28125 / 12;

                internal static readonly double KINK_DISTANCE = 0.875 / 12;

                public const double DEFAULT_TRAPEZE_WIDTH = 2;

                /// <summary>
                /// Channel width less one wall on each side: 0.1354167 − 2 × 0.0086667 ≈ 0.1180833.
                /// Static field initializers run in textual order, so TIER_MATERIAL_THICKNESS,
                /// declared above, is already set when this is computed.
                /// </summary>
                internal static readonly double INSIDE_WIDTH = DEFAULT_CHANNEL_WIDTH - (2 * TIER_MATERIAL_THICKNESS);
            }
            #endregion

            #region PipeRoller
            internal static class PipeRoller
            {
                /// <summary>
                /// 0.70710678118 is √2/2, the same literal as Angles.COS_45_DEGREES and
                /// SIN_45_DEGREES, so the cosine and sine here are the same number.
                /// </summary>
                public const double HALF_ROLLER_ARC_ANGLE_COS = 0.70710678118;

                public const double HALF_ROLLER_ARC_ANGLE_SIN = 0.70710678118;

                /// <summary>
                /// Parsed from foot-and-inch text by BradeLia.Maths.Units.Length when the class is
                /// first used. If that constructor throws, the error surfaces as a
                /// TypeInitializationException and the class stays unusable for the rest of the
                /// process.
                /// </summary>
                public static readonly BradeLia.Maths.Units.Length DEFAULT_MATERIAL_THICKNESS = new BradeLia.Maths.Units.Length("0' 3/16\"",
                    BradeLia.Maths.Units.LengthUnits.FractionalFootInches);
            }
            #endregion

            #region CableStrap
            internal static class CableStrap
            {
                public static readonly double DEFAULT_WIRE_JOIN_LOOP_DIAMETER = 0.5 / 12;

                public static readonly double WIRE_LOOP_EXTENSION = 0.5 / 12;

                public static readonly double JOINT_CYLINDER_HEIGHT = 0.03;

                public static readonly double OFFSET_BETWEEN_WIRES = 0.001;

                public static readonly double TAIL_SIDE_PART_LENGTH = 0.02;

                public static readonly double TOUGHLOCK_VERTICAL_OFFSET = 0.3;

                /// <summary>
                /// Sum of the three fields above it: 0.5/12 + 0.5/12 + 0.03 ≈ 0.1133333. All three
                /// are declared earlier in the class, so their initializers have already run when
                /// the sum is taken.
                /// </summary>
                public static readonly double TOTAL_DEFAULT_WIRE_LOOP_HEIGHT = DEFAULT_WIRE_JOIN_LOOP_DIAMETER
                    + WIRE_LOOP_EXTENSION + JOINT_CYLINDER_HEIGHT;
            }
            #endregion

            #region Angles
            internal static class Angles
            {
                /// <summary>
                /// π/18 and π/4 radians are 10 and 45 degrees. HALF_PI below can be const because
                /// Math.PI is itself a const.
                /// </summary>
                internal static readonly double TEN_DEGREES = Math.PI / 18;

                internal static readonly double FORTY_FIVE_DEGREES = Math.PI / 4;

                public const double HALF_PI = Math.PI / 2;

                /// <summary>
                /// These sines and cosines are literals rather than Math.Cos or Math.Sin calls
                /// because a const may not call methods. 0.70710678118 and 0.86602540378 are √2/2
                /// and √3/2 to eleven decimals.
                /// </summary>
                public const double COS_45_DEGREES = 0.70710678118;

                public const double SIN_45_DEGREES = 0.70710678118;

                public const double COS_30_DEGREES = 0.86602540378;

                public const double SIN_30_DEGREES = 0.5;
            }
            #endregion

            #region Band
            internal static class Band
            {
                /// <summary>
                /// StainlessSteel 16 gauge 0.0625/12 feet
                /// </summary>
                public const double STAINLESS_STEEL_16_GAUGE = 0.0625 / 12;

                public const double TOP_EXT_OFFSET_FACTOR = 0.3;
            }
            #endregion

            #region CableSquareLock

            internal static class CableSquareLock
            {
                /// <summary>
                /// Every ratio here divides by a double literal such as 25.0; with both operands
                /// int, 21/25 would be integer division and give 0. The values are 0.84, 0.6, 0.24,
                /// 0.82, 0.22 and 0.61.
                /// </summary>
                public const double BETWEEN_FASTENER_HOLES_TO_BODY_WIDTH = 21/25.0;

                public const double FASTENER_HEIGHT_TO_FULL_HEIGHT = 15 / 25.0;

                public const double SADDLE_HEIGHT_TO_FULL_HEIGHT = 6 / 25.0;

                public const double SADDLE_LENGTH_TO_FULL_LENGTH = 41 / 50.0;

                public const double SADDLE_STRAIGHT_PART_HEIGHT_TO_SADDLE_HEIGHT = 11 / 50.0;

                public const double SADDLE_SLOPE_WIDTH_TO_SADDLE_WIDTH = 61 / 100.0;
            }

            #endregion

            #region CableUnistrut

            internal static class CableUnistrut
            {
                public const double STRUTLOCK_MAIN_HEIGHT_RATIO = 0.65;

                public const double NUT_HEIGHT_RATIO = 0.06;
            }

            #endregion

            #region Strap

            /// <summary>
            /// DEFAULT_METAL_GAUGE_THICKNESS is DEFAULT_METAL_THICKNESS divided by 12, about
            /// 0.0019917. MIN_DISTANCE_BETWEEN_HALVES, 1/384 or about 0.0026042, stays below
            /// DEFAULT_METAL_THICKNESS of 0.0239.
            /// </summary>
            internal static class Strap
            {
                /// <summary>
                /// Default metal thickness used in direct shape hangers
                /// </summary>
                public const double DEFAULT_METAL_THICKNESS = 0.0239;

                /// <summary>
                /// Defult Metal Gauge Thickness
                /// Feet
                /// </summary>
                public const double DEFAULT_METAL_GAUGE_THICKNESS = 0.0239 / 12;

                /// <summary>
                /// The default value of fullness parameter.
                /// Default value is 12.5%.
                /// </summary>
                public const double DEFAULT_FULLNESS = 0.125;

                /// <summary>
                /// Maximum distance of ExtendBottom sketch offset
                /// </summary>
                public const double MAX_BOTTOM_EXTENSION = 0.5;

                /// <summary>
                /// This value should be lower then DEFAULT_METAL_THICKNESS
                /// </summary>
                public const double MIN_DISTANCE_BETWEEN_HALVES = 1d / 384d;

                public const string M_HANGER_PART_GAUGE_TEXT = "24 GAUGE METAL";
            }

            #endregion
        }
        #endregion

        #region Placement Rules storage schema

        /// <summary>
        /// The FIELD strings in this class, HangerNaming, HangerRounding and ClashTest are four
        /// different names, so each kind of stored data keeps its own field.
        /// </summary>
        internal static class PlacementRulesStorage
        {
            internal static readonly string VENDOR_ID = "FP1I";

            internal static readonly string SCHEMA_NAME = "BradeLiaPlacementRulesStorage";

            internal static readonly string FIELD = "BradeLiaPlacementRules";

            internal static readonly string DOCUMENTATION = "BradeLia Placement Rules Schema - DO NOT DELETE";

            internal static readonly string NAME = "BradeLia Placement Rules storage";
        }
        #endregion

        #region Hanger Naming Storage

        internal static class HangerNaming
        {
            internal static readonly string FIELD = "BradeLiaNamingConfig";
        }
        #endregion

        #region Hanger Rounding storage

        internal static class HangerRounding
        {
            internal static readonly string FIELD = "BradeLiaRoundingConfig";

            #region Default Rounding Values
            /// <summary>
            /// All five default rounding values in this class are 0.125.
            /// </summary>
            internal static readonly double SINGLE_ELEVATION_FLOOR_ROUNDING = 0.125;

            internal static readonly double SINGLE_ELEVATION_STRUCTURE_ROUNDING = 0.125;

            internal static readonly double TIER_DISTANCE_ROUNDING = 0.125;

            internal static readonly double TOP_ELEVATION_ROUNDING = 0.125;

            internal static readonly double BOTTOM_ELEVATION_ROUNDING = 0.125;
            #endregion
        }
        #endregion

        #region Clash test storage

        internal static class ClashTest
        {
            internal static readonly string FIELD = "BradeLiaClashTestDetection";
        }
        #endregion
        #region CableHangerSystemsDefaultValues

        internal static class CableHangerSystemsDefaultValues
        {
            #region PowderPin90DegClipAssemblyConstants

            internal static class PowderPin90DegClipAssemblyConstants
            {
                /// <summary>
                /// HEAD_DIAMETER and SHANK_DIAMETER are converted from millimetres and decimal
                /// inches into FractionalFootInches once, when the class is first touched. Only the
                /// resulting doubles are kept, not the Length objects.
                /// </summary>
                public static readonly double HEAD_DIAMETER = new BradeLia.Maths.Units.Length(8, BradeLia.Maths.Units.LengthUnits.Millimeters).ConvertTo(BradeLia.Maths.Units.LengthUnits.FractionalFootInches);

                public static readonly double SHANK_DIAMETER = new BradeLia.Maths.Units.Length(0.157, BradeLia.Maths.Units.LengthUnits.DecimalInches).ConvertTo(BradeLia.Maths.Units.LengthUnits.FractionalFootInches);
            }
            #endregion
        }
        #endregion

        #region DirectShapeDefaultValues

        internal static class DefaultValuesOfDirectShapeHangers
        {
            #region DefaultValues

            internal const string DefaultAnchor = "07542-PWR";

            internal const string DefaultHangerWasher = "Flat Washer";

            internal const string DefaultHangerNut = "Hex Nut";

            /// <summary>
            /// Marked [Obsolete], so any code that still reads this constant compiles with a
            /// warning.
            /// </summary>
            [Obsolete]
            internal const string DefaultHangerClamp = "Beam Clamp";

            internal const string DefaultWeldedBeamAttachment = "Welded Beam Attachment";

            internal const double DefaultClampZOffset = 0;

            internal const double DefaultRodLength = 1;

            internal const double DefaultWireLength = 1;

            internal const double DefaultRodDiameter = 0.03;

            internal const double DefaultClampAngle = 0.03;

            internal const string DefaultSecondaryAnchor = "DTW0112PP";

            internal const string DefaultPrimaryAnchor = "Bang-It+ 1/4\"";

            internal const bool DefaultClampTopOfBeam = false;

            /// <summary>
            /// An enum value can be a const; this field and DefaultBeamType both hold the None
            /// member of their enums.
            /// </summary>
            internal const DirectShapeModel.Enums.SideTopClampAttachment DefaultCloseClampAttachment =
                DirectShapeModel.Enums.SideTopClampAttachment.None;

            internal const DirectShapeModel.Enums.BeamTypes DefaultBeamType = DirectShapeModel.Enums.BeamTypes.None;

            internal const double MepSize = 1;

            internal const string DefaultBoltConnectionName = "Bolt connection";

            internal const string DefaultStrutConnectionName = "Strut Nut";

            internal const string DefaultCouplerValueOfRodToRodConnection = "";

            internal const string DefaultWireLockingDevice = "DTWTOUGHLOCK01";

            internal const string DefaultWireSize = "DW1";

            internal const double UpperAttachmentWidth = 0;

            internal const double DefaultBeamProfileLength = 0;

            internal const double DefaultAttachmentOffset = 0.083;

            internal const string CouplerJamNut = "Coupling Jam Nut";

            #endregion
        }
        #endregion

        /// <summary>
        /// These rule defaults are int consts; assigning one to a double setting widens it
        /// implicitly, so 8 becomes 8.0.
        /// </summary>
        internal static class DefaultValuesOfDirectShapeHangersRules
        {
            #region HangerRules DefaultValues

            internal const int DefaultEndOffset = 2;

            internal const int DefaultStartOffset = 2;

            internal const int DefaultMaxHorizontalOffset = 10;

            internal const int DefaultMaxVerticalOffset = 1;

            internal const int DefaultMaxOverallWidth = 10;

            internal const int DefaultSlopeTolerance = 0;

            internal const int DefaultMinNumberOfRun = 0;

            internal const int DefaultOffsetLength_CrossJunctionTap = 2;

            internal const int DefaultOffsetLength_Tap = 2;

            internal const int DefaultOffsetLength_ElbowCap = 2;

            internal const int DefaultOffsetLength_Cap = 2;

            internal const int DefaultOffsetLength_TransitionUnion = 2;

            internal const int DefaultOffsetLength_UnionWeldCoupling = 2;

            internal const int DefaultOffsetLength_Equipment = 2;

            internal const int DefaultOffsetLength_Other = 2;

            internal const int DefaultSpacing = 8;

            internal const int DefaultMaxLength = 1;

            internal const int DefaultOffset = 2;

            #endregion
        }

        #region Clamp Parameters

        internal static class Parameters
        {
            /// <summary>
            /// Three-slot pattern: string.Format with 2, "A" and "B" gives "(2) A B".
            /// ClampParameterCountlessFormat has no bracketed count, so "A" and "B" give "A B".
            /// </summary>
            internal const string ClampParameterFormat = "({0}) {1} {2}";

            internal const string ClampParameterCountlessFormat = "{0} {1}";
        }
        #endregion
    }
}
