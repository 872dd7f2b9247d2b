/*
 * Maps each family file type to the name of its Revit family file, and maps names back to types.
 * GetFileName and GetLocalPath turn a type into a file name or into a full path under a
 * per-Revit-version subfolder. GetFamilyFileType finds the type for a family name given with or
 * without the .rfa extension. FamilyNames lists every mapped name without its extension.
 */
using ObroLix.HELPERS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SydeNor.Data
{
    public static class FamilyFilePath
    {
        /// <summary>
        /// Serves as the single source for lookups in both directions. Each value must stay unique,
        /// because GetFamilyFileType returns the first type whose file name matches. Every value
        /// must also end in .rfa, or FamilyNames and extension-less lookups will not work.
        /// </summary>
        private static Dictionary<FamilyFileType, string> _nameMap = new Dictionary<FamilyFileType, string>()
        {
            { FamilyFileType.AnchorAtomicPlusUndercut, "BRATERIO Atomic+ Undercut.rfa" },
            { FamilyFileType.AnchorDDIPlus, "BRATERIO DDI+.rfa" },
            { FamilyFileType.DoubleStrapHanger, "BRATERIO DST.rfa" },
            { FamilyFileType.DoubleSupportHanger, "BRATERIO DVS.rfa" },
            { FamilyFileType.HangerTagPointMark, "BRATERIO Hanger Tag - Point Mark.rfa" },
            { FamilyFileType.HangerTagPrefabID, "BRATERIO Hanger Tag - Prefab ID.rfa" },
            { FamilyFileType.HangerTagPrefabIDTotalLoadPointLoad1PointLoad2, "BRATERIO Hanger Tag - Prefab ID-Total Load-Point Load 1-Point Load 2.rfa" },
            { FamilyFileType.AnchorHangermatePlusConcrete, "BRATERIO Hangermate+ Concrete.rfa" },
            { FamilyFileType.AnchorHangermatePlusSteel, "BRATERIO Hangermate+ Steel.rfa" },
            { FamilyFileType.AnchorHangermatePlusWood, "BRATERIO Hangermate+ Wood.rfa" },
            { FamilyFileType.AnchorMiniUndercutPlus, "BRATERIO Mini Undercut+.rfa" },
            { FamilyFileType.AnchorPin, "BRATERIO Pin.rfa" },
            { FamilyFileType.AnchorPowerBoltPlus, "BRATERIO Power Bolt+.rfa" },
            { FamilyFileType.AnchorPowerStudSD1, "BRATERIO Power-Stud SD1.rfa" },
            { FamilyFileType.AnchorPowerStudSD2, "BRATERIO Power-Stud SD2.rfa" },
            { FamilyFileType.AnchorPowerStudSD4, "BRATERIO Power-Stud SD4.rfa" },
            { FamilyFileType.AnchorPowerStudSD6, "BRATERIO Power-Stud SD6.rfa" },
            { FamilyFileType.AnchorPowerStudPlusHD5, "BRATERIO Power-Stud+ HD5.rfa" },
            { FamilyFileType.OneTierTrapezeHanger, "BRATERIO RT-01.rfa" },
            { FamilyFileType.TwoTierTrapezeHanger, "BRATERIO RT-02.rfa" },
            { FamilyFileType.ThreeTierTrapezeHanger, "BRATERIO RT-03.rfa" },
            { FamilyFileType.FourTierTrapezeHanger, "BRATERIO RT-04.rfa" },
            { FamilyFileType.FiveTierTrapezeHanger, "BRATERIO RT-05.rfa" },
            { FamilyFileType.AnchorScrewBoltPlus, "BRATERIO Screw Bolt+.rfa" },
            { FamilyFileType.SeismicSupport, "BRATERIO Seismic Support.rfa" },
            { FamilyFileType.AnchorSnakePlus, "BRATERIO Snake+.rfa" },
            { FamilyFileType.SingleStrapHanger, "BRATERIO SST.rfa" },
            { FamilyFileType.SingleSupportHanger, "BRATERIO SVS.rfa" },
            { FamilyFileType.AnchorVertigoPlusConcrete, "BRATERIO Vertigo+ Concrete.rfa" },
            { FamilyFileType.AnchorVertigoPlusSteel, "BRATERIO Vertigo+ Steel.rfa" },
            { FamilyFileType.AnchorVertigoPlusWood, "BRATERIO Vertigo+ Wood.rfa" },
            { FamilyFileType.AnchorWedgeBoltPlus, "BRATERIO Wedge Bolt+.rfa" },
            { FamilyFileType.AnchorWoodKnocker2, "BRATERIO Wood Knocker 2.rfa" },
            { FamilyFileType.GrippleRodStiffener, "Gripple Rod Stiffener.rfa" },
            { FamilyFileType.GrippleSeismicKit, "Gripple Seismic Kit.rfa" },
            { FamilyFileType.Cable, "HW Cable.rfa" },
            { FamilyFileType.ClampConduit, "HW Hanger Clamp - Conduit.rfa" },
            { FamilyFileType.RoundHangerStrap, "HW Hanger Clamp - Round Hanger Strap.rfa" },
            { FamilyFileType.RoundTwoPieceStrapDoubleSupport, "HW Hanger Clamp - Round Two Piece Strap Double Support.rfa" },
            { FamilyFileType.StandardClevis, "HW Hanger Clamp - Standard Clevis.rfa" },
            { FamilyFileType.StandardClevisWithRoller, "HW Hanger Clamp - Standard Clevis With Roller.rfa" },
            { FamilyFileType.SteelAngleLStrut, "HW Steel Angle - L.rfa" },
            { FamilyFileType.SteelAnchorWeldLug, "HW Steel Weld Lug.rfa" },
            { FamilyFileType.Strap, "HW Strap.rfa" },
            { FamilyFileType.ThreadedRodStiffened, "HW Threaded Rod - Stiffened.rfa" },
            { FamilyFileType.NoneFamily, "None.rfa" },
        };
        /// <summary>
        /// Static field initializers run in declaration order, so this must stay below _nameMap or
        /// it would read a null dictionary. Replace strips the extension, e.g. "HW Strap.rfa"
        /// becomes "HW Strap".
        /// </summary>
        internal static List<string> FamilyNames = _nameMap.Values.Select(p => p.Replace(".rfa", "")).ToList();

        /// <summary>
        /// Joins resourceFolderPath, then the Revit version number folder, then the file name. For
        /// an unmapped type the file name is empty, and Path.Combine yields just the version
        /// folder.
        /// </summary>
        internal static string GetLocalPath(string resourceFolderPath, FamilyFileType familyFileType)
        {
            return System.IO.Path.Combine(resourceFolderPath, ObroLix.HELPERS.Application.FabPro1.RevitVersionNumber, GetFileName(familyFileType));
        }
        public static string GetFileName(FamilyFileType familyFileType)
        {
            // An unmapped type returns an empty string rather than throwing, unlike the reverse
            // lookup in GetFamilyFileType.
            string rv = string.Empty;
            if (_nameMap.ContainsKey(familyFileType))
            {
                rv = _nameMap[familyFileType];
            }
            return rv;
        }

        /// <summary>
        /// Matching ignores case on both sides. With nameHasExtension false, ".rfa" is appended
        /// first, so "hw strap" becomes "hw strap.rfa" and matches Strap.
        /// </summary>
        public static FamilyFileType GetFamilyFileType(string familyName, bool nameHasExtension)
        {
            var searchName = (familyName + ".rfa").ToLower();
            // With nameHasExtension true, the name is compared as given, so a name lacking ".rfa"
            // finds no match and throws.
            if (nameHasExtension) searchName = familyName.ToLower();

            foreach (var pair in _nameMap)
            {
                if (pair.Value.ToLower() == searchName)
                {
                    return pair.Key;
                }
            }
            // An unknown name throws instead of returning a default type, so callers passing names
            // from outside this map must catch ArgumentOutOfRangeException.
            throw new ArgumentOutOfRangeException($"Unexpected {nameof(familyName)},  {familyName}");
        }



    }
}
