/*
 * Holds the legacy hanger-system family names as string constants, split into an anchor region and
 * a hanger region, and builds three lookup sets from them. AllFamilies holds every constant from
 * both regions and answers whether a name is a known legacy family. HangerFamilies narrows that to
 * whole hanger assemblies, and SeismicFamilies narrows it further to the two seismic ones. The
 * sets use the default ordinal, case-sensitive string comparison, so a name must match the family
 * exactly, spaces and punctuation included.
 */
using System.Collections.Generic;

namespace BradeLia.Common.Constants
{
    internal static class HWLegacyFamilies
    {
        #region AnchorDefinitions
        /// <summary>
        /// Anchor families all carry the BRATERIO prefix. Hangers below mix BRATERIO, HW, Gripple and
        /// other prefixes, so a prefix test cannot separate the groups.
        /// </summary>
        public const string AnchorAtomicPlusUndercut = "BRATERIO Atomic+ Undercut";
        public const string AnchorBangIt = "BRATERIO Bang It";
        public const string AnchorDDIPlus = "BRATERIO DDI+";
        public const string AnchorHangermatePlusConcrete = "BRATERIO Hangermate+ Concrete";
        public const string AnchorHangermatePlusSteel = "BRATERIO Hangermate+ Steel";
        public const string AnchorHangermatePlusWood = "BRATERIO Hangermate+ Wood";
        public const string AnchorMiniUndercutPlus = "BRATERIO Mini Undercut+";
        public const string AnchorPin = "BRATERIO Pin";
        public const string AnchorPowerBoltPlus = "BRATERIO Power Bolt+";
        public const string AnchorPowerStudPlusHD5 = "BRATERIO Power-Stud+ HD5";
        public const string AnchorPowerStudSD1 = "BRATERIO Power-Stud SD1";
        public const string AnchorPowerStudSD2 = "BRATERIO Power-Stud SD2";
        public const string AnchorPowerStudSD4 = "BRATERIO Power-Stud SD4";
        public const string AnchorPowerStudSD6 = "BRATERIO Power-Stud SD6";
        public const string AnchorScrewBoltPlus = "BRATERIO Screw Bolt+";
        public const string AnchorSnakePlus = "BRATERIO Snake+";
        public const string AnchorVertigoPlusConcrete = "BRATERIO Vertigo+ Concrete";
        public const string AnchorVertigoPlusSteel = "BRATERIO Vertigo+ Steel";
        public const string AnchorVertigoPlusWood = "BRATERIO Vertigo+ Wood";
        public const string AnchorWedgeBoltPlus = "BRATERIO Wedge Bolt+";
        public const string AnchorWoodKnocker2 = "BRATERIO Wood Knocker 2";
        #endregion

        #region HangerDefinitions
        /// <summary>
        /// This region mixes whole assemblies with parts, tags and points. Only the names listed in
        /// HangerFamilies count as hangers, so rods, clamps, cables, struts and tags stay outside
        /// that set.
        /// </summary>
        public const string Cable = "HW Cable";
        public const string ChannelStrut = "HW Channel Strut";
        public const string ClampConduit = "HW Hanger Clamp - Conduit";
        /// <summary>
        /// These short codes pair up with the constant names: DST and SST are the double and single
        /// strap hangers, and DVS and SVS are the double and single support hangers.
        /// </summary>
        public const string DoubleStrapHanger = "BRATERIO DST";
        public const string DoubleSupportHanger = "BRATERIO DVS";
        /// <summary>
        /// RT-0n is the n-tier trapeze hanger, running from RT-01 for one tier to RT-05 for five,
        /// and all five are in HangerFamilies.
        /// </summary>
        public const string FiveTierTrapezeHanger = "BRATERIO RT-05";
        public const string FourTierTrapezeHanger = "BRATERIO RT-04";
        public const string GrippleCable = "Gripple Cable";
        public const string GrippleEyeletEndFitting = "Gripple Eyelet End Fitting";
        public const string GrippleRetrofitBracket = "Gripple Retrofit Bracket";
        public const string GrippleRodStiffener = "Gripple Rod Stiffener";
        public const string GrippleSeismicKit = "Gripple Seismic Kit";
        public const string GrippleStandardBracket = "Gripple Standard Bracket";
        /// <summary>
        /// A bare three-letter name that needs an exact match, so a longer family name that
        /// contains it is not found in AllFamilies.
        /// </summary>
        public const string GTPPoint = "GTP";
        /// <summary>
        /// The tag families are in AllFamilies but not in HangerFamilies, so a tag is known without
        /// counting as a hanger.
        /// </summary>
        public const string HangerTagPointMark = "BRATERIO Hanger Tag - Point Mark";
        public const string HangerTagPrefabID = "BRATERIO Hanger Tag - Prefab ID";
        public const string HangerTagPrefabIDTotalLoadPointLoad1PointLoad2 = "BRATERIO Hanger Tag - Prefab ID-Total Load-Point Load 1-Point Load 2";
        public const string Hardware = "HW Hardware 01";
        /// <summary>
        /// A family literally named None. Because it is listed in AllFamilies, this string counts
        /// as a known family name and does not signal an absence.
        /// </summary>
        public const string NoneFamily = "None";
        public const string OneTierTrapezeHanger = "BRATERIO RT-01";
        public const string RoundHangerStrap = "HW Hanger Clamp - Round Hanger Strap";
        public const string RoundTwoPieceStrapDoubleSupport = "HW Hanger Clamp - Round Two Piece Strap Double Support";
        public const string SeismicSupport = "BRATERIO Seismic Support";
        public const string SingleStrapHanger = "BRATERIO SST";
        public const string SingleSupportHanger = "BRATERIO SVS";
        public const string StandardClevis = "HW Hanger Clamp - Standard Clevis";
        public const string StandardClevisWithRoller = "HW Hanger Clamp - Standard Clevis With Roller";
        public const string SteelAnchorWeldLug = "HW Steel Weld Lug";
        public const string SteelAngleLStrut = "HW Steel Angle - L";
        public const string Strap = "HW Strap";
        public const string ThreadedRod = "HW Threaded Rod";
        public const string ThreadedRodStiffened = "HW Threaded Rod - Stiffened";
        public const string ThreeTierTrapezeHanger = "BRATERIO RT-03";
        /// <summary>
        /// Not a BRATERIO or HW name, yet it is in AllFamilies, so it counts as a known family.
        /// </summary>
        public const string BrimetoPoint = "Trmb_FieldPoints_MarkerGraphic_Hanger Point";
        public const string TwoTierTrapezeHanger = "BRATERIO RT-02";
        #endregion

        /// <summary>
        /// Lists every constant above once, anchors and hangers alike. A new constant is only
        /// treated as known after it is added here.
        /// </summary>
        internal static HashSet<string> AllFamilies { get; } = new HashSet<string>
        {
            AnchorAtomicPlusUndercut,
            AnchorBangIt,
            AnchorDDIPlus,
            AnchorHangermatePlusConcrete,
            AnchorHangermatePlusSteel,
            AnchorHangermatePlusWood,
            AnchorMiniUndercutPlus,
            AnchorPin,
            AnchorPowerBoltPlus,
            AnchorPowerStudPlusHD5,
            AnchorPowerStudSD1,
            AnchorPowerStudSD2,
            AnchorPowerStudSD4,
            AnchorPowerStudSD6,
            AnchorScrewBoltPlus,
            AnchorSnakePlus,
            AnchorVertigoPlusConcrete,
            AnchorVertigoPlusSteel,
            AnchorVertigoPlusWood,
            AnchorWedgeBoltPlus,
            AnchorWoodKnocker2,
            Cable,
            ChannelStrut,
            ClampConduit,
            DoubleStrapHanger,
            DoubleSupportHanger,
            FiveTierTrapezeHanger,
            FourTierTrapezeHanger,
            GrippleCable,
            GrippleEyeletEndFitting,
            GrippleRetrofitBracket,
            GrippleRodStiffener,
            GrippleSeismicKit,
            GrippleStandardBracket,
            GTPPoint,
            HangerTagPointMark,
            HangerTagPrefabID,
            HangerTagPrefabIDTotalLoadPointLoad1PointLoad2,
            Hardware,
            NoneFamily,
            OneTierTrapezeHanger,
            RoundHangerStrap,
            RoundTwoPieceStrapDoubleSupport,
            SeismicSupport,
            SingleStrapHanger,
            SingleSupportHanger,
            StandardClevis,
            StandardClevisWithRoller,
            SteelAnchorWeldLug,
            SteelAngleLStrut,
            Strap,
            ThreadedRod,
            ThreadedRodStiffened,
            ThreeTierTrapezeHanger,
            BrimetoPoint,
            TwoTierTrapezeHanger
        };

        /// <summary>
        /// Eleven names: the strap and support hangers, the five trapeze tiers and the two seismic
        /// families.
        /// </summary>
        internal static HashSet<string> HangerFamilies = new HashSet<string>
        {
            DoubleStrapHanger,
            DoubleSupportHanger,
            FiveTierTrapezeHanger,
            FourTierTrapezeHanger,
            GrippleSeismicKit,
            OneTierTrapezeHanger,
            SeismicSupport,
            SingleStrapHanger,
            SingleSupportHanger,
            ThreeTierTrapezeHanger,
            TwoTierTrapezeHanger
        };

        /// <summary>
        /// Both entries are also in HangerFamilies, so a hanger test alone cannot tell seismic
        /// hangers from the rest; this set is what separates them.
        /// </summary>
        internal static HashSet<string> SeismicFamilies = new HashSet<string>
        {
            GrippleSeismicKit,
            SeismicSupport
        };

    }
}
