/*
 * Base class for automatic model updaters: a subclass supplies Name, isUpdateNeeded and
 * performUpdate, and ExecuteUpdaterAction runs them against a document. That call stores the
 * document in Doc, logs the model and view, checks validate, and then RunMethod opens a
 * transaction when none is open, calls the update only if one is needed, and commits or rolls back
 * depending on the result. The other properties expose product, model and network details read
 * from Doc and the running application.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Logging.Commands;
using BradeLia.Revit.Application;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Result = Autodesk.Revit.UI.Result;

namespace ObroLix.HELPERS
{
    public abstract class IBIMProUpdaterCommand : IMSuiteCommand, IBIMProUpdaterAction
    {
        public abstract string Name { get; }
        public BradeLiaProduct BradeLiaProduct { get => BradeLiaProducts.ApplicationProduct ?? BradeLiaProducts.Unknown; }
        public string ProductPrefix { get => BradeLiaProduct?.Prefix; }
        public string Product { get => BradeLiaProduct?.Name; }
        public string SubGroup { get => "Updater"; }
        string IMSuiteCommand.Name { get => Name; }
        public ICollection<ElementId> AddedIds { get; private protected set; }
        public ICollection<ElementId> DeletedIds { get; private protected set; }
        public ICollection<ElementId> ModifiedIds { get; private protected set; }
        public string ModelYear { get => Doc.Application.VersionNumber; }
        /// <summary>
        /// Unlike ModelYear, which dereferences Doc directly, this reads a missing Doc as the text
        /// "Null".
        /// </summary>
        public string ModelName { get => Doc?.Title ?? "Null"; }
        /// <summary>
        /// JsonIgnore keeps the Revit document out of Newtonsoft serialization of the command.
        /// </summary>
        [JsonIgnore]
        public Document Doc { get; private set; }
        internal View ActiveView { get => Doc.ActiveView; }
        /// <summary>
        /// Runs validate on every read rather than caching a result.
        /// </summary>
        internal bool ValidationPassed { get => validate(); }
        private protected virtual bool SilentFailValidation { get => true; }
        private protected virtual bool RequireLogin { get => true; }
        private protected virtual bool RequireProductAccess { get => true; }

        public ModelInfo ModelInfo => ModelAnalyzer.GetModelInfo(Doc, false);
        public NetworkInfo NetworkInfo => NetworkAnalyzer.GetNetworkInfo();
        public abstract bool isUpdateNeeded();
        public abstract void performUpdate(Document doc);

        internal Result ExecuteUpdaterAction(Document doc)
        {
            Result rslt = Result.Cancelled;
            try
            {
                Doc = doc;
                Log.Instance.Info($"{Name} start");
                Log.Instance.Info($"RevitModel: {ModelName}");
                Log.Instance.Info($"View: {ActiveView?.Id?.ToString() ?? "Null"}");

                // A failed validation, such as a family document or no sign-in, skips the update
                // but still returns Succeeded; only an exception escaping here gives Failed.
                rslt = ValidationPassed ? RunMethod() : Result.Succeeded;
                return rslt;

            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return Result.Failed;
            }
            finally
            {
                Log.Instance.Info($"{Name} end");
            }
        }

        private protected Result RunMethod()
        {
            using (Transaction transaction = new Transaction(Doc, Name))
            {
                try
                {
                    // When the document is already modifiable a transaction is already open, so
                    // the update joins it and this method neither commits nor rolls back.
                    if (!Doc.IsModifiable)
                    {
                        transaction.Start();
                    }
                    //  Run the revit command and save the status
                    Result rslt = performUpdateIfNeeded();

                    //  Roll back if command status is not Succeeded
                    if (rslt != Result.Succeeded && transaction.HasStarted())
                    {
                        // A Cancelled result from performUpdateIfNeeded, meaning no update was
                        // needed, also rolls back.
                        transaction.RollBack();
                    }
                    else if (transaction.HasStarted())
                    {
                        transaction.Commit();
                    }
                    return rslt;
                }
                catch (Exception ex)
                {
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                    // The exception is logged but not rethrown, so control reaches the final
                    // return and reports Succeeded.
                    Log.Instance?.Error($"{Name}: {ex}");
                }
            }
            return Result.Succeeded;
        }

        private Result performUpdateIfNeeded()
        {
            if (!isUpdateNeeded())
                return Result.Cancelled;

            // The tracker is disposed even if performUpdate throws; its status is set to Succeeded
            // only when performUpdate returns.
            using (ResultTracker tracker = new ResultTracker(this, null))
            {
                performUpdate(Doc);
                tracker.Results.ResultStatus = Results.Status.Succeeded;
            }

            return Result.Succeeded;
        }

        bool validate()
        {
            if (Doc.IsFamilyDocument)
            {
                return false;
            }

            //  assume validation passed
            bool rslt = true;

            // With the silent flag and a null document, ValidateAuthentication never shows the
            // login dialog, so validate reduces to: not a family document, and signed in whenever
            // RequireLogin is true.
            bool silentFailValidation = true;
            if (RequireLogin)
            {
                rslt = CommandHelpers.ValidateAuthentication(null, false, silentFailValidation);
            }

            if (!rslt)
            {
                return false;
            }

            return rslt;
        }

    }
}
