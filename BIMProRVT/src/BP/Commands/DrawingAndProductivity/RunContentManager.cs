/*
 * Opens a content manager dialog whose view model combines XML settings, the active document's
 * content data and a sync controller, then applies the results in stages. When the dialog reports
 * Save, edited rows are written back to their Revit items in one transaction, and the settings are
 * prepared and serialized. Only after that, and only if the dialog also reports Run, updateData
 * rewrites properties on every instance whose type's family name matches each non-ignored content
 * item. That rewrite uses the item's parameter set when one matches its key, and otherwise the
 * default property maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BIMPro;
using ContentManager;
using ContentManager.Settings;
using ContentManager.UI;
using ContentManager.UI.ViewModels;
using ContentManager_Revit;
using ContentManager_Revit.BradeLiaFab;
using ObroLix.HELPERS;
using ObroLix.BRADELIA.WPF;
using BradeLia.Logging;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyKeyInterpreter;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using Element = Autodesk.Revit.DB.Element;
using ParameterSet = ContentManager.Settings.ParameterSet;


namespace BP.Commands.DrawingAndProductivity
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class RunContentManager : IBIMProCommand
    {
        /// <summary>
        /// Empty tooltip for the button below.
        /// </summary>
        internal static string ToolTipDes = String.Empty;

        internal override bool RequireNetwork { get; }

        internal override bool RequireJob { get; }

        internal override bool RequirePackage { get; }

        /// <summary>
        /// VisibilityPredicate always returns false, unlike the other commands here, which defer to
        /// RibbonBuilder.VisibilityDefault.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Content\nManager",
            ButtonID = Name,
            GroupName = "Drawing & Productivity",
            Order = 4,
            SmallIcon = EmbeddedResource.ContentManager_16.IntPtr,
            LargeIcon = EmbeddedResource.ContentManager_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.ContentManager_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.ContentManager_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => false
        };

        private protected override Result RunMethod()
        {
            // Loaded from SettingsFolderPath; the same object is serialized later, so changes made
            // through the view model are what gets saved.
            SettingsXML<ContentManagerSettings> settings = new SettingsXML<ContentManagerSettings>(SettingsFolderPath);
            var data = new RevitContentData(ActiveUIDoc);
            var syncController = new BradeLiaFabSyncController();
            ContentManager_VM viewModel = new ContentManager_VM(settings, data, syncController);
            ContentManagerDlg dialog = new ContentManagerDlg(viewModel);

            try
            {
                // If the dialog throws, nothing is applied or saved and the command reports
                // Failed.
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to launch ContentManagerDlg");
                return Result.Failed;
            }

            if (dialog.Save)
            {
                // Each edited row is paired with its underlying model item, cast as
                // RevitContentItem, so UpdateEdits can copy the row's values onto it.
                var edits = viewModel.ContentGrid.ContentItems
                    .Where(x => x.EditsMade)
                    .Select(x => (view: x, revit: x.ModelContentItem as RevitContentItem)).ToList();

                TransactionUtils.WrapInTransaction(Doc,() => edits.ForEach(x => x.revit.UpdateEdits(x.view)), "Content Manager Edits Applied.");

                // Called before SerializeToXML so that the view model's state is in the settings
                // before they are written.
                viewModel.PrepareSettingsForSave();
                settings.SerializeToXML();

                if (dialog.Run)
                {
                    updateData(viewModel);
                }
            }
            return Result.Succeeded;
        }

        private void updateData(ContentManager_VM viewModel)
        {
            // A lazy LINQ query, so Any, Count and the foreach each re-run the filter over
            // ContentItems.
            IEnumerable<ContentItem> validContents = viewModel.ContentGrid.ContentItems
                .Where(x => !x.Ignore)
                .Select(x => x.Model);

            if (validContents.Any())
            {
                // The progress maximum equals the number of content items, and it advances by one
                // per item.
                ProgressForm pForm = new ProgressForm("Content Manager", "Updating Content Data",
                    validContents.Count(), true, false, true);

                pForm.Show();

                using (Transaction t = new Transaction(Doc,"Content Data Update"))
                {
                    try
                    {
                        // Starts the transaction only if the document is not already modifiable
                        // through another open transaction.
                        if (!Doc.IsModifiable) t.Start();

                        foreach (ContentItem validContent in validContents)
                        {
                            // Cancelling rolls back every item already updated in this run, not
                            // just the current one.
                            if (pForm.IsCancelled)
                            {
                                t.RollBack();
                                pForm.Close();
                                return;
                            }
                            updateContentData(validContent, viewModel.Settings.ParameterSets);
                            pForm.Increment();
                        }
                        pForm.Close();
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        // HasStarted guards the rollback because the transaction may never have
                        // been started.
                        if (t.HasStarted()) t.RollBack();
                        pForm.Close();

                        Log.Instance.Error(ex);
                    }
                }
            }
        }

        private void updateContentData(ContentItem content, List<ParameterSet> paramSets)
        {
            // FirstOrDefault gives null when no set has the item's key, and updateElementData
            // treats null like ParameterSet.Default.
            ParameterSet paramSet = paramSets.FirstOrDefault(x => x.Key == content.ParameterSetKey);

            // Scans every non-type element in the whole document for each content item, matching
            // on the family name of the element's type. Elements whose type is not an ElementType
            // yield a null name.
            new FilteredElementCollector(Doc).WhereElementIsNotElementType()
                .Where(x => (Doc.GetElement(x.GetTypeId()) as ElementType)?.FamilyName == content.ContentName)
                .ToList().ForEach(x =>
                {
                    updateElementData(x, paramSet);
                });
        }

        private void updateElementData(Element element, ParameterSet paramSet)
        {
            // Default path: for each default map, the map's Parameter names the destination and
            // DefaultProperty supplies the value, which may be null.
            if (paramSet == null || paramSet == ParameterSet.Default)
            {
                foreach (BradeLiaFabPropertyMap map in BradeLiaFabPropertyMaps.DefaultMaps)
                {
                    ElementProperty dest = map.Parameter?.GetProperty(element);

                    // Elements that lack the destination property are skipped for this map only.
                    if (dest == null) continue;

                    var value = map.DefaultProperty.GetProperty(element)?.Value;

                    dest.WriteValue(value);
                }
            }
            else
            {
                // Override path: each override's key is resolved to a property definition. The
                // element's property is skipped if absent; otherwise the value is computed per
                // element by BradeLiaFabPropertyDirector.
                foreach (ConstructedProperty prop in paramSet.PropertyOverrides)
                {
                    IElementPropertyDefinition destElement =
                    PropertyKeyInterpreter.GetElementPropertyDefinition(prop.PropertyToOverride);
                    
                    var destProp = destElement.RetrieveProperty(element);
                    if (destProp == null) continue;

                    var value = BradeLiaFabPropertyDirector.GetOverrideValue(prop, element);

                    destElement.WriteValue(element, destProp, value);
                }
            }
        }
    }
}
