/*
 * Keeps anchor family instances in step with the rods of fabrication hangers as hangers are added,
 * modified or deleted. Update sends each updater event to one handler through a dictionary built
 * in the constructor. Each anchor is paired with one rod as a FabPartSupportSystem. Anchors store
 * their hanger's id in OwnerId, and the hanger stores its anchors' ids, joined by '|', in
 * ChildIds. Added hangers find anchors by rod end points and write both links. Modified hangers
 * follow ChildIds to move and resize anchors. Deleted hangers are matched through OwnerId, and
 * their anchors are deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HangerWorksPro.Settings;
using HangerWorksPro_Revit.AnchorPlacement;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.Revit.Extensions;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;

namespace HangerWorksPro_Revit.FabPartHangerUpdating;

internal class FabPartHanger_UpdateManager
{
    /// <summary>
    /// Read through the hanger data pool, so this is the anchor pool that was passed to the
    /// constructor.
    /// </summary>
    internal AnchorSymbolDataPool AnchorData => FabPartHangerDataPool.AnchorSymbolData;
    internal ElementDataPool ElementDataPool { get; }
    /// <summary>
    /// Holds only the Added, Modified and Deleted keys; calling Update with any other event makes
    /// the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    private Dictionary<UpdaterEvent, Action<IEnumerable<ElementId>>> _updaterActions { get; }
    internal FabPartHangerDataPool FabPartHangerDataPool { get; }
    internal Document Doc { get; }


    internal FabPartHanger_UpdateManager(Document doc, AnchorSymbolDataPool anchorDataPool)
    {
        Doc = doc;

        // Created before FabPartHangerDataPool, because that pool takes this one as a constructor
        // argument.
        ElementDataPool = new ElementDataPool(Doc);
        FabPartHangerDataPool = new FabPartHangerDataPool(Doc, ElementDataPool, anchorDataPool);

        _updaterActions = new Dictionary<UpdaterEvent, Action<IEnumerable<ElementId>>>
        {
            { UpdaterEvent.Added, ResetRelatedParameters },
            { UpdaterEvent.Modified, UpdateRelatedSubcomponents },
            { UpdaterEvent.Deleted, DeleteRelatedSubcomponents },
        };
    }


    internal void Update(UpdaterEvent updaterEvent, IEnumerable<ElementId> elements)
    {
        _updaterActions[updaterEvent].Invoke(elements);
    }
    /// <summary>
    /// Anchors are resolved to rods through OwnerId and the anchor index. Anchors that do not
    /// resolve are dropped, and the rest get their cut length and diameter refreshed without being
    /// moved.
    /// </summary>
    internal void UpdateRelatedSubcomponents(List<FamilyInstance> itmAnchorsToUpdate)
    {
        itmAnchorsToUpdate.Select(x => getSupportSystemFromAnchor(x)).Where(x => x != null).ToList()
            .ForEach(x => updateSupportSystemWithoutMovement(x));
    }
    /// <summary>
    /// Returns at once for a null or empty list. Grouping by hanger id lets each hanger's ChildIds
    /// be written once, with all of its anchors.
    /// </summary>
    internal void InitializeRelatedParameters(List<FabPartSupportSystem> supportSystems)
    {
        if (!(supportSystems?.Count > 0)) return;

        var hangerSets = supportSystems.GroupBy(x => x.Rod.Hanger.Id);

        initializeRelatedParameters(hangerSets);
    }
    /// <summary>
    /// Handler for Added. Ids that do not yield a hanger are filtered out by OfType. Anchors are
    /// located by coordinates rather than ChildIds, and those links are then written.
    /// </summary>
    internal void ResetRelatedParameters(IEnumerable<ElementId> hangerIds)
    {
        var hangers = hangerIds.Select(x => FabPartHanger.TryCreate(x, ElementDataPool)).OfType<FabPartHanger>().ToList();
        if (hangers.Count == 0)
            return;

        var supportSystems = getSubcomponents_ByCoordinates(hangers);
        var hangerSets = supportSystems.GroupBy(x => x.Rod.Hanger.Id);

        initializeRelatedParameters(hangerSets);
    }
    private void initializeRelatedParameters(IEnumerable<IGrouping<ElementId, FabPartSupportSystem>> hangerSets)
    {
        // For example, anchors 101 and 102 under one hanger leave that hanger's ChildIds as
        // "101|102".
        foreach (var hangerSet in hangerSets)
        {
            var fabPart = hangerSet.FirstOrDefault(x => x.Rod.Hanger != null)?.Rod.Hanger;
            if (fabPart is null)
            {
                continue;
            }

            var ids = resetSupportSystemParameters(hangerSet);

            var idsText = string.Join("|", ids.Select(x => x.GetValue_Integer()));

            KeyDefs.BradeLia.ChildIds.Set(idsText, fabPart);
        }
    }
    /// <summary>
    /// The group key is the hanger id, and its text goes into each anchor's OwnerId, which is later
    /// parsed back to an integer. The type is set before the parameter writes, so those writes land
    /// on the anchor after any type change.
    /// </summary>
    private List<ElementId> resetSupportSystemParameters(IGrouping<ElementId, FabPartSupportSystem> hangerSet)
    {
        var ownerIdText = hangerSet.Key.ToString();
        var idArray = new List<ElementId>();
        foreach (var item in hangerSet)
        {
            var anchorId = item.Anchor.Id;

            idArray.Add(anchorId);

            KeyDefs.BradeLia.OwnerId.Set(ownerIdText, item.Anchor);


            updateTypeIdToMatchRodIndex(item);
            updateSupportSystemWithoutMovement(item);
        }
        return idArray;
    }
    /// <summary>
    /// Unlike the List&lt;FamilyInstance&gt; overload of UpdateRelatedSubcomponents, null results
    /// are kept, so the output has one entry per anchor in input order.
    /// </summary>
    internal List<FabPartSupportSystem> GetFabPartSupportSystemFromAnchors(List<FamilyInstance> anchors)
    {
        return anchors.Select(x => getSupportSystemFromAnchor(x)).ToList();
    }


    /// <summary>
    /// Handler for Deleted. It matches the integer value of each hanger id against the anchors'
    /// OwnerId text, so the hanger elements themselves are not read.
    /// </summary>
    internal void DeleteRelatedSubcomponents(IEnumerable<ElementId> hangerIds)
    {
        var itmHangers = hangerIds.Select(x => x.GetValue_Integer()).ToHashSet();
        if (itmHangers.Count == 0)
            return;

        var itmAnchor = getSubcomponents_ByOwnerId(itmHangers);
        if (!(itmAnchor?.Count > 0))
            return;

        var anchorIds = itmAnchor.Select(x => x.Id).ToList();

        Doc.Delete(anchorIds);
    }
    /// <summary>
    /// Handler for Modified. It follows each hanger's ChildIds, then moves each anchor to its rod
    /// and refreshes its cut length and diameter.
    /// </summary>
    internal void UpdateRelatedSubcomponents(IEnumerable<ElementId> hangerIds)
    {
        var hangers = hangerIds.Select(x => FabPartHanger.TryCreate(x, ElementDataPool)).OfType<FabPartHanger>().ToList();
        if (hangers.Count == 0)
        {
            return;
        }

        // Entries for ids that did not resolve are null; each update step checks for null with ?.
        // and returns early.
        getSubcomponents_ByChildIds(hangers).ForEach(x => updateSupportSystem(x));
    }


    private void updateTypeIdToMatchRodIndex(FabPartSupportSystem supportSystem)
    {
        // Rod index 0 gets symbol 1 and any higher index gets symbol 2, so a two-rod hanger's rods
        // 0 and 1 get symbols 1 and 2.
        var newTypeId = supportSystem.Rod.Index > 0
            ? AnchorData.ItmAnchorFamilySymbol2.Id
            : AnchorData.ItmAnchorFamilySymbol1.Id;

        if (supportSystem.Anchor.Symbol.Id == newTypeId) return;

        supportSystem.Anchor.ChangeTypeId(newTypeId);
    }

    private void updateSupportSystem(FabPartSupportSystem supportSystem)
    {
        moveAnchor(supportSystem);
        updateCutLength(supportSystem);
        updateRodDiameter(supportSystem);
    }
    private void updateSupportSystemWithoutMovement(FabPartSupportSystem supportSystem)
    {
        updateCutLength(supportSystem);
        updateRodDiameter(supportSystem);
    }

    private static void moveAnchor(FabPartSupportSystem supportSystem)
    {
        var doc = supportSystem?.Anchor?.Document;
        if (doc is null) return;

        // The translation runs from the anchor's current location to the rod's anchor insert
        // point; a length within 0.001 of zero counts as already in place, and no move is made.
        var vectorToTranslate = supportSystem.Rod.AnchorInsertPoint - supportSystem.Anchor.GetLocationPoint().AsVector3();

        if (vectorToTranslate.Length().IsAlmostEqualTo(0f, 0.001)) return;


        ElementTransformUtils.MoveElement(doc, supportSystem.Anchor.Id, vectorToTranslate.AsXYZ());
    }
    private static void updateCutLength(FabPartSupportSystem supportSystem)
    {
        var rodLength = supportSystem?.Rod?.Length;
        if (rodLength is null) return;

        var param_RodAnchorExtension = supportSystem.Anchor.get_Parameter(KeyDefs.HangerWorksPro.RodAnchorExtension.GUID);
        var param_CutLength = supportSystem.Anchor.get_Parameter(KeyDefs.BradeLia.CutLength.GUID);
        if (param_CutLength is null) return;

        // A missing RodAnchorExtension parameter counts as zero. For example, a 3'-0" rod with a
        // 2" extension gives 3'-2" before rounding.
        var rodExtension = param_RodAnchorExtension?.AsDouble().AsLength(LengthUnits.DecimalFeet) ?? new Length("0'");
        // Settings are looked up by the hanger's document. Rounding applies only when it is
        // switched on and the rounding length is above zero; otherwise the plain sum is written.
        bool roundLength = HWPSettingsPool.Instances[supportSystem.Rod.Hanger.Document]?.HWPSettings?.GlobalSettings?.RoundRodLength == true &&
                           HWPSettingsPool.Instances[supportSystem.Rod.Hanger.Document]?.HWPSettings?.GlobalSettings?.RodRoundingLength > new Length("0'");
        var rodRoundingLength = HWPSettingsPool.Instances[supportSystem.Rod.Hanger.Document]?.HWPSettings?.GlobalSettings?.RodRoundingLength;

        var cutLength = roundLength switch
        {
            true => (rodLength + rodExtension).RoundTo_Ceiling<Length, LengthUnits>(rodRoundingLength),
            false => rodLength + rodExtension,
        };

        param_CutLength.SetParameterValue(cutLength);
    }
    private static void updateRodDiameter(FabPartSupportSystem supportSystem)
    {
        var rodDiameter = supportSystem?.Rod?.RodDiameter;
        if (rodDiameter is null) return; 

        // Both the rod diameter and the anchor's Diameter parameter must exist, or nothing is
        // written.
        var param_Diameter = supportSystem.Anchor.get_Parameter(KeyDefs.BradeLia.Diameter.GUID);
        if (param_Diameter is null) return;

        param_Diameter.SetParameterValue(rodDiameter);
    }


    private List<FabPartSupportSystem> getSubcomponents_ByCoordinates(IEnumerable<FabPartHanger> hangers)
    {
        //collect anchors
        if (AnchorData.FilteredElementCollectorAnchorIds.Count == 0)
            return new List<FabPartSupportSystem>();

        // All rods of all given hangers are pooled, and the bounding-box filter, widened by 1/4",
        // narrows the candidate anchors before the exact point check below.
        var itmRods = hangers.SelectMany(x => x.Rods).OfType<FabPartRod>().ToList();
        var rodFilter = AnchorPlacementExtensions.GetBoundingBoxFilter(itmRods.Select(x => x.AnchorInsertPoint.AsXYZ()), new Length("1/4''"));

        var anchors = new FilteredElementCollector(Doc, AnchorData.FilteredElementCollectorAnchorIds)
            .WherePasses(rodFilter)
            .OfType<FamilyInstance>().ToList();

        // Pairs a rod with the first candidate whose location point lies within the tolerance of
        // the rod's insert point. Anchors without a location point are skipped, and when two
        // anchors share a point the first one wins.
        Func<FabPartRod, FamilyInstance> getAnchorByRod = (rod) =>
        {
            return anchors.FirstOrDefault(a =>
            {
                var location = a.GetLocationPoint();
                if (location is null) return false;

                return location.AsVector3().IsAlmostEqualTo_Point(rod.AnchorInsertPoint, 0.0026041666666666665);
            });
        };

        // Rods with no matching anchor are dropped from the result.
        return itmRods.Select(x => new FabPartSupportSystem(x, getAnchorByRod(x))).Where(x => x.Anchor != null).ToList();
    }
    private List<FabPartSupportSystem> getSubcomponents_ByChildIds(IEnumerable<FabPartHanger> hangers)
    {
        var result = new List<FabPartSupportSystem>();

        foreach (var hanger in hangers)
        {
            // Hangers with missing or empty ChildIds contribute nothing.
            var ids = getChildIdsFromHangerParameter(hanger);
            if (ids?.Count > 0)
            {
                var supportSystems = ids.Select(x => getSupportSystem(x, hanger));
                result.AddRange(supportSystems);
            }
        }

        return result;
    }
    private FabPartSupportSystem getSupportSystem(ElementId id, FabPartHanger hanger)
    {
        var anchor = AnchorData.GetFamilyInstance(id);
        if (anchor == null)
            return null;

        // The anchor index is 1-based: index 1 maps to Rods[0]. An index outside the range, such
        // as 3 on a two-rod hanger, gives null.
        var idx = AnchorData.GetAnchorIndex(id);
        if (idx < 1 || idx > hanger.Rods.Count)
            return null;

        var rod = hanger.Rods[idx - 1];
        if (rod == null)
            return null;

        return new FabPartSupportSystem(rod, anchor);
    }
    private FabPartSupportSystem getSupportSystemFromAnchor(FamilyInstance anchor)
    {
        // OwnerId display text that is not an integer gives InvalidElementId, and so null.
        var id_Hanger = int.TryParse(anchor.get_Parameter(KeyDefs.BradeLia.OwnerId.GUID).GetParameterDisplayValue(), out var idValue)
            ? ElementIdUtils.New(idValue) : ElementId.InvalidElementId;

        if (id_Hanger == ElementId.InvalidElementId)
            return null;


        var idx = AnchorData.GetAnchorIndex(anchor.Id);
        var hanger = FabPartHangerDataPool.GetHanger(id_Hanger);
        if (hanger is null || idx < 1 || idx > hanger.Rods.Count)
            return null;


        var rod = hanger.Rods[idx - 1];
        return new FabPartSupportSystem(rod, anchor);
    }
    private List<FamilyInstance> getSubcomponents_ByOwnerId(HashSet<int> hangerIds)
    {
        // Scans every collected anchor id. OwnerId is read through the element data pool, and
        // anchors whose OwnerId is missing or not an integer are excluded.
        var itmAnchor = AnchorData.FilteredElementCollectorAnchorIds.Select(x => AnchorData.GetFamilyInstance(x));

        Func<FamilyInstance, bool> anchorIsChildOfHangerInIdSet = x =>
        {
            var itemProperty = ElementDataPool.GetElementDataSet(x)
                .GetProperty(KeyDefs.BradeLia.OwnerId);

            if (itemProperty is null) return false;
            if (int.TryParse(itemProperty.Value as string, out var parameterValue) == false) return false;


            return hangerIds.Contains(parameterValue);
        };

        return itmAnchor.Where(anchorIsChildOfHangerInIdSet).ToList();
    }
    

    private List<ElementId> getChildIdsFromHangerParameter(FabPartHanger hanger)
    {
        var @param = hanger.ItemDataSet.GetProperty(KeyDefs.BradeLia.ChildIds);
        if (@param is null) return null;

        var parts = @param.DisplayValue?.Split('|');
        if (parts == null || parts.Length == 0)
            return null;

        // Pieces that are not numbers are skipped, so "101|x|102" gives ids 101 and 102. Ids equal
        // to InvalidElementId are dropped as well.
        var ids = parts.Select(x => int.TryParse(x, out var id) ? (true, id) : (false, -1))
                 .Where(x => x.Item1)
                 .Select(x => ElementIdUtils.New(x.Item2)).Where(id => id != ElementId.InvalidElementId).ToList();

        return ids;
    }
}
