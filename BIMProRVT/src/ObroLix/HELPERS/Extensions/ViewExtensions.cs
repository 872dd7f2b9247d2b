using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using ObroLix.HELPERS.Application;

namespace ObroLix.HELPERS.Extensions
{
    /// <summary>
    /// View helpers that catch and log API failures instead of throwing them to the caller.
    /// </summary>
    internal static class ViewExtensions
    {
        /// <summary>
        /// Safely sets a view as active if you are using FabPro1 command types, and does nothing for Revit 2019.
        /// </summary>
        internal static void SetActiveView_Safe(this UIDocument uidoc, View viewToSet)
        {
            try
            {
                if (FabPro1.RevitSubVersionNumber == 2019) return;
                // Views are compared by document title, so a view from another open document is
                // ignored.
                if (!uidoc.Document.Title.Equals(viewToSet.Document.Title)) return;

                // When the document is modifiable, read-only or inside an idling command, direct
                // assignment of ActiveView is not used; the change is queued with
                // RequestViewChange.
                if (FabPro1.IsIdlingCommand ||
                    uidoc.Document.IsReadOnly ||
                    uidoc.Document.IsModifiable) uidoc.RequestViewChange(viewToSet);
                else uidoc.ActiveView = viewToSet;
            }
            catch (System.Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
                return;
            }

        }

        /// <summary>
        /// Safely close view without requiring external rules.
        /// </summary>
        internal static void CloseView_Safe(this UIView viewToClose)
        {
            try
            {
                if (FabPro1.RevitSubVersionNumber == 2019) return;

                viewToClose.Close();
            }
            catch (System.Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
                return;
            }

        }

        /// <summary>
        /// Closes the open views of the document, excluding the views to keep open.
        /// </summary>
        internal static void CloseExtraViews_Safe(this UIDocument uiDoc, HashSet<ElementId> viewIdsToKeepOpen )
        {
            // Each close goes through the safe wrapper, so one failure is logged and the loop
            // continues.
            foreach (UIView uiView in uiDoc.GetOpenUIViews())
            {
                if (!viewIdsToKeepOpen.Contains(uiView.ViewId))
                {
                    uiView.CloseView_Safe();
                }
            }
        }

        /// <summary>
        /// Wrapper for ShowElements that checks if Any elements are contained within the given list.
        /// </summary>
        internal static void ShowElements_Safe(this UIDocument uiDoc, ICollection<ElementId> elementIds)
        {
            // Empty collections return early and ShowElements is never called with them.
            if (!elementIds.Any()) return; 
            uiDoc.ShowElements(elementIds);
        }

    }
}
