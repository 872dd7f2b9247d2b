/*
 * Writes a fixed "random" length onto one end prep of each selected straight element, as a Revit
 * command. It gathers the selected or active-view elements, wraps them through a lazily built
 * element pool and keeps only straight forms. It then loads a family symbol inside an outer
 * transaction group, and returns Failed if no symbol is obtained. The dialog runs inside a
 * transaction group that is always rolled back, so its previews never persist. When the user
 * chooses to run, every selected rule is applied to every element in one transaction, and the
 * outer group is assimilated into a single undo step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.Annotation.DataModel;
using ObroLix.Annotation.UI;
using ObroLix.Annotation;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Parameters;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Ribbon;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using ZalraVel.Data;
using Creation;

namespace BP.Commands.DataTools;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class RunRandoms : IBIMProCommand
{
    internal override bool RequireNetwork => false;
    internal override bool RequireJob => true;
    internal override bool RequirePackage => false;
    internal static string ToolTipDes = "Apply Randoms of a specified value to specified pipe End Preps.";

    internal override BradeLiaButton Button => new BradeLiaStackedButton()
    {
        ButtonName = "Randoms",
        ButtonID = Name,
        GroupName = "Data Tools",
        Order = 4.1,
        SmallIcon = EmbeddedResource.Randoms_16.IntPtr,
        LargeIcon = EmbeddedResource.Randoms_32.IntPtr,
        LargeDarkIcon = EmbeddedResource.Randoms_32_Dark.IntPtr,
        SmallDarkIcon = EmbeddedResource.Randoms_16_Dark.IntPtr,
        ToolTip = ToolTipDes,
        VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke()
    };

    private BIMProElementPool _elementPool;
    /// <summary>
    /// Built on first use and cached. While Doc is null it returns null without caching, so a later
    /// call can still build it.
    /// </summary>
    internal BIMProElementPool ElementPool
    {
        get
        {
            if (_elementPool != null) return _elementPool;
            if (Doc == null)
            {
                return null;
            }

            // The cast picks the list-taking constructor overload while supplying no element list.
            _elementPool = new BIMProElementPool(Doc, (List<Element>)null);
            return _elementPool;
        }
    }

    private protected override Result RunMethod()
    {
        var selected = ObroLix.HELPERS.Selections.GetSelectedOrActiveViewElements(ActiveUIDoc, false, false);
        // Selected elements that do not wrap to ITraversable_Revit are dropped by OfType, and of
        // the rest only straight form types are kept.
        var traversables = selected
            .Select(e => ElementPool[e])
            .OfType<ITraversable_Revit>()
            .Where(t => Elements.FormTypes.IsStraight(t.FormType))
            .ToList();

        var settings = new SettingsXML<RandomsSettings>(SettingsFolderPath);

        using (var tg = new TransactionGroup(Doc, "Run Randoms"))
        {
            tg.Start();
            FamilySymbol symbol = null;

            using (var t = new Transaction(Doc, "Load Family"))
            {
                try
                {
                    t.Start();
                    // If this throws, the error is logged and symbol stays null, so the check
                    // below ends the command with Failed.
                    symbol = FamilyUtils.GetFamilySymbol(Doc, "FabPro_MissingItem.rfa", "FabPro_MissingItem");
                    t.Commit();
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                }
            }

            if (symbol == null)
            {
                return Result.Failed;
            }

            var revitData = new RandomsDataModel_Revit(ActiveUIDoc.ActiveView, traversables, settings, symbol);

            IRandomsDataModel dataModel = null;

            // Both paths roll back this group, so nothing the dialog creates survives. On an
            // exception dataModel stays null, and the Run check below treats that as a cancel.
            using (var tgDisplay = new TransactionGroup(Doc, "UI Previews"))
            {
                try
                {
                    tgDisplay.Start();
                    dataModel = getUpdatesFromUI(revitData);
                    tgDisplay.RollBack();
                }
                catch (Exception e)
                {
                    tgDisplay.RollBack();
                    Log.Instance.Error(e);
                }
            }

            // The selection is put back to the originally gathered elements only when something is
            // still selected after the dialog.
            if (ActiveUIDoc.Selection.GetElementIds().Any())
                ActiveUIDoc.Selection.SetElementIds(selected.Select(x => x.Id).ToList());

            // A null model or Run not true ends the command as Succeeded with no element changes.
            if (dataModel?.Run != true)
            {
                tg.Assimilate();
                return Result.Succeeded;
            }

            using (var t2 = new Transaction(Doc, "Randoms"))
            {
                t2.Start();
                try
                {
                    // getUpdatesFromUI keeps asking until a run has at most one selected rule, so
                    // this loop normally applies a single rule. Any exception rolls back the
                    // changes to all elements.
                    foreach (var rule in dataModel.Rules.Where(x => x.IsSelected))
                    {
                        foreach (var traversable in traversables)
                            setRandomValue(ElementPool, traversable, rule.VectorDirection, rule);
                    }

                    t2.Commit();
                }
                catch (Exception e)
                {
                    t2.RollBack();
                    Log.Instance.Error(e);
                }
            }

            tg.Assimilate();
        }

        return Result.Succeeded;
    }

    /// <summary>
    /// The end to edit is the first non-curve connector after sorting by its coordinate along the
    /// rule's direction. isStart is true when another non-curve connector has a larger Id. For
    /// example, with end Ids 5 and 9, a target of 5 writes FpEndPrep1 and a target of 9 writes
    /// FpEndPrep2.
    /// </summary>
    private static void setRandomValue(ObjectPool<ITraversable> elementPool, ITraversable_Revit traversable, System.Numerics.Vector3 direction, RandomsRule rule)
    {
        var _targetEnd = VectorSorting.SortInDirection(traversable.ConnectorDatas
            .Where(p => p.RevitConnectorType != RevitConnectorType.Curve),
            direction, x => x.VectorCoordinate)
            .FirstOrDefault();

        var isStart = traversable.ConnectorDatas.Any(p =>
                p.RevitConnectorType != RevitConnectorType.Curve &&
                !p.Id.Equals(_targetEnd.Id) && _targetEnd.Id < p.Id);

        var endPrepParam = isStart ? traversable.Element.get_Parameter(KeyDefs.BIMPro.FpEndPrep1.GUID) : traversable.Element.get_Parameter(KeyDefs.BIMPro.FpEndPrep2.GUID);

        var endPrep = "";

        switch (rule.EndPrepsOption)
        {
            case EndPrepsReadingOptions.UseExistingEndPreps:
                var existingEpValue = endPrepParam.AsString();
                // Only the text before the first "+" is kept, so "BW + 3" becomes "BW". This way
                // the random suffix from an earlier run is not stacked again.
                if (!string.IsNullOrWhiteSpace(existingEpValue))
                {
                    endPrep = existingEpValue.Contains("+") ?
                        existingEpValue.Substring(0,existingEpValue.IndexOf("+")).Trim() :
                        existingEpValue.Trim();
                }

                break;
            case EndPrepsReadingOptions.CalculateEndPrepsFromContent:
                var startEpValue = "";
                var endEpValue = "";
                (traversable as Elements.BIMProElement).GetPipeEndPreps(elementPool, rule.UseInterpretedEndPreps, out startEpValue, out endEpValue);
                endPrep = isStart ? startEpValue : endEpValue;
                break;
            case EndPrepsReadingOptions.UseCustomEndPrep:
                endPrep = rule.CustomEndPrep;
                break;
        }

        // CustomLength is written as text into the end prep and, parsed as fractional foot-inches,
        // as the numeric value of the random length parameter. An option not handled above leaves
        // endPrep empty, which gives " + value".
        var randomValue = rule.CustomLength;

        var value = endPrep + " + " + randomValue;
        
        endPrepParam.SetParameterValue(value, value, true);

        var length = new Length(randomValue, LengthUnits.FractionalFootInches);

        var randomParam = traversable.Element.get_Parameter(KeyDefs.BIMPro.FpRandomLength.GUID);
        randomParam.SetParameterValue(length.Value, randomValue, true);

        // The add-to-length flag is stored on the element. The length is then recomputed with the
        // random added, or with zero when the flag is off.
        PropDefs.BIMPro.m_add_random_to_length.GetProperty(traversable.Element).WriteValue(rule.AddRandomToLength, false);

        var updatedLength = rule.AddRandomToLength ? (traversable as Elements.BIMProElement).GetLength(length.Value) : (traversable as Elements.BIMProElement).GetLength(0);

        var lengthParam = traversable.Element.get_Parameter(PropDefs.BIMPro.m_length.Guid);

        // The length parameter is written only when a length was computed, the parameter exists
        // and its current value differs.
        if (updatedLength.HasValue && lengthParam != null && !new Length(lengthParam.AsDouble(), LengthUnits.FractionalFootInches).Equals(updatedLength))
        {
            var workingUpdatedLength = new Length(updatedLength.Value, LengthUnits.FractionalFootInches);
            lengthParam.SetParameterValue(workingUpdatedLength.Value, workingUpdatedLength.DisplayValue, true);
        }
    }

    /// <summary>
    /// Shows the modal dialog and copies its Run flag onto the model. If a run has several selected
    /// rules, the user must pick one, and all others are deselected. Cancelling that picker reopens
    /// the main dialog with the same revitData. Settings are saved only from the window whose model
    /// is finally returned.
    /// </summary>
    private IRandomsDataModel getUpdatesFromUI(RandomsDataModel_Revit revitData)
    {
        var wpfWindow = new RandomsDlg(revitData);
        wpfWindow.ShowDialog();

        wpfWindow.DataModel.Run = wpfWindow.Run;

        var selectedRules = wpfWindow.DataModel.Rules.Where(rule => rule.IsSelected).ToList();

        if (selectedRules.Count > 1 && wpfWindow.DataModel.Run)
        {
            var selectRuleDialog = new RuleSelectionDlg(wpfWindow.DataModel.Rules);
            var selectedRule = selectRuleDialog.ShowDialog();

            if (selectedRule == true)
            {
                var chosenRule = selectRuleDialog.SelectedRule;

                foreach (var rule in wpfWindow.DataModel.Rules)
                {
                    rule.IsSelected = false;
                }

                chosenRule.IsSelected = true;
            }
            else
            {
                return getUpdatesFromUI(revitData);
            }
        }

        if (wpfWindow.Save)
        {
            wpfWindow.DataModel.UpdateSettingsAndSerialize();
        }

        return wpfWindow.DataModel;
    }
}
