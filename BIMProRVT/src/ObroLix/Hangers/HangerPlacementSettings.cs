/*
 * Holds the list of hanger placement rules persisted as XML, and upgrades settings written in two
 * older schemas. GetPreviousType names the older settings type for a given version.
 * BuildFromOldVersion takes an instance of either older type and converts each old rule into a
 * current HangerPlacementRule. Each conversion runs in its own try block, so one failing rule is
 * logged and dropped while the others still load. Both converters switch all four filter flags on,
 * and both translate the old insulation option the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.XMLSettings;
using OldRule_3_7_2 = ObroLix.Hangers.OldSettings._3_7_2;
using OldRule_3_5_1 = ObroLix.Hangers.OldSettings._3_5_1;

namespace ObroLix.Hangers
{
    public class HangerPlacementSettings : ISettingsXML, IClassForwardsCompatible
    {
        public BRADELIA_Version SettingsVersion { get; set; }

        public List<HangerPlacementRule> HangerPlacementRules { get; set; } = new List<HangerPlacementRule>();

        public BRADELIA_Version MiniumCompatibleVersion => new BRADELIA_Version(3, 8, 0, 0);

        #region Methods

        public Type GetPreviousType(BRADELIA_Version version)
        {
            if (version.IsOlderThan(new BRADELIA_Version(3, 7, 2, 0)))
                return typeof(OldRule_3_5_1.HangerPlacementSettings);

            return typeof(OldRule_3_7_2.HangerPlacementSettings);
        }

        /// <summary>
        /// Any other type of oldClass leaves the rules unchanged. The 3.5.1 branch clears existing
        /// rules first; the 3.7.2 branch appends to whatever rules the list already holds.
        /// </summary>
        public void BuildFromOldVersion<T>(T oldClass, string folderPath)
        {
            if (oldClass is OldRule_3_5_1.HangerPlacementSettings hpRule)
            {
                HangerPlacementRules.Clear();

                foreach (OldRule_3_5_1.HangerPlacementRule _oldRule in hpRule.HangerPlacementRules)
                    addRuleFromOldSettingsRule(() => getNewRuleFromOld_3_5_1_HangerRule(_oldRule));
            }
            else if (oldClass is OldRule_3_7_2.HangerPlacementSettings hpRule2)
            {
                foreach (OldRule_3_7_2.HangerPlacementRule _oldRule in hpRule2.HangerPlacementRules)
                    addRuleFromOldSettingsRule(() => getNewRuleFromOld_3_7_0_HangerRule(_oldRule));
            }
        }

        /// <summary>
        /// A null result is skipped. An exception is logged, and that one rule is lost while the
        /// calling loop carries on.
        /// </summary>
        private void addRuleFromOldSettingsRule(Func<HangerPlacementRule> oldRuleToNewFuction)
        {
            try
            {
                HangerPlacementRule newRule = oldRuleToNewFuction.Invoke();

                if (newRule != null)
                    HangerPlacementRules.Add(newRule);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e, "Failed to create a new rule from old rule");
            }
        }

        /// <summary>
        /// The 3.5.1 schema stored plain numbers, so each is wrapped in a Length with an assumed
        /// unit: lengths, offsets, spacing and extensions in foot-inches; sizes and bearer values
        /// in inches. The service and material filters are the inverse of the old "all selected"
        /// flags, so AllServicesSelected true gives FiltersByService false. A true
        /// HasOffsetFromEnds maps to Run and a false one to Straight; a true
        /// DistributeHangersEvenly maps to Evenly and a false one to Spacing.
        /// </summary>
        private HangerPlacementRule getNewRuleFromOld_3_5_1_HangerRule(OldRule_3_5_1.HangerPlacementRule _oldRule)
        {
            var _newRule = new HangerPlacementRule()
            {
                IsSelected = _oldRule.IsSelected,
                RuleName = _oldRule.RuleName,
                Hanger = _oldRule.Hanger,
                HangerRod = _oldRule.HangerRod,
                HangerRodId = _oldRule.HangerRodId,
                IsRack = _oldRule.IsRack,
                FiltersByService = !_oldRule.AllServicesSelected,
                FiltersByMaterial = !_oldRule.AllMaterialsSelected,
                FilterByInsulation = true,
                FilterByLengthOfStraight = true,
                FilterBySize_Round = true,
                FilterBySize_Rect = true,
                MinStraightLength = new Length(_oldRule.MinStraightLength, LengthUnits.FractionalFootInches),
                MinRoundSize = new Length(_oldRule.MinRoundSize, LengthUnits.FractionalInches),
                MaxRoundSize = new Length(_oldRule.MaxRoundSize, LengthUnits.FractionalInches),
                MinRectWidth = new Length(_oldRule.MinRectWidth, LengthUnits.FractionalInches),
                MinRectHeight = new Length(_oldRule.MinRectHeight, LengthUnits.FractionalInches),
                MaxRectWidth = new Length(_oldRule.MaxRectWidth, LengthUnits.FractionalInches),
                MaxRectHeight = new Length(_oldRule.MaxRectHeight, LengthUnits.FractionalInches),
                HangerOffsetOption = _oldRule.HasOffsetFromEnds ? HangerOffsetOptions.Run : HangerOffsetOptions.Straight,
                OffsetFromEndLength = new Length(_oldRule.OffsetFromEnds, LengthUnits.FractionalFootInches),
                HangerSpacingOption = _oldRule.DistributeHangersEvenly ? HangerSpacingOptions.Evenly : HangerSpacingOptions.Spacing,
                HangerSpacing = new Length(_oldRule.HangerSpacing, LengthUnits.FractionalFootInches),
                NumberOfHangers = _oldRule.NumberOfHangers,
                AttachRodsToStructure = _oldRule.AttachRodsToStructure,
                RodEdgeToElementEdge = new Length(_oldRule.RodEdgeToElementEdge, LengthUnits.FractionalInches),
                RodCenterToBearerEnd = new Length(_oldRule.RodCenterToBearerEnd, LengthUnits.FractionalInches),
                RoundBearerLength = _oldRule.RoundBearerLength,
                BearerLengthRounding = new Length(_oldRule.BearerLengthRounding, LengthUnits.FractionalInches),
                SuffixNumber = _oldRule.SuffixNumber,
                AddAttachment = _oldRule.AddAttachment,
                AttachmentDescription = _oldRule.AttachmentDescription,
                RodExtensionLength = new Length(_oldRule.RodExtensionLength, LengthUnits.FractionalFootInches),
                AreaOfInfluenceDiameter = new Length(_oldRule.AreaOfInfluenceDiameter, LengthUnits.FractionalFootInches),
                ShowAreaOfInfluence = _oldRule.ShowAreaOfInfluence
            };

            // Old services and materials are added one by one to the new rule's own lists; a null
            // or empty old list leaves those lists untouched.
            if (_oldRule.Services?.Any() == true)
                _oldRule.Services.ForEach(x => { _newRule.Services.Add(x); });

            if (_oldRule.Materials?.Any() == true)
                _oldRule.Materials.ForEach(x => { _newRule.Materials.Add(x); });

            // The old single prefix becomes the only name part, with order 1 and no delimiter.
            _newRule.HangerNameParts.Add(new HangerNamePart
            {
                TextEntryValue = _oldRule.Prefix,
                Delimiter = "",
                Order = 1
            });

            // The new enum has no "Both" value, so Both turns off insulation filtering and stores
            // None. Any other value is matched by parsing the old value's description text,
            // ignoring case, as a new enum name; text that matches nothing gives None.
            if (_oldRule.ElementInsulation == OldRule_3_5_1.InsulationOptions.Both)
            {
                _newRule.FilterByInsulation = false;
                _newRule.ElementInsulation = InsulationOptions.None;
            }
            else
                _newRule.ElementInsulation = Enum.TryParse(_oldRule.ElementInsulation.GetDescription(), true, out
                    InsulationOptions insulationOption)
                    ? insulationOption
                    : InsulationOptions.None;

            return _newRule;
        }

        /// <summary>
        /// The 3.7.2 schema already holds typed Length and option values, so these are assigned
        /// straight across. Only this path carries the field point and parallel run grouping
        /// settings; the four filter flags are still switched on.
        /// </summary>
        private HangerPlacementRule getNewRuleFromOld_3_7_0_HangerRule(OldRule_3_7_2.HangerPlacementRule _oldRule)
        {
            var _newRule = new HangerPlacementRule()
            {
                IsSelected = _oldRule.IsSelected,
                RuleName = _oldRule.RuleName,
                Hanger = _oldRule.Hanger,
                HangerRod = _oldRule.HangerRod,
                HangerRodId = _oldRule.HangerRodId,
                IsRack = _oldRule.IsRack,
                FiltersByService = _oldRule.FiltersByService,
                Services = _oldRule.Services,
                FiltersByMaterial = _oldRule.FiltersByMaterial,
                Materials = _oldRule.Materials,
                FilterByInsulation = true,
                FilterByLengthOfStraight = true,
                FilterBySize_Round = true,
                FilterBySize_Rect = true,
                MinStraightLength = _oldRule.MinStraightLength,
                MinRoundSize = _oldRule.MinRoundSize,
                MaxRoundSize = _oldRule.MaxRoundSize,
                MinRectWidth = _oldRule.MinRectWidth,
                MinRectHeight = _oldRule.MinRectHeight,
                MaxRectWidth = _oldRule.MaxRectWidth,
                MaxRectHeight = _oldRule.MaxRectHeight,
                HangerOffsetOption = _oldRule.HangerOffsetOption,
                OffsetFromEndLength = _oldRule.OffsetFromEndLength,
                HangerSpacingOption = _oldRule.HangerSpacingOption,
                HangerSpacing = _oldRule.HangerSpacing,
                NumberOfHangers = _oldRule.NumberOfHangers,
                AttachRodsToStructure = _oldRule.AttachRodsToStructure,
                RodEdgeToElementEdge = _oldRule.RodEdgeToElementEdge,
                RodCenterToBearerEnd = _oldRule.RodCenterToBearerEnd,
                RoundBearerLength = _oldRule.RoundBearerLength,
                BearerLengthRounding = _oldRule.BearerLengthRounding,
                SuffixNumber = _oldRule.SuffixNumber,
                HangerNameParts = _oldRule.HangerNameParts,
                AddAttachment = _oldRule.AddAttachment,
                AttachmentDescription = _oldRule.AttachmentDescription,
                RodExtensionLength = _oldRule.RodExtensionLength,
                AreaOfInfluenceDiameter = _oldRule.AreaOfInfluenceDiameter,
                ShowAreaOfInfluence = _oldRule.ShowAreaOfInfluence,
                AddFieldPoint = _oldRule.AddFieldPoint,
                FieldPoint_Status = _oldRule.FieldPoint_Status,
                FieldPoint_NamingPrefix = _oldRule.FieldPoint_NamingPrefix,
                FieldPoint_StartNumber = _oldRule.FieldPoint_StartNumber,
                FieldPoint_Description = _oldRule.FieldPoint_Description,
                FieldPoint_AppendData = _oldRule.FieldPoint_AppendData,
                ParallelRunGroupingRule = _oldRule.ParallelRunGroupingRule
            };

            // Insulation is translated in the same way as in the 3.5.1 path above.
            if (_oldRule.ElementInsulation == OldRule_3_7_2.InsulationOptions.Both)
            {
                _newRule.FilterByInsulation = false;
                _newRule.ElementInsulation = InsulationOptions.None;
            }
            else
                _newRule.ElementInsulation = Enum.TryParse(_oldRule.ElementInsulation.GetDescription(), true, out
                    InsulationOptions insulationOption)
                    ? insulationOption
                    : InsulationOptions.None;

            return _newRule;
        }

        #endregion Methods
    }
}
