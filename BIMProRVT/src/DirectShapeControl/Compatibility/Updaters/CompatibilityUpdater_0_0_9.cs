/*
 * Moves hanger settings from 0.0.9 to 0.0.10 by copying per-hanger fields into the single
 * Condition object. That condition then becomes the one entry of the Conditions list. Which fields
 * are copied depends on the interfaces the concrete settings type implements, and several branches
 * may apply to one object. Rollback takes the first condition back as Condition. Both methods end
 * by rewriting the hanger properties from the settings.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Utils;
using BradeLia.Revit.PropertyData;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    internal class CompatibilityUpdater_0_0_9 : ICompatibilityUpdater
    {
        public int Order => 9;

        public string FromVersion => "0.0.9";

        public string ToVersion => "0.0.10";

        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            if (!hangerSettings.Version.Equals(ToVersion))
            {
                hangerSettings.Version = ToVersion;
                hangerSettings.Condition.HangerType = hangerSettings.ClassHangerType;
                hangerSettings.Condition.SpacingAndOffsets = hangerSettings.SpacingAndOffsets.Clone();
                // Multi-hanger settings take channel depth and washer from the first trapeze only.
                // With no trapezes they fall back to 0 and an empty string.
                if (hangerSettings is IMultiHangerSettings multiSettings)
                {
                    hangerSettings.Condition.ChannelDepth = multiSettings.Trapezes.FirstOrDefault()?.ChannelDepth ?? 0;
                    hangerSettings.Condition.Rule = multiSettings.Rule.Clone();
                    hangerSettings.Condition.HangerWasher = multiSettings.Trapezes.FirstOrDefault()?.HangerWasher ?? string.Empty;
                }
                // The strut value is stored as the condition's rod offset.
                if (hangerSettings is TrapezeHangerSettings trapSettings)
                {
                    hangerSettings.Condition.ClampType = trapSettings.ClampType;
                    hangerSettings.Condition.RodOffset = trapSettings.Strut;
                }
                // Rod diameter comes from the first rod entry, or 0 when there are none.
                if (hangerSettings is IHasRods rodSettings)
                {
                    hangerSettings.Condition.RodDiameter = rodSettings.RodsData.FirstOrDefault()?.Diameter ?? 0;
                }
                // Runs after the multi-hanger branch, so for a type that implements both, this
                // washer overwrites the one taken from the first trapeze.
                if (hangerSettings is IWasherStyled washerSettings)
                {
                    hangerSettings.Condition.HangerWasher = washerSettings.HangerWasher;
                }

                // A missing IncludeInsulation value is stored as false.
                hangerSettings.Condition.IncludeInsulation = hangerSettings.IncludeInsulation ?? false;
                if (hangerSettings is IInsulationInsertable insInsertSettings)
                {
                    hangerSettings.Condition.InsulationInsert = insInsertSettings.InsulationInsert;
                }

                // Replaces any existing Conditions with a list holding only this condition.
                // Condition still refers to the same object, so both paths reach one instance.
                hangerSettings.Conditions = new List<HangerSettingsConditions>() { hangerSettings.Condition };
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            // No version guard, so this runs whatever the current version is.
            hangerSettings.Version = FromVersion;
            // Prefers the first entry of Conditions. If that list is empty, it keeps the current
            // Condition, and if that is null too, it starts from a new empty one.
            hangerSettings.Condition = hangerSettings.Conditions.FirstOrDefault() ?? hangerSettings.Condition ?? new HangerSettingsConditions();
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }
    }
}
