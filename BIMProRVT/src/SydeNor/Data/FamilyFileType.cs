/*
 * Members are in alphabetical order apart from NoneFamily at the end, and none has an explicit
 * value, so each member's number is its position in the list.
 */
namespace SydeNor.Data
{
   /// <summary>
   /// Types of family assets, one for each provided Revit family.
   /// </summary>
   public enum FamilyFileType
   {
      /// <summary>
      /// Values run from 0 here to 45 at NoneFamily, and adding a member in its alphabetical place
      /// renumbers every member after it.
      /// </summary>
      AnchorAtomicPlusUndercut,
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
      ClampConduit,
      DoubleStrapHanger,
      DoubleSupportHanger,
      FiveTierTrapezeHanger,
      FourTierTrapezeHanger,
      GrippleRodStiffener,
      GrippleSeismicKit,
      HangerTagPointMark,
      HangerTagPrefabID,
      HangerTagPrefabIDTotalLoadPointLoad1PointLoad2,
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
      ThreadedRodStiffened,
      ThreeTierTrapezeHanger,
      TwoTierTrapezeHanger,
      /// <summary>
      /// As the last member this is 45 and not 0, so a default value is the first anchor and not
      /// NoneFamily.
      /// </summary>
      NoneFamily,
   }

}
