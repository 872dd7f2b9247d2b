/*
 * Base for legacy HangerWorks commands that fixes the product and adds two entry points. The
 * idling run sets FabPro1.IsIdlingCommand around Execute, and the manual run refreshes model
 * content, validates sign-in and product access, and then runs the command.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Application;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using System;
using System.Windows;
using Result = Autodesk.Revit.UI.Result;

namespace ObroLix.HELPERS
{
    public abstract class IHangerWorksCommand : IBradeliaCommand_Revit
    {
        public override BradeLiaProduct BradeLiaProduct => BradeLiaProducts.HangerWorks_Legacy;

        public override string SubGroup => GetSubGroup();

        public override string Name => GetCommand();

        internal Result ExecuteIdling()
        {
            Result rslt = Result.Succeeded;
            FabPro1.IsIdlingCommand = true;
            try
            {
                rslt = Execute();
            }
            catch (Exception ex)
            {
                // An exception is logged and the result stays Succeeded; the idling flag is
                // cleared on both paths.
                Log.Instance.Error(ex);
            }
            FabPro1.IsIdlingCommand = false;
            return rslt;
        }

        internal override Result ExecuteManually()
        {
            Result rslt;
            try
            {
                DocUtils.UpdateModelContent_onProductUpdate(Doc);
                rslt = ValidationPassed ? RunMethod() : Result.Failed;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                rslt = Result.Failed;
            }
            // ClickedButton is cleared after every manual run, whether it succeeded, failed
            // validation or threw.
            FabPro1.ClickedButton = null;
            return rslt;

        }


        private protected override bool validate()
        {
            //  assume validation passed
            bool rslt = true;

            if (RequireLogin)
            {
                rslt = CommandHelpers.ValidateAuthentication(Doc, true);
            }

            if (RequireProductAccess)
            {
                // This overwrites the login result, yet ValidateProductAccess returns false when
                // the user is not signed in, so a failed login still fails here.
                rslt = CommandHelpers.ValidateProductAccess(this);
            }

            if (!rslt)
            {
                return false;
            }

            return rslt;
        }
    }
}
