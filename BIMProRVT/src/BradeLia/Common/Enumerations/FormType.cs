/*
 * Lists the fitting, part and building-element forms an item can be classified as, each with a
 * display label in its Description attribute. Values are explicit and run without gaps from 0 to
 * 165: 144 standard forms from None to Wye, then 22 user-specified forms from 144 to 165. Because
 * every value is written out, adding or moving a member doesn't renumber the others, and any
 * integer kept elsewhere still means the same form.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum FormType
    {
        /// <summary>
        /// None is 0, so a FormType field that is never assigned reads as None rather than as a
        /// real form.
        /// </summary>
        [Description("None")]
        None = 0,
        [Description("Accessory")]
        Accessory = 1,
        /// <summary>
        /// Labels can differ from member names, here only by a space. Turning a label back into a
        /// member has to go through the Description attributes, since Enum.Parse on Access Panel
        /// finds nothing.
        /// </summary>
        [Description("Access Panel")]
        AccessPanel = 2,
        [Description("Actuator")]
        Actuator = 3,
        [Description("Adapter")]
        Adapter = 4,
        [Description("Aerator")]
        Aerator = 5,
        [Description("Air Handling Unit")]
        AirHandlingUnit = 6,
        [Description("Anchor")]
        Anchor = 7,
        [Description("Angled Tap")]
        AngledTap = 8,
        [Description("Anvilet")]
        Anvilet = 9,
        [Description("Attachment")]
        Attachment = 10,
        [Description("Attenuator")]
        Attenuator = 11,
        /// <summary>
        /// The four Bend members keep their digits and angles in the name, and their labels only
        /// add spaces, so Bend3PointSaddle shows as Bend 3 Point Saddle.
        /// </summary>
        [Description("Bend 3 Point Saddle")]
        Bend3PointSaddle = 12,
        [Description("Bend 4 Point Saddle")]
        Bend4PointSaddle = 13,
        [Description("Bend Kick 90")]
        BendKick90 = 14,
        [Description("Bend Offset")]
        BendOffset = 15,
        [Description("Bend Stub 90")]
        BendStub90 = 16,
        [Description("Bird Screen")]
        BirdScreen = 17,
        [Description("Blind Flange")]
        BlindFlange = 18,
        [Description("Bolt Set")]
        BoltSet = 19,
        [Description("Bracket")]
        Bracket = 20,
        [Description("Braze")]
        Braze = 21,
        [Description("Breeches")]
        Breeches = 22,
        [Description("Bushing")]
        Bushing = 23,
        /// <summary>
        /// Forms named as welds are spread across the list: ButtWeld 24, FieldWeld 49, MigWeld 71,
        /// OrbitalWeld 76, ShopWeld 95, SocketWeld 97 and Weld 139. No single value range covers
        /// them, so a test for any weld has to list each one.
        /// </summary>
        [Description("Butt Weld")]
        ButtWeld = 24,
        [Description("Calcium Shield")]
        CalciumShield = 25,
        [Description("Canvas")]
        Canvas = 26,
        [Description("Cap")]
        Cap = 27,
        [Description("Casework")]
        Casework = 28,
        [Description("Ceiling")]
        Ceiling = 29,
        [Description("Circuit Setter")]
        CircuitSetter = 30,
        [Description("Cleanout")]
        Cleanout = 31,
        [Description("Column")]
        Column = 32,
        [Description("Coupling")]
        Coupling = 33,
        [Description("Cross")]
        Cross = 34,
        [Description("Cross Coupling")]
        CrossCoupling = 35,
        [Description("Curb")]
        Curb = 36,
        [Description("Curtain Wall Mullion")]
        CurtainWallMullion = 37,
        [Description("Curtain Wall Panel")]
        CurtainWallPanel = 38,
        [Description("Damper")]
        Damper = 39,
        /// <summary>
        /// The label adds a hyphen, De-Aerator, which the member name lacks.
        /// </summary>
        [Description("De-Aerator")]
        DeAerator = 40,
        [Description("Diffuser")]
        Diffuser = 41,
        [Description("Distribution Unit")]
        DistributionUnit = 42,
        [Description("Door")]
        Door = 43,
        [Description("Drain Pan")]
        DrainPan = 44,
        [Description("Elbow")]
        Elbow = 45,
        [Description("Electrical Panel")]
        ElectricalPanel = 46,
        [Description("Equipment")]
        Equipment = 47,
        [Description("Fan")]
        Fan = 48,
        [Description("Field Weld")]
        FieldWeld = 49,
        [Description("Fire Damper")]
        FireDamper = 50,
        [Description("Fish Mouth")]
        FishMouth = 51,
        [Description("Flange")]
        Flange = 52,
        [Description("Flange Band")]
        FlangeBand = 53,
        [Description("Flange Washer")]
        FlangeWasher = 54,
        [Description("Flex Connector")]
        FlexConnector = 55,
        [Description("Floor")]
        Floor = 56,
        [Description("Gasket")]
        Gasket = 57,
        [Description("Gauge")]
        Gauge = 58,
        [Description("Goose Neck")]
        GooseNeck = 59,
        [Description("Groove")]
        Groove = 60,
        [Description("Half Coupling")]
        HalfCoupling = 61,
        [Description("Hanger")]
        Hanger = 62,
        /// <summary>
        /// HangerBearer's label reverses the words to Bearer Hanger, so sorting by label and
        /// sorting by name put it in different places.
        /// </summary>
        [Description("Bearer Hanger")]
        HangerBearer = 63,
        [Description("Hanger Part")]
        HangerPart = 64,
        [Description("Heater Battery")]
        HeaterBattery = 65,
        [Description("Hold Rite")]
        HoldRite = 66,
        /// <summary>
        /// Ignore, at 67, is a standard form distinct from None at 0 and from
        /// UserSpecified_Ignorable at 145. Code that skips items has to name whichever of these it
        /// means.
        /// </summary>
        [Description("Ignore")]
        Ignore = 67,
        [Description("Joint")]
        Joint = 68,
        [Description("Manifold")]
        Manifold = 69,
        [Description("Metering Station")]
        MeteringStation = 70,
        [Description("Mig Weld")]
        MigWeld = 71,
        [Description("Nipple")]
        Nipple = 72,
        [Description("Nut")]
        Nut = 73,
        [Description("Offset")]
        Offset = 74,
        /// <summary>
        /// OLet's label has a space, O Let, and UserSpecified_OLet's label does the same.
        /// </summary>
        [Description("O Let")]
        OLet = 75,
        [Description("Orbital Weld")]
        OrbitalWeld = 76,
        [Description("Outlet")]
        Outlet = 77,
        [Description("Outlet Box")]
        OutletBox = 78,
        [Description("Pad")]
        Pad = 79,
        [Description("Pipe Saddle")]
        PipeSaddle = 80,
        [Description("Plug")]
        Plug = 81,
        [Description("Point")]
        Point = 82,
        [Description("Press")]
        Press = 83,
        [Description("P Trap")]
        PTrap = 84,
        [Description("Pulled Tee")]
        PulledTee = 85,
        [Description("Pump")]
        Pump = 86,
        [Description("Receptor")]
        Receptor = 87,
        /// <summary>
        /// The two reducer forms sit side by side at 88 and 89, and their user-specified
        /// counterparts do likewise at 159 and 160.
        /// </summary>
        [Description("Reducer Concentric")]
        ReducerConcentric = 88,
        [Description("Reducer Eccentric")]
        ReducerEccentric = 89,
        [Description("Return Bend")]
        ReturnBend = 90,
        [Description("Saddle")]
        Saddle = 91,
        /// <summary>
        /// MeshScreen is numbered 92, between Saddle and ScrewSet, so declaration order isn't
        /// strictly alphabetical by name. Look members up by name, not by position.
        /// </summary>
        [Description("Mesh Screen")]
        MeshScreen = 92,
        [Description("Screw Set")]
        ScrewSet = 93,
        [Description("Seismic Support")]
        SeismicSupport = 94,
        [Description("Shop Weld")]
        ShopWeld = 95,
        [Description("Sleeve")]
        Sleeve = 96,
        [Description("Socket Weld")]
        SocketWeld = 97,
        [Description("Sockolet")]
        Sockolet = 98,
        [Description("Solder")]
        Solder = 99,
        [Description("Solvent")]
        Solvent = 100,
        [Description("Stanchion")]
        Stanchion = 101,
        [Description("Straight")]
        Straight = 102,
        [Description("Strainer")]
        Strainer = 103,
        /// <summary>
        /// The ten Structural members fill the unbroken range from 104,
        /// StructuralAreaReinforcement, to 113, StructuralStiffener, so a range test from 104 to
        /// 113 matches exactly these ten.
        /// </summary>
        [Description("Structural Area Reinforcement")]
        StructuralAreaReinforcement = 104,
        [Description("Structural Column")]
        StructuralColumn = 105,
        [Description("Structural Connection")]
        StructuralConnection = 106,
        [Description("Structural Fabric Reinforcement")]
        StructuralFabricReinforcement = 107,
        [Description("Structural Foundation")]
        StructuralFoundation = 108,
        [Description("Structural Framing")]
        StructuralFraming = 109,
        [Description("Structural Path Reinforcement")]
        StructuralPathReinforcement = 110,
        [Description("Structural Rebar")]
        StructuralRebar = 111,
        [Description("Structural Rebar Coupler")]
        StructuralRebarCoupler = 112,
        [Description("Structural Stiffener")]
        StructuralStiffener = 113,
        [Description("Strut Clamp")]
        StrutClamp = 114,
        [Description("Stub End")]
        StubEnd = 115,
        [Description("Stub Out Elbow")]
        StubOutElbow = 116,
        [Description("Suction Diffuser")]
        SuctionDiffuser = 117,
        [Description("Supplemental Steel")]
        SupplementalSteel = 118,
        [Description("Sweat Bullet")]
        SweatBullet = 119,
        [Description("Switch Gear")]
        SwitchGear = 120,
        [Description("Tap")]
        Tap = 121,
        [Description("Tee")]
        Tee = 122,
        [Description("Terminal Unit")]
        TerminalUnit = 123,
        [Description("Thread")]
        Thread = 124,
        [Description("Threadolet")]
        Threadolet = 125,
        [Description("Transformer")]
        Transformer = 126,
        [Description("Transition")]
        Transition = 127,
        [Description("Transition Profile Change")]
        TransitionProfileChange = 128,
        [Description("Tub Box")]
        TubBox = 129,
        [Description("U-Bolt")]
        UBolt = 130,
        [Description("Union")]
        Union = 131,
        [Description("Upright Wye")]
        UprightWye = 132,
        [Description("Valve")]
        Valve = 133,
        [Description("Valve Box")]
        ValveBox = 134,
        [Description("Vent")]
        Vent = 135,
        [Description("Wall")]
        Wall = 136,
        [Description("Wall Anchor")]
        WallAnchor = 137,
        [Description("Water Hammer Arrestor")]
        WaterHammerArrestor = 138,
        [Description("Weld")]
        Weld = 139,
        [Description("Weld Lug")]
        WeldLug = 140,
        [Description("Weldolet")]
        Weldolet = 141,
        [Description("Window")]
        Window = 142,
        /// <summary>
        /// Wye at 143 is the last standard form; the user-specified block starts right after it at
        /// 144, so a value of 144 or more marks a user-specified form.
        /// </summary>
        [Description("Wye")]
        Wye = 143,

        /// <summary>
        /// The user-specified members mirror only some of the standard forms, and the gap between a
        /// pair isn't fixed: Elbow 45 and UserSpecified_Elbow 151 differ by 106, while Cap 27 and
        /// UserSpecified_Cap 148 differ by 121. Pair them by name, never by adding a constant.
        /// </summary>
        [Description("User Specified None")]
        UserSpecified_None = 144,
        /// <summary>
        /// Ignorable is spelled differently from the standard Ignore, so prefixing UserSpecified_
        /// to Ignore gives a name that doesn't exist.
        /// </summary>
        [Description("User Specified Ignorable")]
        UserSpecified_Ignorable = 145,
        [Description("User Specified Accessory")]
        UserSpecified_Accessory = 146,
        /// <summary>
        /// This label writes AngledTap as one word, while the standard label is Angled Tap, so the
        /// two labels differ by more than the prefix.
        /// </summary>
        [Description("User Specified AngledTap")]
        UserSpecified_AngledTap = 147,
        [Description("User Specified Cap")]
        UserSpecified_Cap = 148,
        [Description("User Specified Coupling")]
        UserSpecified_Coupling = 149,
        [Description("User Specified Cross")]
        UserSpecified_Cross = 150,
        [Description("User Specified Elbow")]
        UserSpecified_Elbow = 151,
        [Description("User Specified Equipment")]
        UserSpecified_Equipment = 152,
        [Description("User Specified Flange")]
        UserSpecified_Flange = 153,
        [Description("User Specified Hanger")]
        UserSpecified_Hanger = 154,
        [Description("User Specified Joint")]
        UserSpecified_Joint = 155,
        [Description("User Specified Offset")]
        UserSpecified_Offset = 156,
        [Description("User Specified O Let")]
        UserSpecified_OLet = 157,
        [Description("User Specified Point")]
        UserSpecified_Point = 158,
        [Description("User Specified Reducer Concentric")]
        UserSpecified_ReducerConcentric = 159,
        [Description("User Specified Reducer Eccentric")]
        UserSpecified_ReducerEccentric = 160,
        [Description("User Specified Straight")]
        UserSpecified_Straight = 161,
        /// <summary>
        /// No standard member is named Support, so pairing by name finds no standard counterpart
        /// for this one.
        /// </summary>
        [Description("User Specified Support")]
        UserSpecified_Support = 162,
        [Description("User Specified Tap")]
        UserSpecified_Tap = 163,
        /// <summary>
        /// The standard set keeps Tee at 122 and Wye at 143 as separate forms, while this one
        /// member at 164 covers both.
        /// </summary>
        [Description("User Specified Tee Or Wye")]
        UserSpecified_TeeOrWye = 164,
        /// <summary>
        /// At 165 this is the highest value; casting a larger integer still gives a FormType, but
        /// one with no member name or label.
        /// </summary>
        [Description("User Specified Weld")]
        UserSpecified_Weld = 165
    }
}
