/*
 * Drives the two picks of the element rotation command and cleans up after them. getReference
 * shows a prompt in the options bar and repeats a pick until it returns a reference. The two
 * public select methods turn that pick into an element and its picked point, highlight it, and
 * record its id so Dispose can reset colours. SelectionElementFilter limits the first pick to
 * connected parts that aren't welds, joints, couplings or flanges. BaseRotationElementFilter
 * limits the second pick to the nearest such part found across each connected connector of the
 * first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS;
using ObroLix.HELPERS.UI;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProductivityTools_Revit.ElementRotation
{
    internal class ElementRotationSelectionMode : IDisposable
    {
        private RevitOptionBarMessage revitOptionBarMessage;
        private List<ElementId> HighlightedElementsId;
        internal UIDocument UIDoc { get; }
        private ViewController revitViewController { get; }

        public ElementRotationSelectionMode(UIDocument uiDoc)
        {
            this.UIDoc = uiDoc;
            this.revitViewController = new ViewController(UIDoc);
            this.revitOptionBarMessage = new RevitOptionBarMessage("Element Rotation");
            HighlightedElementsId = new List<ElementId>();
        }

        /// <summary>
        /// Clearing the selection first leaves no earlier selection showing while the prompt runs;
        /// the options bar is hidden here only after a successful pick.
        /// </summary>
        private Reference getReference(ISelectionFilter filter, string message)
        {
            Reference references = null;
            UIDoc.Selection.SetElementIds(new List<ElementId>());
            revitOptionBarMessage.SetNewMessage(message);
            RibbonController.ShowOptionsBar(revitOptionBarMessage, true);
            var isFitting = true;
            // A pick that returns no reference is retried. A cancel or any other pick failure
            // returns null, and the caller treats null as the end of the command.
            do
            {
                try
                {
                    references = UIDoc.Selection.PickObject(ObjectType.Element, filter, message);
                    isFitting = references != null;
                }
                catch (Exception)
                {
                    // The options bar is left visible on cancel or failure here and is hidden
                    // only in Dispose.
                    return null;
                }
            } while (!isFitting);
            RibbonController.HideOptionsBar();
            return references;
        }

        public (Element element, XYZ xyz)? SelectElementRotation(string msg)
        {
            var reference = getReference(new SelectionElementFilter(), msg);
            if (reference == null)
            {
                return null;
            }
            Element element = UIDoc.Document.GetElement(reference);
            // The picked element becomes the primary highlight with no secondary ones; its id is
            // recorded only when valid, so Dispose resets colours only on ids it can use.
            revitViewController.HighlightPrimaryElement(new List<ElementId>() { element.Id }, new List<ElementId>());
            if (ElementIdentification.IsValid(element.Id))
            {
                HighlightedElementsId.Add(element.Id);
            }
            // GlobalPoint is the point on the element where the user clicked, in model
            // coordinates.
            return (element, reference.GlobalPoint);
        }

        public (Element element, XYZ xyz)? SelectBaseRotationElement(Element selectedElement, string msg)
        {
            // The filter is built from the first element's connectors at this moment, so only
            // neighbours reachable from it can be picked.
            var reference = getReference(new BaseRotationElementFilter(selectedElement), msg);
            if (reference == null)
            {
                return null;
            }
            Element element = UIDoc.Document.GetElement(reference);
            // Both picks stay highlighted, the rotating element as primary and the base as
            // secondary; only the base id is added here, since the first was recorded earlier.
            revitViewController.HighlightPrimaryElement(new List<ElementId>() { selectedElement.Id }, new List<ElementId>() { element.Id });
            if (ElementIdentification.IsValid(element.Id))
            {
                HighlightedElementsId.Add(element.Id);
            }

            return (element, reference.GlobalPoint);
        }

        /// <summary>
        /// Clears the selection, resets the colours of every recorded highlight and hides the
        /// options bar; the caller's using block runs this after a cancelled pick as well as after
        /// the dialog.
        /// </summary>
        public void Dispose()
        {
            UIDoc.Selection.SetElementIds(new List<ElementId>());
            if (HighlightedElementsId.Any())
            {
                revitViewController.ResetColorChanges(HighlightedElementsId);
            }
            RibbonController.HideOptionsBar();
        }
    }

    /// <summary>
    /// Limits the base pick to the ids found from the rotating element's connected connectors,
    /// walking past welds, joints, couplings and flanges to the next part.
    /// </summary>
    internal class BaseRotationElementFilter : ISelectionFilter
    {
        public HashSet<ElementId> _allowedIds;

        public BaseRotationElementFilter(Element element)
        {
            _allowedIds = new HashSet<ElementId>(getFilteredElementIds(element));
        }

        private bool isValidFormType(BradeLia.Common.Enumerations.FormType type)
        {
            return !Elements.FormTypes.IsWeld(type) && !Elements.FormTypes.IsJoint(type) && !Elements.FormTypes.IsCoupling(type) && !Elements.FormTypes.IsFlange(type);
        }

        private List<ElementId> getFilteredElementIds(Element element)
        {

            List<ElementId> baseRotationIds = new List<ElementId>();
            foreach (Connector connector in element.GetConnectorsSortedById(true))
            {
                if (connector.IsConnected)
                {
                    // Can add null when a connector's references lead only back to the element
                    // itself, or when a skipped part has no other connector.
                    baseRotationIds.Add(getNextFreeElement(element, connector));
                }
            }

            return baseRotationIds;
        }



        /// <summary>
        /// Follows one connection to the first part that is not a weld, joint, coupling or flange.
        /// It takes the first connector joined to parentConnector whose owner is another element.
        /// If that owner is a valid part, its id is returned; otherwise the walk leaves the owner
        /// through one of its other connectors and recurses. Example: pipe A connected to a weld
        /// that is connected to pipe B gives B's id, and A connected straight to B gives B's id at
        /// once.
        /// </summary>
        private ElementId getNextFreeElement(Element parentElement, Connector parentConnector)
        {
            ConnectorSet connectors = parentConnector.AllRefs;
            Connector element0Connector = null;
            foreach (Connector connector in connectors)
            {
                if (connector.Owner.Id != parentElement.Id)
                {
                    element0Connector = connector;
                    break;
                }
            }

            if (element0Connector == null)
            {
                return null;
            }
            Element parentElement1 = element0Connector.Owner;

            if (isValidFormType(FormTypeExtensions_Revit.GetFormType(parentElement1)))
            {
                return parentElement1.Id;
            }
            ConnectorManager cm1 = parentElement1.GetConnectorManager();
            Connector element1Connector = null;
            // Any connector other than the entry one is taken, so for a fitting with more than two
            // connectors only the first other one is followed.
            foreach (Connector item in cm1.Connectors)
            {
                if (item.Id != element0Connector.Id)
                {
                    element1Connector = item;
                    break;
                }
            }
            if (element1Connector == null)
            {
                return null;
            }
            return getNextFreeElement(parentElement1, element1Connector);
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

    internal class SelectionElementFilter : ISelectionFilter
    {

        public SelectionElementFilter()
        { }

        bool isValidFormType(BradeLia.Common.Enumerations.FormType type)
        {
            return !Elements.FormTypes.IsWeld(type) && !Elements.FormTypes.IsJoint(type) && !Elements.FormTypes.IsCoupling(type) && !Elements.FormTypes.IsFlange(type);
        }

        /// <summary>
        /// Allows only elements that are not welds, joints, couplings or flanges and that have at
        /// least one connector; the form type here comes from FormTypeCache, while the base filter
        /// reads it through FormTypeExtensions_Revit.
        /// </summary>
        public bool AllowElement(Element elem)
        {
            return isValidFormType(FormTypeCache.GetFormType(elem)) && elem.GetConnectorsSortedById(true).Any();
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
