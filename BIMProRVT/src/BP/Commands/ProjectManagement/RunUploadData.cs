/*
 * Uploads pre-spooling data from a Revit cloud model to a remote service. RunMethod runs runItems
 * while duplicate-value warnings are suppressed. runItems checks for a cloud model, builds the
 * upload data model and shows the settings dialog. It then gathers views and elements, turns the
 * elements into fabrication objects through the lazily built Factory, and builds records and graph
 * data. postPreSpoolingData sends these in batches. One ProgressForm is reused for every stage,
 * and its total is reset before each stage.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Elements;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.BRADELIA.WPF;
using ObroLix.ProjectManagement;
using ObroLix.ProjectManagement.UI;
using BradeLia.Controllers;
using BradeLia.Data;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Application;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using PriraFen.Controllers_2_5;
using ZalraVel.Data;
using Revit_Core.Extensions;
using System.Collections.Generic;
using static System.Environment;
using System.Linq;
using Creation;

namespace BP.Commands.ProjectManagement
{
    /// <summary>
    /// Manual transaction mode means the command opens its own transactions; here only a
    /// transaction group around the dialog is used.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunUploadData : IBIMProCommand
    {
        internal static string ToolTipDes = "BRADELIA Cloud Spooling allows you to perform Spooling in the BRADELIA Cloud environment directly from your BIM360 Model. " +
            "Use this command to upload pre-spooling data and views to BRADELIA Cloud. See our community page for more information.";
        /// <summary>
        /// These overrides tell the base command that network access and a job are required but a
        /// package is not.
        /// </summary>
        internal override bool RequireNetwork => true;
        internal override bool RequireJob => true;
        internal override bool RequirePackage => false;

        /// <summary>
        /// Assigned in runItems; until then Factory and ElementPool return null.
        /// </summary>
        private UploadDataDataModel_Revit _dataModel;
        private FabProObjectFactory _factory;

        /// <summary>
        /// The factory is built once, on first access after both Doc and _dataModel exist, with
        /// settings copied from the data model at that moment. Later changes to the spool sheet
        /// settings do not reach an already built factory.
        /// </summary>
        internal FabProObjectFactory Factory
        {
            get
            {
                if (_factory == null && Doc != null && _dataModel != null)
                {
                    _factory = new FabProObjectFactory(Doc, getFabProObjecttSettings(_dataModel));
                }

                return _factory;
            }
        }

        /// <summary>
        /// The "as" cast yields null when there is no factory or the pool is of another type.
        /// </summary>
        internal BIMProElementPool ElementPool => Factory?.ElementPool as BIMProElementPool;

        /// <summary>
        /// Each read builds a new button. It is visible only when classic and beta visibility are
        /// both enabled and the current product is not the uploader product.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaButton
                {
                    ButtonName = "BRADELIA Cloud\nSpooling",
                    ButtonID = Name,
                    GroupName = "Project",
                    Order = 0,
                    SmallIcon = EmbeddedResource.UploadData_16.IntPtr,
                    LargeIcon = EmbeddedResource.UploadData_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.UploadData_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.UploadData_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => RibbonBuilder.VisiblityEnabledBIMProClassic() && RibbonBuilder.VisiblityBetaEnabled() && Product != BradeLia.Common.Products.BradeLiaProducts.FabProUploader_Brimeto.Name
                };
            }
        }

        /// <summary>
        /// Returns Succeeded on every path, including cancellation and the early "nothing to
        /// upload" exits.
        /// </summary>
        private protected override Result RunMethod()
        {
            using (WarningSuppressions.SuppressDuplicateValueWarning(UIApp))
            {
                runItems();
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Early exits return an empty list. Cancellations after packaging return the records built
        /// so far, whether or not they were posted. RunMethod ignores the result.
        /// </summary>
        private List<PreSpoolingData> runItems()
        {
            // Only a placeholder; it is replaced by the result of getPreSpoolingData.
            var _preSpoolingDatas = new Dictionary<PreSpoolingData, FabProObject>();

            // Checked before the data model is built, so a non-cloud document never creates
            // settings or a factory.
            if (!Doc.IsBIM360Model())
            {
                TaskDialog.Show("Non-Cloud Model", "Not in an Autodesk Cloud Model - please Save As Cloud Model and try again.");
                return new List<PreSpoolingData>();
            }

            // Settings are loaded from the settings folder, keyed by the document title.
            _dataModel = new UploadDataDataModel_Revit(Doc, new SettingsXML<UploadDataSettings>(SettingsFolderPath, Doc.Title));


            List<Autodesk.Revit.DB.View3D> viewsToUpload;
            // Any document changes made while the dialog is open are merged into one undo entry.
            // Assimilate runs whether the dialog was accepted or not.
            using (var trans_group = new TransactionGroup(Doc, "Items"))
            {
                trans_group.Start();

                // Stays null if the constructor throws, and the check below then treats that as a
                // cancel.
                var UploadDataDialog = default(RunUploadDataDlg);
                try
                {
                    UploadDataDialog = new RunUploadDataDlg(_dataModel);
                    UploadDataDialog.ShowDialog();
                }
                catch (System.Exception ex)
                {
                    Log.Instance.Error(ex);
                }

                trans_group.Assimilate();

                // A null DialogResult (closed without a choice, or the dialog failed) counts as a
                // cancel.
                if (!(UploadDataDialog?.DialogResult ?? false))
                {
                    return new List<PreSpoolingData>();
                }
            }


            // Read only after the dialog, because the selections made there decide which views are
            // returned.
            viewsToUpload = _dataModel.GetViewsToUpload();

            if (!viewsToUpload.Any())
            {
                TaskDialog.Show("Error", "No Valid Views Selected.");
                return new List<PreSpoolingData>();
            }

            var elementIds = _dataModel.GetElementIdsToUpload(viewsToUpload);

            if (!elementIds.Any())
            {
                TaskDialog.Show("Error", "No Valid Elements to Upload.");
                return new List<PreSpoolingData>();
            }


            // The total equals the element count, so each Increment in getBIMProElements advances
            // one element.
            var progressForm = new ProgressForm("Push Items", $"Reading pushable elements:{NewLine}", elementIds.Count, true, true, false);
            var elements = getBIMProElements(elementIds, progressForm, Factory);
            // Starts a two-step stage: the Increment below and the one after the objects are
            // created.
            progressForm.SetNewTotal(2);
            progressForm.SetMessage($"Converting Data");
            progressForm.Increment();



            // Cancellation is seen only after every element has been read, because
            // getBIMProElements does not check it.
            if (progressForm.IsCancelled)
            {
                return new List<PreSpoolingData>();
            }

            // Runs before ReadOrCreateFabProObjects so the objects are created from elements whose
            // references are already set.
            elements.OfType<BIMProElement_Revit>().SetDimensionableReferences(ElementPool, false, true);
            var _fabProObjects = Factory.ReadOrCreateFabProObjects<FabProObject_Revit>(elements);

            progressForm.Increment();

            // Always true here, since non-cloud models returned earlier. The model is registered
            // using only the first object, and nothing is posted when there are no objects.
            if (Doc.IsBIM360Model())
            {
                PostForgeModel(_dataModel.JobId, _fabProObjects.FirstOrDefault());
            }

            // Coordinates are taken from each object's source element after creation.
            foreach (var fabProObject in _fabProObjects)
            {
                fabProObject.Coordinates = fabProObject.BimProElement.GetCoordinates();
            }




            progressForm.SetNewTotal(2);
            progressForm.SetMessage($"Packaging Data");

            if (progressForm.IsCancelled)
            {
                return new List<PreSpoolingData>();
            }

            _preSpoolingDatas = getPreSpoolingData(_dataModel, progressForm, _fabProObjects);

   
            List<PreSpoolingGraphingDataEdge> _preSpoolingGraphingDataEdges = null;
            PreSpoolingGraphingData _preSpoolingGraphingData = null;
            // The feature flag fills exactly one of the two variables and leaves the other null.
            // postPreSpoolingData reads the same flag again, so both reads must agree.
            if (BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SimplifiedPreSpoolingGraphingEdges))
            {
                _preSpoolingGraphingDataEdges = elements.AsPreSpoolingGraphingDataEdge<BIMProElement_Revit>(this.ElementPool);
            }
            else
            {
                _preSpoolingGraphingData = elements.AsPreSpoolingGraphingData_SF32<BIMProElement_Revit>(this.ElementPool, _dataModel.JobId, _dataModel.ModelName);
            }

            progressForm.Increment();
            if (progressForm.IsCancelled)
            {
                // From here on, a cancel returns records that may not have been sent.
                return _preSpoolingDatas.Keys.ToList();
            }


            progressForm.SetNewTotal(2);
            progressForm.SetMessage($"Sending Data");

            if (progressForm.IsCancelled)
            {
                return _preSpoolingDatas.Keys.ToList();
            }


            postPreSpoolingData(progressForm, _preSpoolingDatas, _dataModel, _preSpoolingGraphingData, _preSpoolingGraphingDataEdges);


            if (progressForm.IsCancelled)
            {
                return _preSpoolingDatas.Keys.ToList();
            }

            // Reached only when no cancellation was seen after posting.
            progressForm.Close();
            return _preSpoolingDatas.Keys.ToList();
        }


        /// <summary>
        /// Looks up the current user from the token's user id, using 0 when the id is missing. The
        /// model is posted only when both an object and a user exist, using that object's cloud
        /// model and project ids and its file path.
        /// </summary>
        internal static void PostForgeModel(int jobId, FabProObject fabProObject)
        {

            User user = User.GetOne(BradeLiaFabRestClient.Instance.Token.UserData.Id.GetValueOrDefault());
            if (fabProObject != null && user != null)
            {
                ForgeModel.PostOne(fabProObject.CloudModelGuid, fabProObject.CloudProjectGuid, jobId, null, fabProObject.RevitFilePath, user.Id.Value, ForgeModel.GetUserPattern(user.UserName));
            }
        }

        /// <summary>
        /// Keeps the order of elementIds and advances the progress form once per id, with no cancel
        /// check inside the loop.
        /// </summary>
        private static List<BIMProElement> getBIMProElements(List<ElementId> elementIds, ProgressForm progressForm, FabProObjectFactory fpoFactory)
        {
            var _elements = new List<BIMProElement>();

            foreach (var elementId in elementIds)
            {
                var element = fpoFactory.ElementPool[elementId] as BIMProElement_Revit;
                _elements.Add(element);
                progressForm.Increment();
            }

            return _elements;
        }

        /// <summary>
        /// Copies the spool sheet cut and end-prep options; UseCalculatedValues is always set to
        /// true.
        /// </summary>
        private static FabProObjectSettings getFabProObjecttSettings(UploadDataDataModel_Revit dataModel)
        {
            return new FabProObjectSettings
            {
                TreatNonBoughtOutCapsAsCuts = dataModel.SpoolSheetSettings.TreatNonBoughtOutCapsAsCuts,
                TreatNonBoughtOutNipplesAsCuts = dataModel.SpoolSheetSettings.TreatNonBoughtOutNipplesAsCuts,
                TreatNonBoughtOutOLetsAsCuts = dataModel.SpoolSheetSettings.TreatNonBoughtOutOLetsAsCuts,
                UseCalculatedValues = true,
                UseInterpretedEndPreps = dataModel.SpoolSheetSettings.UseInterpretedEndPreps
            };
        }
                
        /// <summary>
        /// Stamps every record with the job and model name and clears any package id that is not in
        /// the job. It then pairs one record with one object per GloballyUniqueId. For example, two
        /// objects and two records sharing id X give one entry, the first record with the first
        /// object. Records whose id matches no object are dropped.
        /// </summary>
        private static Dictionary<PreSpoolingData, FabProObject> getPreSpoolingData(UploadDataDataModel_Revit dataModel, ProgressForm progressForm, List<FabProObject> fabproObjects)
        {
            var _preSpoolingDatas = new Dictionary<PreSpoolingData, FabProObject>();
            var allPreSpoolingDatas = fabproObjects.AsPreSpoolingData();
            // The job's package ids are fetched once per call, and packages without an id are
            // skipped.
            var allPackagesForJob = Package.GetMany(dataModel.JobId).Where(x => x.Id.HasValue).Select(x => x.Id.Value).ToList();
            foreach (var pre in allPreSpoolingDatas)
            {
                pre.JobId = dataModel.JobId;
                pre.ModelName = dataModel.ModelName;
                // Records without a package id are left as they are; when the job has no packages,
                // every package id is cleared.
                if (pre.PackageId.HasValue && !packageBelongsToJob(allPackagesForJob, pre))
                {
                    pre.PackageId = null;
                }
            }
            var _fpoLookup = fabproObjects.GroupBy(p => p.GloballyUniqueId).ToDictionary(p => p.Key, p => p.ToList());

            var applicablePreSpoolRecords = allPreSpoolingDatas.GroupBy(p => p.GloballyUniqueId).Where(p => _fpoLookup.ContainsKey(p.Key)).ToList();
            var itemsToPreSpool = applicablePreSpoolRecords.ToDictionary(p => p.ToList(), p => _fpoLookup[p.Key]);
            _preSpoolingDatas = itemsToPreSpool.ToDictionary(p => p.Key.FirstOrDefault(), p => p.Value.FirstOrDefault());

            progressForm.Increment();
            return _preSpoolingDatas;
        }

        /// <summary>
        /// Returns false when the list is empty. Reading PackageId.Value assumes the caller has
        /// already checked HasValue.
        /// </summary>
        private static bool packageBelongsToJob(List<int> _validPackagesIdsForJob, PreSpoolingData _prespoolingData)
        {
            if (_validPackagesIdsForJob.Count > 0)
            {
                return _validPackagesIdsForJob.Contains(_prespoolingData.PackageId.Value);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the graph data first when the flag is off, then the record batches, then the edge
        /// batches when the flag is on. It stops as soon as the progress form reports a cancel.
        /// </summary>
        private static void postPreSpoolingData(ProgressForm progressForm, Dictionary<PreSpoolingData, FabProObject> preSpoolingDatas, UploadDataDataModel_Revit _dataModel, PreSpoolingGraphingData _preSpoolingGraphingData, List<PreSpoolingGraphingDataEdge> _preSpoolingGraphingDataEdges)
        {
            if (preSpoolingDatas.Count > 0)
            {
                // Only the first record is logged, as a sample of the payload.
                Log.Instance.Info(Serialization.SerializeManyToJson(new List<PreSpoolingData>() { preSpoolingDatas.Keys.FirstOrDefault()}));
            }

            List<Dictionary<PreSpoolingData, FabProObject>> splitPreSpoolingDatasList = new List<Dictionary<PreSpoolingData, FabProObject>>();
            List<List<PreSpoolingGraphingDataEdge>> splitPSGDEs = new List<List<PreSpoolingGraphingDataEdge>>();
            var isEdges = BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SimplifiedPreSpoolingGraphingEdges);
            int _maxCount = 125;
            int progressForm_Counter = 0;

            // Only collections larger than 125 go through SplitByMaxCount; smaller ones are sent
            // as one batch.
            if (preSpoolingDatas.Count > _maxCount)
            {
                splitPreSpoolingDatasList = preSpoolingDatas.SplitByMaxCount(_maxCount).ToList();
            }
            else
            {
                splitPreSpoolingDatasList.Add(preSpoolingDatas);
            }

            if (isEdges)
            {
               
                // Each batch gets the edges whose FromUniqueId matches a record UniqueId in that
                // batch. Edges from any other id are not sent. Empty lists are then removed, so
                // edge lists no longer line up with record batches by index.
                foreach (var splitSet in splitPreSpoolingDatasList)
                {
                    List<PreSpoolingGraphingDataEdge> splitList = new List<PreSpoolingGraphingDataEdge>();
                    List<string> IDList = splitSet.Select(x => x.Key.UniqueId).Distinct().ToList();
                    splitList.AddRange(_preSpoolingGraphingDataEdges.Where(x => IDList.Contains(x.FromUniqueId)).ToList());
                    splitPSGDEs.Add(splitList);
                }
                splitPSGDEs = splitPSGDEs.Where(x => x.Count > 0).ToList();
            }
            else
            {
                // Reserves one progress step for the single graph-data post.
                progressForm_Counter++;
            }




            // For example, 3 record batches and 2 non-empty edge lists give 5 with edges. With 3
            // batches and no edges the total is 3 + 1 = 4.
            progressForm_Counter += splitPreSpoolingDatasList.Count + splitPSGDEs.Count;
            progressForm.SetNewTotal(progressForm_Counter);
            if (!isEdges)
            {
                PreSpoolingGraphingData.PostOne(_preSpoolingGraphingData);
                progressForm.Increment();
                if (progressForm.IsCancelled)
                {
                    return;
                }
            }

            // The total is reset to the batch count, so the earlier total covered only the graph
            // post.
            progressForm.SetNewTotal(splitPreSpoolingDatasList.Count);
            progressForm.Increment();

            foreach(var splitSet in splitPreSpoolingDatasList)
            {
                // Captures the current splitSet. It copies the server-assigned Ids from the posted
                // records onto their paired objects, then builds conduit bend data from the
                // batch's objects. It returns an empty list when the feature is off or no bends
                // result, and the conversion runs again for the post.
                List<RevitConduitBend> postRevitConduitBends(List<PreSpoolingData> postedPSDs)
                {
                    if (!BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithPreSpoolingData)) return new List<RevitConduitBend>();
                    
                    foreach (var psd in postedPSDs)
                    {
                        if(splitSet.ContainsKey(psd))
                        {
                            splitSet[psd].Id = psd.Id;
                        }    
                    }
                    var revitConduitBends = splitSet.Values.ToList().AsConduitBendData().AsRevitConduitBends(true);

                    if (revitConduitBends == null || revitConduitBends.Count == 0) return new List<RevitConduitBend>();

                    return RevitConduitBend.PostMany(splitSet.Values.ToList().AsConduitBendData().AsRevitConduitBends(true), false);
                }

                // The posted records are used only to carry their Ids back to the paired objects.
                var postedPSDs = PreSpoolingData.PostMany(splitSet.Keys.ToList());
                _ = postRevitConduitBends(postedPSDs);
                progressForm.Increment();
                if (progressForm.IsCancelled)
                {
                    return;
                }
            }
            // Reset to the record batch count, although the loop below runs once per non-empty
            // edge list.
            progressForm.SetNewTotal(splitPreSpoolingDatasList.Count);
            progressForm.Increment();
            foreach(var splitList in splitPSGDEs)
            {
                // Each edge list is sent with the job id and model name.
                PreSpoolingGraphingDataEdge.PostMany(_dataModel.JobId, _dataModel.ModelName, splitList);
                progressForm.Increment();
                if (progressForm.IsCancelled)
                {
                    return;
                }
            }
        }
    }
}
