/*
 * Sorts FormType values into named, shared HashSet categories so callers can test membership with
 * Contains. Some of the sets are keyed by FormTypeGroup in FormTypesByGroup, and that dictionary
 * is inverted into FormTypeGroupByFormType to look up a form type's group. The other sets stay
 * outside that mapping and are reached only by field name. All the data is built by static field
 * initializers, which run in the order they are written in this file, so a field may read only the
 * fields declared above it. Most sets are hand-written lists; only JointFormTypes and the two
 * dictionaries are computed from other fields.
 */
using BradeLia.Common.Enumerations;
using System.Collections.Generic;
using System.Linq;
namespace Elements
{
    public static partial class FormTypes
    {
        /// <summary>
        /// Members overlap with other sets: Canvas, Damper and DistributionUnit are also in
        /// EquipmentsFormTypes, and Cleanout and FlexConnector are also in ElbowSpacingFormTypes.
        /// The sets are separate lists, so moving a type to another category means editing every
        /// set that names it.
        /// </summary>
        public static HashSet<FormType> AccessoryFormTypes = new HashSet<FormType>
        {
            FormType.Accessory,
            FormType.UserSpecified_Accessory,
            FormType.Canvas,
            FormType.CircuitSetter,
            FormType.Cleanout,
            FormType.Damper,
            FormType.DistributionUnit,
            FormType.FireDamper,
            FormType.FlexConnector,
            FormType.Gauge,
            FormType.Strainer,
            FormType.WaterHammerArrestor
        };
        public static HashSet<FormType> AngledTapFormTypes = new HashSet<FormType>
        {
            FormType.AngledTap,
            FormType.UserSpecified_AngledTap
        };
        /// <summary>
        /// BendSpacingFormTypes lists the same five members in its own set instance, so an edit
        /// here does not carry over to it.
        /// </summary>
        public static HashSet<FormType> BendFormTypes = new HashSet<FormType>
        {
            FormType.Bend3PointSaddle,
            FormType.Bend4PointSaddle,
            FormType.BendKick90,
            FormType.BendOffset,
            FormType.BendStub90
        };
        /// <summary>
        /// BlindFlange is in this set and in FlangeFormTypes, so FormTypeGroupByFormType can give
        /// it only one of the Cap and Flange groups.
        /// </summary>
        public static HashSet<FormType> CapFormTypes = new HashSet<FormType>
        {
            FormType.BlindFlange,
            FormType.Cap,
            FormType.UserSpecified_Cap,
            FormType.Plug,
            FormType.StubOutElbow,
            FormType.SweatBullet
        };
        /// <summary>
        /// Every member here is listed again in UnionWeldCouplingFormTypes, which does not read
        /// this field.
        /// </summary>
        public static HashSet<FormType> CouplingFormTypes = new HashSet<FormType>
        {
            FormType.Adapter,
            FormType.BoltSet,
            FormType.Coupling,
            FormType.UserSpecified_Coupling,
            FormType.FlangeBand,
            FormType.FlangeWasher,
            FormType.ScrewSet,
            FormType.Gasket,
            FormType.Union
        };
        public static HashSet<FormType> CrossFormTypes = new HashSet<FormType>
        {
            FormType.Cross,
            FormType.UserSpecified_Cross
        };
        public static HashSet<FormType> ElbowFormTypes = new HashSet<FormType>
        {
            FormType.Elbow,
            FormType.UserSpecified_Elbow
        };
        public static HashSet<FormType> EquipmentFormTypes = new HashSet<FormType>
        {
            FormType.Actuator,
            FormType.Aerator,
            FormType.AirHandlingUnit,
            FormType.Attenuator,
            FormType.DeAerator,
            FormType.Diffuser,
            FormType.DrainPan,
            FormType.ElectricalPanel,
            FormType.Equipment,
            FormType.UserSpecified_Equipment,
            FormType.Fan,
            FormType.HeaterBattery,
            FormType.OutletBox,
            FormType.Pump,
            FormType.Receptor,
            FormType.SuctionDiffuser,
            FormType.SwitchGear,
            FormType.TerminalUnit,
            FormType.Transformer,
            FormType.TubBox,
            FormType.ValveBox,
        };
        /// <summary>
        /// BlindFlange is shared with CapFormTypes; see the group lookup at the end of the class.
        /// </summary>
        public static HashSet<FormType> FlangeFormTypes = new HashSet<FormType>
        {
            FormType.BlindFlange,
            FormType.Flange,
            FormType.UserSpecified_Flange
        };
        public static HashSet<FormType> HangerFormTypes = new HashSet<FormType>
        {
            FormType.Hanger,
            FormType.HangerBearer,
            FormType.UserSpecified_Hanger
        };
        /// <summary>
        /// JointFormTypes reads this set during initialization, so this field must stay declared
        /// above it.
        /// </summary>
        public static HashSet<FormType> NonWeldJointFormTypes = new HashSet<FormType>
        {
            FormType.Braze,
            FormType.Groove,
            FormType.Joint,
            FormType.UserSpecified_Joint,
            FormType.Press,
            FormType.Solder,
            FormType.Solvent,
            FormType.Thread
        };
        /// <summary>
        /// Each of these nine types is also in JointFormTypes, so its inverse group lookup resolves
        /// to only one of the Weld and Joint groups.
        /// </summary>
        public static HashSet<FormType> WeldFormTypes = new HashSet<FormType>
        {
            FormType.ButtWeld,
            FormType.FieldWeld,
            FormType.MigWeld,
            FormType.OrbitalWeld,
            FormType.ShopWeld,
            FormType.SocketWeld,
            FormType.Weld,
            FormType.UserSpecified_Weld,
            FormType.WeldLug
        };
        /// <summary>
        /// Copies both sets once, at type initialization, into a new set: 8 non-weld types plus 9
        /// weld types give 17 members. Later Add or Remove calls on either source set leave this
        /// set unchanged. If either source field were declared below this line, it would still be
        /// null here and the type initializer would throw.
        /// </summary>
        public static HashSet<FormType> JointFormTypes = new HashSet<FormType>(NonWeldJointFormTypes.Concat(WeldFormTypes));
        /// <summary>
        /// Holds exactly the members of CrossFormTypes, ElbowFormTypes and TeeOrWyeFormTypes (2 + 2
        /// + 3 = 7), written out by hand rather than derived from them.
        /// </summary>
        public static HashSet<FormType> MultiDirectionFormTypes = new HashSet<FormType>
        {
            FormType.Cross,
            FormType.UserSpecified_Cross,
            FormType.Elbow,
            FormType.UserSpecified_Elbow,
            FormType.Tee,
            FormType.Wye,
            FormType.UserSpecified_TeeOrWye,
        };
        /// <summary>
        /// The only group that contains FormType.None.
        /// </summary>
        public static HashSet<FormType> IgnorableFormTypes = new HashSet<FormType>
        {
            FormType.None,
            FormType.Ignore,
            FormType.UserSpecified_Ignorable
        };
        public static HashSet<FormType> OffsetFormTypes = new HashSet<FormType>
        {
            FormType.Offset,
            FormType.UserSpecified_Offset
        };
        /// <summary>
        /// PulledTee is also in TeeWyeCrossFormTypes, and HalfCoupling and PulledTee are left out
        /// of TapsFormTypes.
        /// </summary>
        public static HashSet<FormType> OLetFormTypes = new HashSet<FormType>
        {
            FormType.Anvilet,
            FormType.FishMouth,
            FormType.GooseNeck,
            FormType.HalfCoupling,
            FormType.OLet,
            FormType.UserSpecified_OLet,
            FormType.Outlet,
            FormType.PulledTee,
            FormType.Saddle,
            FormType.Sockolet,
            FormType.Threadolet,
            FormType.Weldolet,
        };
        public static HashSet<FormType> TapFormTypes = new HashSet<FormType>
        {
            FormType.Tap,
            FormType.UserSpecified_Tap
        };
        /// <summary>
        /// Equals the union of AngledTapFormTypes, OLetFormTypes and TapFormTypes (2 + 12 + 2 = 16
        /// members), written out by hand, so it does not follow edits to those sets. It is not in
        /// FormTypesByGroup, and the Obsolete attribute raises a warning at every reference to it.
        /// </summary>
        [System.Obsolete]
        public static HashSet<FormType> OLetOrTapFormTypes = new HashSet<FormType>
        {
            FormType.AngledTap,
            FormType.UserSpecified_AngledTap,
            FormType.Anvilet,
            FormType.FishMouth,
            FormType.GooseNeck,
            FormType.HalfCoupling,
            FormType.OLet,
            FormType.Outlet,
            FormType.UserSpecified_OLet,
            FormType.PulledTee,
            FormType.Saddle,
            FormType.Sockolet,
            FormType.Tap,
            FormType.UserSpecified_Tap,
            FormType.Threadolet,
            FormType.Weldolet
        };
        public static HashSet<FormType> PointFormTypes = new HashSet<FormType>
        {
            FormType.Point,
            FormType.UserSpecified_Point
        };
        /// <summary>
        /// Bushing is in this group but not in TransitionReducerFormTypes, which otherwise takes
        /// the other three members.
        /// </summary>
        public static HashSet<FormType> ReducerConcentricFormTypes = new HashSet<FormType>
        {
            FormType.Bushing,
            FormType.ReducerConcentric,
            FormType.UserSpecified_ReducerConcentric,
            FormType.Transition
        };
        public static HashSet<FormType> ReducerEccentricFormTypes = new HashSet<FormType>
        {
            FormType.ReducerEccentric,
            FormType.UserSpecified_ReducerEccentric
        };
        public static HashSet<FormType> StraightFormTypes = new HashSet<FormType>
        {
            FormType.Straight,
            FormType.UserSpecified_Straight
        };
        /// <summary>
        /// PipeSaddle is also in TapsFormTypes and NotStraightFittingsFormTypes, and Stanchion is
        /// also in ZeroConnectorDefinitionsFromTypes.
        /// </summary>
        public static HashSet<FormType> SupportFormTypes = new HashSet<FormType>
        {
            FormType.Attachment,
            FormType.Bracket,
            FormType.CalciumShield,
            FormType.HoldRite,
            FormType.Nut,
            FormType.Pad,
            FormType.PipeSaddle,
            FormType.Stanchion,
            FormType.StrutClamp,
            FormType.SupplementalSteel,
            FormType.WallAnchor,

            FormType.UserSpecified_Support
        };
        public static HashSet<FormType> TeeOrWyeFormTypes = new HashSet<FormType>
        {
            FormType.Tee,
            FormType.Wye,
            FormType.UserSpecified_TeeOrWye
        };
        /// <summary>
        /// Not part of FormTypesByGroup; its members come from several groups. Valve, StubEnd and
        /// Sleeve belong to no grouped set, so they have no entry in FormTypeGroupByFormType. The
        /// weld section leaves out Weld, UserSpecified_Weld and WeldLug, which WeldFormTypes
        /// contains.
        /// </summary>
        public static HashSet<FormType> ZeroConnectorDefinitionsFromTypes = new HashSet<FormType>
        {
            FormType.Valve,
            FormType.StubEnd,

            //Equipments
            FormType.Accessory,
            FormType.Strainer,
            FormType.CircuitSetter,
            FormType.SuctionDiffuser,
            FormType.FlexConnector,
            FormType.Flange,
            FormType.Gasket,
            FormType.Sleeve,

            //Weld Types
            FormType.ButtWeld,
            FormType.FieldWeld,
            FormType.ShopWeld,
            FormType.OrbitalWeld,
            FormType.SocketWeld,
            FormType.MigWeld,

            //Joint Types
            FormType.Braze,
            FormType.BoltSet,
            FormType.ScrewSet,
            FormType.Solder,
            FormType.Thread,
            FormType.Bushing,
            FormType.Solvent,
            FormType.Joint,
            FormType.Point,
            FormType.Stanchion,
        };
        /// <summary>
        /// Takes the elbow group plus the Cap group members other than Cap and UserSpecified_Cap,
        /// which sit alone in CapSpacingFormTypes. It adds FlexConnector, PTrap, ReturnBend and
        /// Cleanout; PTrap and ReturnBend are in no grouped set.
        /// </summary>
        public static HashSet<FormType> ElbowSpacingFormTypes = new HashSet<FormType>
        {
            FormType.Elbow,
            FormType.UserSpecified_Elbow,
            FormType.BlindFlange,
            FormType.Plug,
            FormType.StubOutElbow,
            FormType.SweatBullet,
            FormType.FlexConnector,
            FormType.PTrap,
            FormType.ReturnBend,
            FormType.Cleanout
        };
        /// <summary>
        /// Holds the two Cap group members that ElbowSpacingFormTypes does not.
        /// </summary>
        public static HashSet<FormType> CapSpacingFormTypes = new HashSet<FormType>
        {
            FormType.Cap,
            FormType.UserSpecified_Cap
        };
        /// <summary>
        /// The five members of CrossFormTypes and TeeOrWyeFormTypes, plus PulledTee, which also
        /// belongs to the OLet group, and CrossCoupling, which is in no grouped set.
        /// </summary>
        public static HashSet<FormType> TeeWyeCrossFormTypes = new HashSet<FormType>
        {
            FormType.Cross,
            FormType.UserSpecified_Cross,
            FormType.PulledTee,
            FormType.Tee,
            FormType.Wye,
            FormType.UserSpecified_TeeOrWye,
            FormType.CrossCoupling
        };
        /// <summary>
        /// Differs from the obsolete OLetOrTapFormTypes: it drops HalfCoupling and PulledTee and
        /// adds Nipple, PipeSaddle and StubEnd. Not to be confused with TapFormTypes, the
        /// two-member Tap group.
        /// </summary>
        public static HashSet<FormType> TapsFormTypes = new HashSet<FormType>
        {
            FormType.AngledTap,
            FormType.UserSpecified_AngledTap,

            //OLet Types
            FormType.Anvilet,
            FormType.FishMouth,
            FormType.GooseNeck,
            FormType.OLet,
            FormType.Outlet,
            FormType.UserSpecified_OLet,
            FormType.Saddle,
            FormType.Sockolet,
            FormType.Tap,
            FormType.UserSpecified_Tap,
            FormType.Threadolet,
            FormType.Weldolet,
            FormType.Nipple,

            FormType.PipeSaddle,
            FormType.StubEnd,

        };
        /// <summary>
        /// Combines the concentric reducer group without Bushing, the eccentric reducer group and
        /// the offset group, plus TransitionProfileChange.
        /// </summary>
        public static HashSet<FormType> TransitionReducerFormTypes = new HashSet<FormType>
        {
            FormType.ReducerConcentric,
            FormType.UserSpecified_ReducerConcentric,
            FormType.Transition,
            FormType.ReducerEccentric,
            FormType.UserSpecified_ReducerEccentric,
            FormType.Offset,
            FormType.UserSpecified_Offset,
            FormType.TransitionProfileChange
        };
        /// <summary>
        /// Holds every member of CouplingFormTypes and of JointFormTypes except Braze, plus
        /// Bushing. The list is written out by hand, so it does not track edits to those sets.
        /// </summary>
        public static HashSet<FormType> UnionWeldCouplingFormTypes = new HashSet<FormType>
        {
            FormType.Adapter,
            FormType.BoltSet,
            FormType.Coupling,
            FormType.UserSpecified_Coupling,
            FormType.FlangeBand,
            FormType.FlangeWasher,
            FormType.ScrewSet,
            FormType.Gasket,
            FormType.Union,

            //Joint Types
            FormType.Bushing,
            FormType.ButtWeld,
            FormType.FieldWeld,
            FormType.Weld,
            FormType.WeldLug,
            FormType.UserSpecified_Joint,
            FormType.UserSpecified_Weld,

            //SimpleJointTypes
            FormType.Groove,
            FormType.Joint,
            FormType.MigWeld,
            FormType.OrbitalWeld,
            FormType.Press,
            FormType.ShopWeld,
            FormType.SocketWeld,
            FormType.Solder,
            FormType.Solvent,
            FormType.Thread
        };
        /// <summary>
        /// A different set from EquipmentFormTypes, which the Equipment group uses. This one mixes
        /// in Accessory group members (Canvas, Damper, DistributionUnit, UserSpecified_Accessory),
        /// UserSpecified_Flange and Valve.
        /// </summary>
        public static HashSet<FormType> EquipmentsFormTypes = new HashSet<FormType>
        {
            FormType.AirHandlingUnit,
            FormType.Canvas,
            FormType.Damper,
            FormType.Equipment,
            FormType.Fan,
            FormType.Pump,
            FormType.TerminalUnit,   //VAV

            FormType.DistributionUnit,
            FormType.Valve,
            
            FormType.UserSpecified_Accessory,
            FormType.UserSpecified_Equipment,
            FormType.UserSpecified_Flange,
            FormType.SwitchGear,
            FormType.Transformer
        };
        /// <summary>
        /// Not in FormTypesByGroup; the Bend group is looked up through BendFormTypes.
        /// </summary>
        public static HashSet<FormType> BendSpacingFormTypes = new HashSet<FormType>
        {
            FormType.Bend3PointSaddle,
            FormType.Bend4PointSaddle,
            FormType.BendKick90,
            FormType.BendOffset,
            FormType.BendStub90
        };
        /// <summary>
        /// Its weld and joint entries are JointFormTypes without Braze. Of the five bend types it
        /// holds only BendKick90, BendOffset and BendStub90, not the two saddle bends.
        /// </summary>
        public static HashSet<FormType> NotStraightFittingsFormTypes = new HashSet<FormType>
        {
            FormType.FlexConnector,
            FormType.PTrap,
            FormType.ReturnBend,
            FormType.Cleanout,
            FormType.CrossCoupling,
            FormType.Nipple,
            FormType.PipeSaddle,
            FormType.StubEnd,
            FormType.ReducerEccentric,
            FormType.UserSpecified_ReducerEccentric,
            FormType.Offset,
            FormType.UserSpecified_Offset,
            FormType.TransitionProfileChange,
            FormType.BendKick90,
            FormType.BendOffset,
            FormType.BendStub90,
            FormType.ButtWeld,
            FormType.FieldWeld,
            FormType.Weld,
            FormType.WeldLug,
            FormType.UserSpecified_Joint,
            FormType.UserSpecified_Weld,
            FormType.Groove,
            FormType.Joint,
            FormType.MigWeld,
            FormType.OrbitalWeld,
            FormType.Press,
            FormType.ShopWeld,
            FormType.SocketWeld,
            FormType.Solder,
            FormType.Solvent,
            FormType.Thread
        };

        /// <summary>
        /// Built with a collection initializer, which calls Add, so a repeated key throws
        /// ArgumentException while the type is initialized. The values are the same set objects as
        /// the fields above, so a later change to a set shows through here but not in
        /// FormTypeGroupByFormType. NonWeldJointFormTypes has no key of its own; its members are
        /// reached through the Joint entry.
        /// </summary>
        public static Dictionary<FormTypeGroup, HashSet<FormType>> FormTypesByGroup = new Dictionary<FormTypeGroup, HashSet<FormType>>
        {
            { FormTypeGroup.Accessory, AccessoryFormTypes },
            { FormTypeGroup.AngledTap, AngledTapFormTypes },
            { FormTypeGroup.Bend, BendFormTypes },
            { FormTypeGroup.Cap,CapFormTypes },
            { FormTypeGroup.Coupling, CouplingFormTypes },
            { FormTypeGroup.Cross, CrossFormTypes },
            { FormTypeGroup.Elbow, ElbowFormTypes },
            { FormTypeGroup.Equipment, EquipmentFormTypes },
            { FormTypeGroup.Flange, FlangeFormTypes },
            { FormTypeGroup.Hanger, HangerFormTypes },
            { FormTypeGroup.Ignorable, IgnorableFormTypes },
            { FormTypeGroup.Offset, OffsetFormTypes },
            { FormTypeGroup.OLet, OLetFormTypes },
            { FormTypeGroup.Point, PointFormTypes },
            { FormTypeGroup.ReducerConcentric, ReducerConcentricFormTypes },
            { FormTypeGroup.ReducerEccentric, ReducerEccentricFormTypes },
            { FormTypeGroup.Straight, StraightFormTypes },
            { FormTypeGroup.Support, SupportFormTypes },
            { FormTypeGroup.Tap, TapFormTypes },
            { FormTypeGroup.TeeOrWye, TeeOrWyeFormTypes },
            { FormTypeGroup.Weld, WeldFormTypes },
            { FormTypeGroup.Joint, JointFormTypes },
            { FormTypeGroup.MultiDirection, MultiDirectionFormTypes},
        };
        /// <summary>
        /// Flattens every grouped set. Distinct is needed because a type in two sets would
        /// otherwise make ToDictionary throw on the duplicate key. Each type maps to the first
        /// group found when enumerating FormTypesByGroup that contains it; FirstOrDefault always
        /// finds a match, since the type came from one of those sets. For example, ButtWeld is in
        /// both the Weld and Joint sets but keeps one group. A type in no grouped set, such as
        /// Valve, has no key, so the indexer throws KeyNotFoundException and TryGetValue returns
        /// false.
        /// </summary>
        internal static Dictionary<FormType, FormTypeGroup> FormTypeGroupByFormType = FormTypesByGroup.SelectMany(x => x.Value).Distinct().ToDictionary(x => x, x => FormTypesByGroup.FirstOrDefault(y => y.Value.Contains(x)).Key);
    }
}   
