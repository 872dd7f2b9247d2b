/*
 * Holds the exact family name strings this code recognizes, along with two lookup sets: a small
 * helper subset and a set holding every name. Both HashSets use the default ordinal,
 * case-sensitive string comparison, so a name must match character for character, including
 * underscores and case. Most names start with FabPro_, but two field point names use an m_ prefix,
 * so a prefix test misses them while AllFamilies still finds them.
 */
using System.Collections.Generic;

namespace BradeLia.Common.Constants
{
  internal static class BIMProFamilies
  {
    /// <summary>
    /// Every constant also appears in AllFamilies; a new constant has to be added there by hand, or
    /// set lookups will not see it.
    /// </summary>
    public const string FabProAttachment = "FabPro_Attachment";
    public const string FabProBox = "FabPro_Box";
    /// <summary>
    /// The six CutSheet and six SpoolData names differ only by their size suffix, and each suffix
    /// is a separate name that has to be listed on its own.
    /// </summary>
    public const string FabProCutSheet_11x17 = "FabPro_CutSheet_11x17";
    public const string FabProCutSheet_18x24 = "FabPro_CutSheet_18x24";
    public const string FabProCutSheet_24x36 = "FabPro_CutSheet_24x36";
    public const string FabProCutSheet_30x42 = "FabPro_CutSheet_30x42";
    public const string FabProCutSheet_36x48 = "FabPro_CutSheet_36x48";
    public const string FabProCutSheet_8x11 = "FabPro_CutSheet_8x11";
    public const string FabProDistanceToGrid = "FabPro_DistanceToGrid";
    public const string FabProFieldPoint = "FabPro_FieldPoint";
    /// <summary>
    /// These two break the FabPro_ prefix pattern and sit beside the older field point name; all
    /// three are in AllFamilies.
    /// </summary>
    public const string FabProFieldPointNew = "m_FieldPoint";
    public const string FabProBrateRioRoboticsFieldPoint = "m_BrateRio_Robotics_Point";
    public const string FabProMepTag_FittingMark = "FabPro_MepTag_FittingMark";
    public const string FabProMepTag_JointMark = "FabPro_MepTag_JointMark";
    public const string FabProMepTag_Size = "FabPro_MepTag_Size";
    public const string FabProMepTag_StraightMark = "FabPro_MepTag_StraightMark";
    public const string FabProMissingItem = "FabPro_MissingItem";
    public const string FabProNorthArrow = "FabPro_NorthArrow";
    public const string FabProPlan_TrueNorth = "FabPro_Plan_TrueNorth";
    public const string FabProRectangularSleeve = "FabPro_RectangularSleeve";
    public const string FabProReferencePoint = "FabPro_ReferencePoint";
    public const string FabProReferencePoint_Visible = "FabPro_ReferencePoint_Visible";
    public const string FabProRoundSleeve = "FabPro_RoundSleeve";
    public const string FabProSpoolData_11x17 = "FabPro_SpoolData_11x17";
    public const string FabProSpoolData_18x24 = "FabPro_SpoolData_18x24";
    public const string FabProSpoolData_24x36 = "FabPro_SpoolData_24x36";
    public const string FabProSpoolData_30x42 = "FabPro_SpoolData_30x42";
    public const string FabProSpoolData_36x48 = "FabPro_SpoolData_36x48";
    public const string FabProSpoolData_8x11 = "FabPro_SpoolData_8x11";
    public const string FabProSpoolId = "FabPro_SpoolId";
    public const string FabProSpoolMapSheet_18x24 = "FabPro_SpoolMapSheet_18x24";
    public const string FabProSpoolNameTag = "FabPro_SpoolNameTag";
    public const string FabProViewTitle = "FabPro_ViewTitle";

    /// <summary>
    /// Four names, each also in AllFamilies; because matching is exact, FabProReferencePoint and
    /// FabProReferencePoint_Visible are listed separately.
    /// </summary>
    internal static HashSet<string> HelperFamilies = new HashSet<string>() { FabProSpoolId, FabProReferencePoint, FabProReferencePoint_Visible, FabProBox };

    /// <summary>
    /// Contains all 33 constants declared above and is built once at type initialization; the
    /// leading commas are only layout.
    /// </summary>
    internal static HashSet<string> AllFamilies { get; } = new HashSet<string>()
    {
      FabProAttachment
      ,FabProBox
      ,FabProCutSheet_11x17
      ,FabProCutSheet_18x24
      ,FabProCutSheet_24x36
      ,FabProCutSheet_30x42
      ,FabProCutSheet_36x48
      ,FabProCutSheet_8x11
      ,FabProDistanceToGrid
      ,FabProFieldPoint
      ,FabProFieldPointNew
      ,FabProBrateRioRoboticsFieldPoint
      ,FabProMepTag_FittingMark
      ,FabProMepTag_JointMark
      ,FabProMepTag_Size
      ,FabProMepTag_StraightMark
      ,FabProMissingItem
      ,FabProNorthArrow
      ,FabProPlan_TrueNorth
      ,FabProRectangularSleeve
      ,FabProReferencePoint
      ,FabProReferencePoint_Visible
      ,FabProRoundSleeve
      ,FabProSpoolData_11x17
      ,FabProSpoolData_18x24
      ,FabProSpoolData_24x36
      ,FabProSpoolData_30x42
      ,FabProSpoolData_36x48
      ,FabProSpoolData_8x11
      ,FabProSpoolId
      ,FabProSpoolMapSheet_18x24
      ,FabProSpoolNameTag
      ,FabProViewTitle
    };
  }
}
