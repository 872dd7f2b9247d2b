/*
 * Runs the element rotation command inside one transaction group while a duplicate-value warning
 * suppression is active. The user picks an element, then a base element connected to it. The two
 * elements and the base pick point feed a data model that drives a rotation dialog. The group is
 * assimilated into one undo step only when the dialog returns true, and a cancelled pick ends the
 * command early.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.Application;
using Revit_Core.Commands;

namespace ProductivityTools_Revit.ElementRotation
{
    internal class ElementRotation : IGetsRevitResult
    {
        private UIApplication UIApp { get; }

        private UIDocument UIDoc { get; }

        private Document Doc { get; }

        public ElementRotation(UIApplication uiApp, UIDocument uiDoc)
        {
            UIApp = uiApp;
            UIDoc = uiDoc;
            Doc = UIDoc.Document;
        }

        public Result GetResult()
        {
            return this.runRotateElements();
        }

        private Result runRotateElements()
        {
            using (WarningSuppressions.SuppressDuplicateValueWarning(UIApp))
            {
                RotateElements();
            }

            return Result.Succeeded;
        }

        private void RotateElements()
        {
            using (TransactionGroup transactionGroup = new TransactionGroup(Doc, "Element Rotation"))
            {
                transactionGroup.Start();
                RunElementRotationDlg window;
                // The selection mode is disposed before the dialog result is read, so highlights
                // and the options bar are cleared whether the user confirms or not.
                using (ElementRotationSelectionMode elementRotation = new ElementRotationSelectionMode(UIDoc))
                {
                    var elementToRotate = elementRotation.SelectElementRotation("Select element for rotation");
                    if (elementToRotate == null)
                    {
                        return;
                    }
                    var rotationBase = elementRotation.SelectBaseRotationElement(elementToRotate.Value.element, "Select the element around whose connection the rotation will be performed");
                    if (rotationBase == null)
                    {
                        return;
                    }
                    var elementRotationDataModel = new ElementRotationDataModel_Revit(Doc, elementToRotate.Value.element, rotationBase.Value.element, rotationBase.Value.xyz);
                    window = new RunElementRotationDlg(elementRotationDataModel);
                    window.ShowDialog();
                }
                // DialogResult is a nullable bool, so both false and null roll back every change
                // the dialog made within the group.
                if (window.DialogResult != true)
                {
                    transactionGroup.RollBack();
                    return;
                }
                transactionGroup.Assimilate();
            }
        }
    }
}
