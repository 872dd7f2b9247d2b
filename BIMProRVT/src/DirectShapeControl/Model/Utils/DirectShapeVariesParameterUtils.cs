/*
 * Collapses a set of selected hanger, rod, wire, strap and trapeze models into one model, where
 * each property keeps its shared value or becomes a marker meaning the values differ. The
 * SetSimpleParametersTo methods fill a target object. Some first set typed properties through the
 * GetVariesValue overloads. Then all of them pass the target to
 * VariesParameterUtils.SetSimpleVariesParameters with the shared VariesSettings. Every
 * GetVariesValue overload keeps one rule: if the input has exactly one distinct value it returns
 * that value, otherwise a type-specific fallback.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Static;
using DirectShapeModel;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using BradeLia.Net.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using RodTopHardware = DirectShapeModel.Enums.RodTopHardware;

namespace DirectShapeControl.Model.Utils;

internal class DirectShapeVariesParameterUtils
{
    /// <summary>
    /// Built once from constants and handed to every SetSimpleVariesParameters call here, so all
    /// merged models use the same varies markers.
    /// </summary>
    private static readonly VariesParametersValues VariesSettings = new(
        Constants.DIFFERENT_VALUES,
        Constants.VARIES_VALUE,
        Constants.Geometry.E,
        Constants.Geometry.E_DIGIT);

    /// <summary>
    /// Delegates entirely to the generic merger. The Type argument tells it which properties to
    /// treat, since viewModel is typed only as HangerSettings.
    /// </summary>
    internal static void SetSimpleParametersToViewModel(IEnumerable<HangerSettings> propertiesArray,
        HangerSettings viewModel, Type hangerSettingsType) => VariesParameterUtils.SetSimpleVariesParameters(propertiesArray, viewModel, hangerSettingsType, VariesSettings);

    internal static void SetSimpleParametersToTrapezeRodModel(IEnumerable<TrapezeRodModel> rods,
        TrapezeRodModel trapezeRodModel)
    {
        // These typed properties are set before the generic pass. If that pass also writes any of
        // them, its value is the one left on the model.
        trapezeRodModel.RodTopHardware = GetVariesValue(rods.Select(r => r.RodTopHardware));
        trapezeRodModel.CloseClampAttachment = GetVariesValue(rods.Select(r => r.CloseClampAttachment));
        trapezeRodModel.BeamType = GetVariesValue(rods.Select(r => r.BeamType));
        trapezeRodModel.CenterBeamAttachment = GetVariesValue(rods.Select(r => r.CenterBeamAttachment));
        trapezeRodModel.SideBeamAttachment = GetVariesValue(rods.Select(r => r.SideBeamAttachment));
        trapezeRodModel.CenterBeamAttachment = GetVariesValue(rods.Select(r => r.CenterBeamAttachment));

        VariesParameterUtils.SetSimpleVariesParameters(rods, trapezeRodModel, typeof(TrapezeRodModel),
            VariesSettings);
    }

    internal static void SetSimpleParametersToTrapezeWireModel(IEnumerable<TrapezeWireModel> wires,
        TrapezeWireModel trapezeWireModel)
    {
        // The same pattern applies to wires. The string SKU falls back to "<direct_varies>" and
        // the enum properties to their VARIES members when the wires disagree.
        trapezeWireModel.WirePrimaryAnchorSKU = GetVariesValue(wires.Select(r => r.WirePrimaryAnchorSKU));
        trapezeWireModel.WireSecondaryAnchorType = GetVariesValue(wires.Select(r => r.WireSecondaryAnchorType));
        trapezeWireModel.WireSize = GetVariesValue(wires.Select(r => r.WireSize));
        VariesParameterUtils.SetSimpleVariesParameters(wires, trapezeWireModel, typeof(TrapezeWireModel),
            VariesSettings);
    }

    internal static void SetSimpleParametersToRodModel(IEnumerable<RodModel> rods, RodModel rodModel)
    {
        // Mirrors the trapeze rod merge for plain rods: the typed properties are resolved first
        // and the generic pass follows.
        rodModel.RodTopHardware = GetVariesValue(rods.Select(r => r.RodTopHardware));
        rodModel.CloseClampAttachment = GetVariesValue(rods.Select(r => r.CloseClampAttachment));
        rodModel.BeamType = GetVariesValue(rods.Select(r => r.BeamType));
        rodModel.CenterBeamAttachment = GetVariesValue(rods.Select(r => r.CenterBeamAttachment));
        rodModel.SideBeamAttachment = GetVariesValue(rods.Select(r => r.SideBeamAttachment));
        rodModel.CenterBeamAttachment = GetVariesValue(rods.Select(r => r.CenterBeamAttachment));

        VariesParameterUtils.SetSimpleVariesParameters(rods, rodModel, typeof(RodModel), VariesSettings);
    }

    internal static void SetSimpleParametersToStrapUpperAttachmentSettings(
        IEnumerable<StrapUpperAttachmentSettings> settingsList, StrapUpperAttachmentSettings settings)
    {
        // For strap settings, only rod top hardware, clamp attachment and beam type are merged
        // explicitly. Everything else is left to the generic pass.
        settings.RodTopHardware = GetVariesValue(settingsList.Select(r => r.RodTopHardware));
        settings.CloseClampAttachment = GetVariesValue(settingsList.Select(r => r.CloseClampAttachment));
        settings.BeamType = GetVariesValue(settingsList.Select(r => r.BeamType));
        VariesParameterUtils.SetSimpleVariesParameters(settingsList, settings,
            typeof(StrapUpperAttachmentSettings), VariesSettings);
    }

    /// <summary>
    /// Wire models have no typed properties resolved here, so the generic merger handles all of
    /// them.
    /// </summary>
    internal static void SetSimpleParametersToWireModel(IEnumerable<WireModel> wires, WireModel wireModel) => VariesParameterUtils.SetSimpleVariesParameters(wires, wireModel, typeof(WireModel), VariesSettings);

    internal static TrapezeModel SetSimpleParametersToTrapezeModel(IEnumerable<TrapezeModel> trapezes)
    {
        // Unlike the other methods, this one builds and returns a new model. Type is set in the
        // initializer, before the generic pass runs on it.
        var newModel = new TrapezeModel
        {
            Type = GetVariesValue(trapezes.Select(t => t.Type))
        };

        VariesParameterUtils.SetSimpleVariesParameters(trapezes, newModel, typeof(TrapezeModel),
            VariesSettings);
        // TierSize is assigned after the generic pass, so this result stands even if the pass also
        // wrote TierSize. For example, tiers A, A, B give VARIES.
        newModel.TierSize = GetVariesValue(trapezes.Select(t => t.TierSize));

        // Combine and split info are reset to defaults on the merged model rather than copied from
        // any input.
        newModel.SetupDefaultCombineInfo();
        newModel.SetupDefaultSplitInfo();

        // Takes the MEP ids of the first trapeze only. An empty input, or a first trapeze whose
        // MepIds is null, gives an empty collection.
        newModel.MepIds = trapezes.FirstOrDefault()?.MepIds ?? [];

        return newModel;
    }

    #region Channel

    /// <summary>
    /// ["A","A"] gives "A", while ["A","B"] gives "&lt;direct_varies&gt;". An empty input has zero
    /// distinct values, so it also yields "&lt;direct_varies&gt;". Distinct is deferred, so Count
    /// and FirstOrDefault each enumerate the source again.
    /// </summary>
    internal static string GetVariesValue(IEnumerable<string> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : "<direct_varies>";
    }

    /// <summary>
    /// Enum overloads follow the string rule, with the enum's own VARIES member as the fallback; an
    /// empty sequence also returns that member.
    /// </summary>
    internal static TrapezeHangerTierTypes GetVariesValue(IEnumerable<TrapezeHangerTierTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : TrapezeHangerTierTypes.VARIES;
    }

    internal static TrapezeHangerTypes GetVariesValue(IEnumerable<TrapezeHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : TrapezeHangerTypes.VARIES;
    }

    #endregion

    #region general

    internal static ClevisHangerTypes GetVariesValue(IEnumerable<ClevisHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : ClevisHangerTypes.VARIES;
    }

    /// <summary>
    /// Same single-distinct-value rule, with JHangerTypes.VARIES as the fallback.
    /// </summary>
    internal static JHangerTypes GetVariesValue(IEnumerable<JHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : JHangerTypes.VARIES;
    }

    internal static FullStrapHangerTypes GetVariesValue(IEnumerable<FullStrapHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : FullStrapHangerTypes.VARIES;
    }

    internal static HalfStrapHangerTypes GetVariesValue(IEnumerable<HalfStrapHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : HalfStrapHangerTypes.VARIES;
    }

    internal static RoundStrapHangerTypes GetVariesValue(IEnumerable<RoundStrapHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : RoundStrapHangerTypes.VARIES;
    }

    /// <summary>
    /// Band hanger types follow the same rule, falling back to BandHangerTypes.VARIES.
    /// </summary>
    internal static BandHangerTypes GetVariesValue(IEnumerable<BandHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : BandHangerTypes.VARIES;
    }

    internal static PipeRollerHangerTypes GetVariesValue(IEnumerable<PipeRollerHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : PipeRollerHangerTypes.VARIES;
    }

    internal static PipeConduitClampHangerTypes GetVariesValue(IEnumerable<PipeConduitClampHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : PipeConduitClampHangerTypes.VARIES;
    }

    internal static AdjustableSwivelRingHangerTypes GetVariesValue(IEnumerable<AdjustableSwivelRingHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : AdjustableSwivelRingHangerTypes.VARIES;
    }

    internal static CableStrapHangerTypes GetVariesValue(IEnumerable<CableStrapHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : CableStrapHangerTypes.VARIES;
    }

    /// <summary>
    /// Equality here comes from RodAttachmentSettingsComparer, not the type's default, and with one
    /// group the first element seen is returned. Mixed or empty input yields a new settings object
    /// pairing RodAttachment.VARIES with Constants.INVALID_GUID.
    /// </summary>
    internal static RodAttachmentSettings GetVariesValue(IEnumerable<RodAttachmentSettings> values)
    {
        var distinctValues = values.Distinct(new RodAttachmentSettingsComparer());
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : new(RodAttachment.VARIES, Constants.INVALID_GUID) ;
    }

    internal static RodTopHardware GetVariesValue(IEnumerable<RodTopHardware> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : RodTopHardware.VARIES;
    }

    /// <summary>
    /// Unlike most overloads, disagreement or empty input maps to SideTopClampAttachment.None
    /// rather than a VARIES member. So mixed input and input that is None everywhere produce the
    /// same result.
    /// </summary>
    internal static SideTopClampAttachment GetVariesValue(IEnumerable<SideTopClampAttachment> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : SideTopClampAttachment.None;
    }

    /// <summary>
    /// Beam types behave the same way: differing or empty input returns BeamTypes.None.
    /// </summary>
    internal static BeamTypes GetVariesValue(IEnumerable<BeamTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : BeamTypes.None;
    }

    /// <summary>
    /// Rotations fall back to HangerFittingRotation.VARIES when the inputs disagree.
    /// </summary>
    internal static HangerFittingRotation GetVariesValue(IEnumerable<HangerFittingRotation> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : HangerFittingRotation.VARIES;
    }

    internal static WireSecondaryAnchorTypes GetVariesValue(IEnumerable<WireSecondaryAnchorTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : WireSecondaryAnchorTypes.VARIES;
    }

    internal static SplitRingHangerTypes GetVariesValue(IEnumerable<SplitRingHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : SplitRingHangerTypes.VARIES;
    }

    internal static TearDropHangerTypes GetVariesValue(IEnumerable<TearDropHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : TearDropHangerTypes.VARIES;
    }

    /// <summary>
    /// Differing or empty sizes fall back to a fixed ChannelSize built from 0.25, 0.25 and 0.03
    /// instead of a marker member.
    /// </summary>
    internal static ChannelSize GetVariesValue(IEnumerable<ChannelSize> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1 ? distinctValues.FirstOrDefault() : new ChannelSize(0.25, 0.25, 0.03);
    }

    internal static SplitRingStrapHangerTypes GetVariesValue(IEnumerable<SplitRingStrapHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : SplitRingStrapHangerTypes.VARIES;
    }

    internal static InsulationInsertsTypes GetVariesValue(IEnumerable<InsulationInsertsTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : InsulationInsertsTypes.VARIES;
    }

    /// <summary>
    /// Lengths are compared by Length's own equality. When they differ, the result is a Length
    /// holding Constants.VARIES_VALUE in fractional foot-inches units.
    /// </summary>
    internal static Length GetVariesValue(IEnumerable<Length> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : new Length(Constants.VARIES_VALUE, LengthUnits.FractionalFootInches);
    }

    /// <summary>
    /// The last overload keeps the same rule, with CableSquareLockHangerTypes.VARIES as the
    /// fallback.
    /// </summary>
    internal static CableSquareLockHangerTypes GetVariesValue(IEnumerable<CableSquareLockHangerTypes> values)
    {
        var distinctValues = values.Distinct();
        return distinctValues.Count() == 1
            ? distinctValues.FirstOrDefault()
            : CableSquareLockHangerTypes.VARIES;
    }
    #endregion
}
