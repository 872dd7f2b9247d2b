/*
 * Moves Revit model elements to a newer parameter set inside one transaction. It replaces
 * families, loads shared parameters and clears unused ones. It then copies each element's value
 * from every old parameter to its mapped new parameter, behind a cancellable progress form.
 * Cancelling or any exception rolls the whole transaction back. Otherwise the transaction is
 * committed and the count of valid elements is reported.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.BRADELIA.WPF;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.ParametersTransition;
using BradeLia.Revit.SharedParameters;
using System.Linq;

namespace BradeLia.ParameterTransition.Revit
{
    internal class ParamDataUpdater_Revit : IParamDataUpdater
    {
        internal Document Doc;

        internal ParamDataUpdater_Revit(Document doc)
        {
            Doc = doc;
        }

        public void UpdateProjectData()
        {
            // With no model elements, no transaction or progress form is opened.
            var elements = Selections.GetModelElements(Doc);
            if (elements.Count == 0) { return; }

            // The parameter pool is built before the transaction starts, from the elements as they
            // are at that point.
            var elementDataPool = new ElementDataPool(doc: Doc, ElementDataPool.Include.Parameters, elements);
            var progressform = new ProgressForm("Update Project Data", "Updating BradeLia parameters and families. This may take some time..." + System.Environment.NewLine, elements.Count, isCancellable: true);

            using (var tr = new Transaction(Doc, "Project Data Update"))
            {
                tr.Start();
                try
                {
                    // Families and parameters are loaded before the loop, so the mapped targets
                    // are in the document before any value is copied.
                    loadParametersAndFamilies(Doc);


                    // The query is deferred, so the Count() in the final message runs the
                    // IsValidObject filter again.
                    var validElements = elements.Where(x =>x.IsValidObject);
                    foreach (var e in validElements)
                    {
                        updateElementData(e, elementDataPool);

                        // Cancellation is checked after each element is updated, and the rollback
                        // then discards every change, including that element's.
                        if (progressform.IsCancelled)
                        {
                            tr.RollBack();
                            progressform.Close();
                            break;
                        }
                        progressform.Increment();
                    }

                    // After a rollback the transaction no longer counts as started, so the commit
                    // and success message are skipped.
                    if (tr.HasStarted())
                    {
                        tr.Commit();
                        progressform.Close();
                        Autodesk.Revit.UI.TaskDialog.Show("Done", $"Data on {validElements.Count()} " + "elements successfully updated.");
                    }
                    return;
                }
                catch (System.Exception ex)
                {
                    // Any failure is logged, and the transaction is rolled back, so no partial
                    // update remains.
                    Log.Instance.Error(ex);
                    tr.RollBack();
                    progressform.Close();
                    return;
                }
            }
        }

        /// <summary>
        /// For each old-to-new pair, a non-null old value is written to the property named by Item1
        /// through SetModelValue. Pairs whose old property is missing or null, or whose new
        /// property is missing, are skipped.
        /// </summary>
        private void updateElementData(Element element, ElementDataPool elementDataPool)
        {

            var elementData = elementDataPool.GetElementDataSet(element);

            foreach (var m in BradeLiaParamMap.OldToNewParametersMap)
            {
                var value = elementData.GetProperty(m.Key)?.Value;
                if (value != null)
                {
                    elementData.GetProperty(m.Value.Item1)?.SetModelValue(value);
                }
            }
        }

        /// <summary>
        /// Order: families are replaced, then shared parameters are loaded, then unused parameters
        /// are cleared.
        /// </summary>
        private void loadParametersAndFamilies(Document doc)
        {           
            DocUtils.ReplaceWithNewFamilies(doc);
            BradeLia_SharedParamManager.Instance.LoadParameters(doc);
            DocUtils.ClearUnusedParameters(doc);
        }
    }
}
