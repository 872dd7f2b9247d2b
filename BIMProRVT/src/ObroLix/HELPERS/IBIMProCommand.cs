/*
 * Base class for Revit commands that sets their product, group and name and runs them in one of
 * two ways. The idling path raises a shared idling flag around Execute and logs any exception. The
 * manual path initializes the storage schema in a transaction and logs the user's status. It then
 * calls RunMethod only if validation passes and finally clears the shared clicked-button field.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS
{ 
    public abstract class IBIMProCommand : IBradeliaCommand_Revit
    {
        #region BIMPro Independent abstract methods
        /// <summary>
        /// Each flag, when true, adds its check to validate; derived commands choose which of these
        /// three apply.
        /// </summary>
        internal abstract bool RequireNetwork { get ; }
        internal abstract bool RequireJob { get ; }
        internal abstract bool RequirePackage { get ; }
#endregion

        #region IBradeliaCommand_Revit Inherited methods
        public override BradeLiaProduct BradeLiaProduct => BradeLiaProducts.BIMPro;

        public override string SubGroup => GetSubGroup();

        public override string Name => GetCommand();
        #endregion
        internal Result ExecuteIdling()
        {
            Result result = Result.Succeeded;
            // The flag is cleared after the try block, so it drops back to false even when Execute
            // throws, because the catch swallows the exception.
            Application.FabPro1.IsIdlingCommand = true;

            try
            {
                result = Execute();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            Application.FabPro1.IsIdlingCommand = false;

            return result;
        }

        internal override Result ExecuteManually()
        {
            var result = Result.Failed;

            try
            {
                // Schema initialization runs before validation, so it happens even for a command
                // that then fails validation.
                TransactionUtils.WrapInTransaction(Doc, () =>
                {
                    Application.BimProExtensibleStorageManager.Instance.Initialize(Doc, out _, out _);
                }, "Initialize BIMPro Schema");

                Log.Instance.Info($"BIMPro: {BradeLiaFabRestClient.Instance.IsBIMProUser}");

                result = ValidationPassed ? RunMethod() : Result.Failed;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                result = Result.Failed;
            }

            // Reached on success, on failed validation and after a caught exception alike.
            Application.FabPro1.ClickedButton = null;
            return result;
        }

        private protected override bool validate()
        {
            // Pairs are tried in list order; a false flag skips its check without calling it, and
            // Any stops at the first required check that returns false, so later checks are not
            // called.
            if ((new List<(bool Require, Func<bool> IsValidationFailed)>
            {
                (RequireLogin, () => CommandHelpers.ValidateAuthentication(Doc, true, false)),
                (RequireProductAccess, () => CommandHelpers.ValidateProductAccess(this, silentFailValidation: false)),
                (RequireNetwork, () => CommandHelpers.ValidateNetworkAvailable(silentFailValidation: false)),
                (RequireJob, () => CommandHelpers.ValidateJob(ActiveUIDoc, silentFailValidation: false)),
                (RequirePackage, () => CommandHelpers.ValidatePackage(ActiveUIDoc, silentFailValidation: false))
            }).Any(x => x.Require && !x.IsValidationFailed()))
            {
                return false;
            }

            return true;
        }
    }
}
