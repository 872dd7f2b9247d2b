/*
 * Provides the picks for bulk connecting. First comes a multi-pick of elements that have
 * connectors, then a single pick of a base element from a given subset, then a target element
 * whose free connector matches the base connector. SelectElementsGroup must run first, because
 * BaseElementAndPointSelection works from the ids it stores. Single picks go through GetReference,
 * which shows the prompt in the option bar only while picking, and the filters at the end decide
 * which elements each pick accepts.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS;
using ObroLix.HELPERS.UI;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using BradeLia.Revit.Utilities;
using Elements;
using System.Collections.Generic;
using System.Linq;

namespace ProductivityTools_Revit.BulkConnect
{
    internal class BulkConnectSelectionMode : System.IDisposable
    {
        private UIDocument UIDoc { get; }

        private RevitOptionBarMessage revitOptionBarMessage;

        private BradeLia.Revit.Controllers.ViewController revitViewController { get; }

        /// <summary>
        /// Ids from the last successful group pick. The property stays null until
        /// SelectElementsGroup succeeds, and Enumerable.Except throws if it is still null when
        /// used.
        /// </summary>
        private List<ElementId> selectedElements { get; set; }

        public BulkConnectSelectionMode(UIDocument uiDoc)
        {
            UIDoc = uiDoc;
            revitViewController = new BradeLia.Revit.Controllers.ViewController(UIDoc);

            revitOptionBarMessage = new RevitOptionBarMessage("Bulk Connect");
        }

        public List<Element> SelectElementsGroup()
        {
            UIDoc.Selection.SetElementIds(new List<ElementId>());
            // Collection of all selected elements
            IList<Reference> elementsToCpy = null;
            // Any exception from PickObjects, including the one Revit throws when the user
            // cancels, is swallowed and reported as a null result.
            try
            {
                elementsToCpy = UIDoc.Selection.PickObjects(ObjectType.Element, new SelectElementsGroupFilteer(), "Select the elements you wish to copy");
            }
            catch (System.Exception) { }
            if (elementsToCpy == null)
            {
                return null;
            }
            selectedElements = elementsToCpy.Select(r => r.ElementId).ToList();

            return BradeLia.Revit.Utilities.ElementSelections.GetElements(UIDoc.Document, elementsToCpy.Select(r => r.ElementId), false);
        }

        public (Element Element, XYZ Point)? BaseElementAndPointSelection(List<ElementId> ids)
        {
            Reference elementToCpyRef;

            // The group is started but never committed or assimilated, so the highlighting made
            // inside it is not kept once the using block disposes it.
            using (TransactionGroup tg = new TransactionGroup(UIDoc.Document, "Temporary highlighting"))
            {
                tg.Start();

                // Passes the group members outside ids and the ids themselves as separate lists;
                // for example, group {1,2,3,4} with ids {2,3} passes {1,4} and {2,3}.
                revitViewController.HighlightPrimaryElement(selectedElements.Except(ids).ToList(), ids);
                elementToCpyRef = GetReference(new BaseElementFilter(ids), "Select element near connection that you what to reproduce");
                if (elementToCpyRef == null)
                {
                    return null;
                }
                return (UIDoc.Document.GetElement(elementToCpyRef.ElementId), elementToCpyRef.GlobalPoint);
            }
        }

        public (Element Element, XYZ Point)? TargetElementSelection(Connector baseConnector, List<ElementId> ids)
        {
            Reference reference = GetReference(new TargetElementFilter(baseConnector, ids), "Select target element near connector");
            if (reference == null)
            {
                return null;
            }
            return (UIDoc.Document.GetElement(reference.ElementId), reference.GlobalPoint);
        }

        public void Dispose()
        {
            UIDoc.Selection.SetElementIds(new List<ElementId>());
        }

        private Reference GetReference(ISelectionFilter filter, string message)
        {
            UIDoc.Selection.SetElementIds(new List<ElementId>());
            revitOptionBarMessage.SetNewMessage(message);
            RibbonController.ShowOptionsBar(revitOptionBarMessage, true);
            Reference elementRef;
            if (filter == null)
            {
                elementRef = UIDoc.Selection.PickObject_Safe(ObjectType.Element, message);
            }
            else
            {
                elementRef = UIDoc.Selection.PickObject_Safe(ObjectType.Element, filter, message);
            }

            RibbonController.HideOptionsBar();

            if (elementRef == null) { return null; }
            return elementRef;
        }
    }

    #region selection filteres
    internal class SelectElementsGroupFilteer : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            // Any element with at least one connector from GetConnectorsSortedById(true) can join
            // the group.
            return elem.GetConnectorsSortedById(true).Any();
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }

    internal class BaseElementFilter : ISelectionFilter
    {
        public HashSet<ElementId> _allowedIds;
        public BaseElementFilter(IEnumerable<ElementId> allowedIds)
        {
            // A hash set keeps the lookup in AllowElement cheap, since AllowElement is called
            // repeatedly during a pick.
            this._allowedIds = new HashSet<ElementId>(allowedIds);
        }

        public bool AllowElement(Element elem)
        {
            return _allowedIds.Contains(elem.Id);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }

    internal class TargetElementFilter : ISelectionFilter
    {
        private Connector baseConnector { get; set; }
        private List<ElementId> _disallowedIds { get; set; }
        private bool isOLetOrSaddle { get; set; }

        public TargetElementFilter(Connector connector, List<ElementId> disallowedIds)
        {
            baseConnector = connector;

            // Computed once per filter. It is true when the base owner IsOLet, when the first
            // connector in AllRefs has an Id above 1, or when the owner IsJoint and the base
            // connector is free. With no refs, FirstOrDefault gives null, and the lifted
            // comparison null > 1 is false.
            isOLetOrSaddle =
                   baseConnector.Owner.IsOLet()
                || baseConnector.AllRefs.Cast<Connector>()?.FirstOrDefault()?.Id > 1
                || (baseConnector.Owner.IsJoint() && !baseConnector.IsConnected);
            _disallowedIds = disallowedIds;
        }

        public bool AllowElement(Element elem)
        {
            // Disallowed ids and anything whose form type IsAccessory are refused before any other
            // test.
            if (_disallowedIds.Contains(elem.Id) || FormTypeCache.GetFormType(elem).IsAccessory())
            {
                return false;
            }

            if (isOLetOrSaddle)
            {
                // In this case only straightness matters, and the connector checks below are
                // skipped.
                return FormTypeCache.ElementIsStraight(elem);
            }

            // Check if a free connector of elem is compatible with the base connector
            foreach (Connector targetConnector in elem.GetConnectorsSortedById(false))
            {
                // A connected connector, or one of another Domain, can never take the base
                // connection.
                if (targetConnector.IsConnected || baseConnector.Domain != targetConnector.Domain)
                {
                    continue;
                }

                var baseConnectorDimensions = Connectors_Extension.GetConnectorSizes(baseConnector);
                var targetConnectorDimensions = Connectors_Extension.GetConnectorSizes(targetConnector);

                // Sizes must match exactly, with no tolerance, and IsAntidirected must hold for
                // the two Z axes. Example: a base of diameter 0.5 with BasisZ (1,0,0) accepts a
                // free target of diameter 0.5 with BasisZ (-1,0,0), but skips one pointing
                // (1,0,0).
                if (baseConnectorDimensions.diameter != targetConnectorDimensions.diameter
                    || baseConnectorDimensions.height != targetConnectorDimensions.height
                    || baseConnectorDimensions.wid != targetConnectorDimensions.wid
                    || XyzExtensions.IsAntidirected(baseConnector.CoordinateSystem.BasisZ, targetConnector.CoordinateSystem.BasisZ) == false)
                {
                    continue;
                }

                return true;
            }

            // Reached when no free, matching connector was found, including when the element has
            // no connectors at all.
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
    #endregion
}
