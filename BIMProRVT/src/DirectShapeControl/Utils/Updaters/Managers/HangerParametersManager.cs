using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;

namespace DirectShapeControl.Utils.Updaters.Managers
{
    /// <summary>
    /// Handles the hangers assigning after the updating of the elements
    /// </summary>
    [Export(typeof(HangerManager))]
    internal class HangerParametersManager : HangerManager
    {
        /// <summary>
        /// Runs third among the exported hanger managers.
        /// </summary>
        public override int Order { get { return 3; } }

        /// <summary>
        /// Handles:
        /// - assign parameter values for selected hanger
        /// - assign parameter values to hangers after update selected mep elements (lengths parameters)
        /// - update parameter values to hangers after update MEP connectors (twist/level/offset parameters)
        /// - update parameter values to hangers after update hangers connectors (twist/level/offset parameters, current and closest mep instance parameters)
        /// - update parameter values to hangers after update hangers connectors which attached to element (current and closest mep instance parameters)
        /// </summary>
        public override void Handle(UpdaterData data)
        {
            try
            {
                var doc = data.GetDocument();
                var updatedElementIds = data.GetAddedElementIds()
                    .Concat(data.GetModifiedElementIds())
                    .Distinct();
                List<Element> elements = ElementSelections.GetElements(doc, updatedElementIds, false);
                IEnumerable<DirectShape> shapes = elements.OfType<DirectShape>();

                //# assign parameter
                if (shapes.Count() > 0)
                {
                    foreach (DirectShape shape in shapes)
                    {
                        // Each hanger is wrapped on its own, so one failure does not stop the
                        // others.
                        DirectShapeControl.Extensions.ExceptionsExtensions.RunSafe(() => TryAssignParameters(shape), $"Updater HPM: update of parameters was failed for hanger {shape?.Id.GetValue_Integer()}.");
                    }
                }

                foreach (Element element in elements.Where(e => !(e is DirectShape)))
                {
                    DirectShapeControl.Extensions.ExceptionsExtensions.RunSafe(() =>
                    {
                        IEnumerable<string> hangerIds = new List<string>();
                        // Linked models collect hanger ids across every aligned model of the link.
                        // Other elements use their own aligned list.
                        if (element is RevitLinkInstance linkElement)
                        {
                            hangerIds = HangerParametersUtils.GetLinkedAlignedProperties(linkElement).AlignedModels.SelectMany(am => am.Value.AlignedDirectShapesUniqueId).ToList();
                        }
                        else
                        {
                            hangerIds = HangerParametersUtils.GetAlignedProperties(element, new HangerDocumentInfo(element.Document)).AlignedDirectShapesUniqueId.ToList();
                        }

                        // Ids that no longer resolve to a DirectShape are silently dropped.
                        IEnumerable<DirectShape> hangers = hangerIds.Select(hId => element.Document.GetElement(hId) as DirectShape).Where(h => h != null);

                        foreach (DirectShape hanger in hangers)
                        {
                            DirectShapeControl.Extensions.ExceptionsExtensions.RunSafe(() => TryAssignParameters(hanger), $"Updater HPM: update of parameters was failed for hanger {hanger?.Id.GetValue_Integer()} on the MEP {element?.Id.GetValue_Integer()}.");
                        }
                    }, $"Updater HPM: update of parameters was failed for hangers on the MEP {element?.Id.GetValue_Integer()}.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
