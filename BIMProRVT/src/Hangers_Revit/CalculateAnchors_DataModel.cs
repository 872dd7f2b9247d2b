/*
 * Backs the anchor-calculation dialog. Construction scans the selected or visible attachment
 * instances, builds one AnchorRelationship row per anchor and activates the current 3D view with
 * its template cleared. Each row records the anchor and owning hanger ids and descriptions, its
 * relationship string and the hanger's FP Guid, and gets a status from a proximity test and an
 * id-match test. CalculateAnchors writes a fresh guid onto each hanger and its pending anchors,
 * and DeleteAnchors removes the ticked anchors. Both commands change the rows in HangerAnchors,
 * the collection the UI binds to, only after their Revit transaction commits.
 */
using ObroLix.Hangers.DataModel;
using ObroLix.HELPERS;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Hangers;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Creation;

using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hangers_Revit
{
    public class CalculateAnchors_DataModel : ICalculateAnchorsDataModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised through OnPropertyChanged, which in this class only the HangerAnchors setter
        /// calls, so row additions depend on the collection's own change events.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Calculate Anchors Revit Document
        /// </summary>
        internal Document _doc { get; set; }

        /// <summary>
        /// Revit UI Doc for Zoom to Element
        /// </summary>
        Autodesk.Revit.UI.UIDocument _uiDoc { get; set; }

        /// <summary>
        /// Calculate Anchors View. The current view is changed to this view in order to 
        /// ensure that all selected anchors are visible in the view
        /// </summary>
        View3D CalculateAnchorsView { get; set; }

        /// <summary>
        /// XYZ of _anchorPoint for Hanger matching/emptying
        /// </summary>
        XYZ _anchorPoint { get; set; }

        /// <summary>
        /// Observable collection of anchor relationships to back UI.
        /// </summary>
        ObservableCollection<AnchorRelationship> _anchors
            = new ObservableCollection<AnchorRelationship>();

        /// <summary>
        /// Observable collection of hanger anchor relationships
        /// </summary>
        public ObservableCollection<AnchorRelationship> HangerAnchors
        {
            get
            {
                return _anchors;
            }

            set
            {
                // Swaps the backing field that the scan, ShowInModel and both commands read, then
                // notifies the binding.
                _anchors = value;
                OnPropertyChanged(nameof(HangerAnchors));
            }
        }

        /// <summary>
        /// Order matters: _uiDoc and _doc must be set before the view is prepared, because that
        /// step also gathers anchors through both of them.
        /// </summary>
        internal CalculateAnchors_DataModel(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
            _doc = uiDoc.Document;

            CalculateAnchorsView = createCalculateAnchorsView(_doc);
            // Activates the view prepared above, which is the document's active view when it is a
            // 3D view.
            _uiDoc.SetActiveView_Safe(CalculateAnchorsView);
        }

        /// <summary>
        /// CallerMemberName supplies the calling member's name when no argument is given.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Prepares the active 3D view for anchor calculations: gathers the anchors and removes the view template.
        /// Returns null if the active view is not a 3D view.
        /// </summary>
        private View3D createCalculateAnchorsView(Document doc)
        {
            // A non-3D active view casts to null, yet the anchors are still gathered and the
            // transaction is still started before null is returned.
            View3D calculateAnchorsView = doc.ActiveView as View3D;

            // Anchors are collected before the transaction, so the rows are filled even when the
            // view turns out not to be 3D.
            getCompleteAnchorsList();

            using (var documentSetting = new Transaction(doc, "Calculate Anchors"))
            {
                documentSetting.Start();
                try
                {
                    if (calculateAnchorsView == null)
                    {
                        // Returning inside the using disposes the uncommitted transaction, which
                        // Revit then rolls back.
                        return null;
                    }

                    if (calculateAnchorsView.ViewTemplateId != ElementId.InvalidElementId)
                    {
                        // Clearing the template leaves this view's display settings editable in
                        // the view itself.
                        calculateAnchorsView.ViewTemplateId = ElementId.InvalidElementId;
                    }

                    documentSetting.Commit();
                }
                catch (Exception e) { documentSetting.RollBack(); Log.Instance.Error(e); }
            }

            return calculateAnchorsView;
        }

        /// <summary>
        /// Receive all selected attachment instances
        /// </summary>
        /// <returns></returns>
        List<FamilyInstance> getSelectedAnchors()
        {
            // Takes whatever the helper returns for the selection or active view, keeps only
            // family instances, and of those only the ones the attachment-family check accepts.
            return ElementSelections.GetSelectedOrActiveViewElements(_uiDoc, true).OfType<FamilyInstance>()
                .Where(x => x.IsBIMProAttachmentFamily()).ToList(); 
        }

        /// <summary>
        /// Zoom to element in UI
        /// </summary>
        public void ShowInModel()
        {
            try
            {
                List<ElementId> selectedAnchorElementIds = new List<ElementId>();

                // Rows with no AnchorId or not ticked are skipped, and each remaining integer id
                // is turned back into an ElementId.
                HangerAnchors.Where(a => a.AnchorId != null && a.Selected.Equals(true)).ToList().ForEach(x =>
                {
                    selectedAnchorElementIds.Add(ElementIdUtils.New(x.AnchorId));
                });

                if (selectedAnchorElementIds.Count > 0)
                {
                    _uiDoc.Selection.SetElementIds(selectedAnchorElementIds);
                    
                    // The selection is read back, and an empty result stops with a message instead
                    // of zooming to nothing.
                    var ids = _uiDoc.Selection.GetElementIds();
                    if (!ids.Any())
                    {
                        TaskDialog.Show("Attachment Not Found", "The selected attachment is no longer in the view");
                        return;
                    }

                    // Zooms the active view to the selected anchors.
                    _uiDoc.ShowElements(ids);
                }


            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }
        }
      
        /// <summary>
        /// get complete anchors list
        /// </summary>
        void getCompleteAnchorsList()
        {
            // Get selected/current view anchors
            List<FamilyInstance> selectedAnchors = getSelectedAnchors();
            // A single pool serves every anchor in this pass.
            ElementDataPool pool = new ElementDataPool(_doc);
            if (selectedAnchors != null && selectedAnchors.Any())
            {
                foreach (FamilyInstance itemAnchor in selectedAnchors)
                {
                    // The row is only added to _anchors at the end of the try, so an exception
                    // anywhere in between logs the error and drops that anchor.
                    AnchorRelationship _anchor = new AnchorRelationship();
                    try
                    {
                        var itemData = pool.GetElementDataSet(itemAnchor);

                        ElementId _anchorId = itemAnchor.Id;
                        _anchor.AnchorId = _anchorId.GetValue_Integer();

                        // The owner id comes from the FpOwnerId display text: a missing property
                        // gives null, which Convert.ToInt32 turns into 0, while non-numeric text
                        // throws and drops the row.
                        ElementId _hangerId = ElementIdUtils.New(Convert.ToInt32(itemData.GetProperty(KeyDefs.BIMPro.FpOwnerId)?.DisplayValue));
                        _anchor.HangerId = _hangerId.GetValue_Integer();

                        // Descriptions and the relationship string are copied as display text and
                        // stay null when the property is absent.
                        _anchor.AnchorDescription = itemData.GetProperty(KeyDefs.BIMPro.FpAttachmentDescription)?.DisplayValue;
                        _anchor.HangerDescription = itemData.GetProperty(KeyDefs.BIMPro.FpHangerName)?.DisplayValue;
                        _anchor.Relationship = itemData.GetProperty(KeyDefs.BIMPro.FpAttachmentId)?.DisplayValue;
                        // CalculateAnchors writes this guid on the hanger and into its anchors' relationship.
                        _anchor.FPGuid = _doc.GetElement(_hangerId)?.GetParameters("FP Guid").FirstOrDefault()?.AsString();

                        var _anchorElement = _doc.GetElement(_anchorId);
                        // _anchorPoint is a shared field overwritten for each anchor, and it is
                        // null when the anchor has no point location.
                        _anchorPoint = (_anchorElement?.Location as LocationPoint)?.Point;
                        _anchor.AttachmentStatus = getAttachmentStatus(_anchor, _hangerId, _anchorId, _anchorPoint);

                        // The proximity test is run again here to pick the connector id.
                        var _proxCheck = proximityCheck(_hangerId, _anchorPoint);
                        // Near its hanger, the connector id is the last character of the
                        // relationship, so a relationship ending in "-2" gives "2"; otherwise it
                        // is empty. A null relationship throws here and drops the row.
                        _anchor.ConnectorId = _proxCheck
                            ? _anchor.Relationship.Last().ToString()
                            : string.Empty;

                        _anchors.Add(_anchor);
                    }
                    catch (Exception e) { Log.Instance.Error(e); }
                }
            }
            else
            {
                // Shown when no attachment instances were found, leaving _anchors empty.
                TaskDialog.Show("No Anchors/Attachments Found", "No anchors/attachments in the selected view.");
            }
        }

        /// <summary>
        /// Checks all parameters for anchor and determines status
        /// </summary>
        /// <param name="anchor"></param>
        /// <param name="_hangerId"></param>
        /// <param name="_anchorId"></param>
        /// <param name="_anchorPoint"></param>
        string getAttachmentStatus(AnchorRelationship anchor, ElementId _hangerId, ElementId _anchorId, XYZ _anchorPoint)
        {
            // The exact status text matters, because CalculateAnchors only acts on rows whose
            // status equals "Calculate Anchor".
            var _status = string.Empty;
            if (ElementIdentification.IsValid(_hangerId)
                && ElementIdentification.IsValid(_anchorId))
            {
                var _proxCheck = proximityCheck(_hangerId, _anchorPoint);
                var _anchorIDCheck = anchorIDCheck(anchor, _hangerId, _anchorId); 

                // Near and matched gives Correct, near but unmatched gives Calculate Anchor, and
                // not near gives No Hanger Found.
                _status = _proxCheck && _anchorIDCheck 
                    ? _status = "Correct" 
                    : _proxCheck && !_anchorIDCheck 
                    ? _status = "Calculate Anchor" 
                    : !_proxCheck 
                    ? _status = "No Hanger Found"
                    : _status = "No Calculated Value";
            }
            else if (!ElementIdentification.IsValid(_hangerId))
            {
                // Reached whenever the hanger id is invalid, whatever the anchor id is.
                _status = "No Hanger Found";
            }
            else
            {
                // Reached only when the hanger id is valid but the anchor id is not.
                _status = "No Calculated Value";
            }
            return _status;
        }

        /// <summary>
        /// Checks whether hanger is in proximity of anchor location
        /// </summary>
        /// <param name="_hangerId"></param>
        /// <param name="_anchorPoint"></param>
        /// <returns></returns>
        bool proximityCheck(ElementId _hangerId, XYZ _anchorPoint)
        {
            var _proxCheck = false;
            // Revit lengths are in feet, so 3/36 ft is 1 inch each way, making a cube about 2
            // inches on a side around the anchor point. A null point throws in Subtract below.
            var _offset = (3 / 36d);
            var _bb = new BoundingBoxXYZ()
            {
                Min = _anchorPoint.Subtract(new XYZ(_offset, _offset, _offset)),
                Max = _anchorPoint.Add(new XYZ(_offset, _offset, _offset))
            };

            // The hanger counts as near only if the element query over this box returns its id.
            if (ElementSelections.GetElements(_doc, _bb).Select(x => x.Id).Contains(_hangerId))
            {
                _proxCheck = true;
            }

            return _proxCheck;
        }

        /// <summary>
        /// Checks whether the Anchor matched to the Hanger
        /// </summary>
        /// <param name="anchor"></param>
        /// <param name="_hangerId"></param>
        /// <param name="_anchorId"></param>
        /// <returns></returns>
        bool anchorIDCheck(AnchorRelationship anchor, ElementId _hangerId, ElementId _anchorId)
        {
            // Either test alone sets a match: the relationship contains the hanger's integer id as
            // text, or it contains the hanger's FP Guid.
            var _anchorIDCheck = false;
            if (_hangerId != null)
            {
                // This is a substring match, so hanger id 123 also matches a relationship
                // containing 12345. A null relationship throws here.
                if (anchor.Relationship.Contains(_hangerId.GetValue_Integer().ToString()))
                {
                    _anchorIDCheck = true;
                }
            }
            if (_anchorId != null)
            {
                // The guid test is skipped when no FP Guid was read, and it is gated on the anchor
                // id rather than the hanger id.
                if (!string.IsNullOrWhiteSpace(anchor.FPGuid?.ToString()) && anchor.Relationship.Contains(anchor.FPGuid.ToString()))
                {
                    _anchorIDCheck = true;
                }
            }

            return _anchorIDCheck;
        }

        /// <summary>
        /// Calculate Anchors
        /// </summary>
        public void CalculateAnchors()
        {
            // All parameter writes share one transaction, so a failure on any hanger or anchor
            // rolls back every write.
            using (var documentSetting = new Transaction(_doc, "Calculate Anchors"))
            {
                documentSetting.Start();
                try
                {
                    // Only ticked rows whose status is exactly "Calculate Anchor" take part,
                    // grouped so that each hanger gets one guid shared by all of its anchors.
                    var anchorGroupings = from anchor in HangerAnchors
                                          where anchor.Selected == true && anchor.AttachmentStatus.Equals("Calculate Anchor")
                                          group anchor by anchor.HangerId;

                    var pendingRows = new List<Tuple<AnchorRelationship, string>>();
                    foreach (var group in anchorGroupings)
                    {
                        // A new guid is made per hanger on every run, so rerunning replaces
                        // earlier links with a fresh value.
                        Guid guid = Guid.NewGuid();

                        // FirstOrDefault gives null when the hanger has no FP Guid parameter, and
                        // Set then throws and the catch rolls everything back.
                        _doc.GetElement(ElementIdUtils.New(group.Key)).GetParameters("FP Guid").FirstOrDefault().Set(guid.ToString());

                        AnchorRelationship anchor;
                        using (var anchorsEnumerator = group.GetEnumerator())
                        {
                            while (anchorsEnumerator.MoveNext())
                            {
                                anchor = anchorsEnumerator.Current;
                                // Each anchor gets the text "guid-connector", for example the guid
                                // followed by "-2".
                                _doc.GetElement(ElementIdUtils.New(anchor.AnchorId))
                                    .GetParameters("FP Attachment ID").FirstOrDefault()
                                    .Set(guid.ToString() + "-" + anchor.ConnectorId);

                                // The UI rows are updated after commit so the grid shows the new link
                                // without rescanning the model.
                                pendingRows.Add(Tuple.Create(HangerAnchors.Where(x => x.AnchorId == anchor.AnchorId).FirstOrDefault(), guid.ToString() + "-" + anchor.ConnectorId));
                            }
                        }
                    }

                    // Rows change only after Commit succeeds, so a rolled-back run leaves their
                    // old relationship and status in the grid.
                    documentSetting.Commit();
                    foreach (var row in pendingRows)
                    {
                        row.Item1.Relationship = row.Item2;
                        // The row is marked Correct without rechecking the model.
                        row.Item1.AttachmentStatus = "Correct";
                    }
                }
                catch (Exception e) { documentSetting.RollBack(); Log.Instance.Error(e); }
            }
        }

        /// <summary>
        /// Delete Anchors
        /// </summary>
        public void DeleteAnchors()
        {
            // Deletes every ticked row's anchor element in one transaction, so a failure on any id
            // rolls back all deletions.
            using (var documentSetting = new Transaction(_doc, "Delete Anchors"))
            {
                documentSetting.Start();
                try
                {
                    var anchorsSelectedForDeletion = HangerAnchors.Where(x => x.Selected == true).Distinct().ToList();

                    // An empty selection shows a message and then still commits an empty
                    // transaction.
                    if (anchorsSelectedForDeletion.Count < 1)
                    {
                        TaskDialog.Show("No Anchors Selected", "Select an anchor to delete");
                    }

                    foreach (var anchor in anchorsSelectedForDeletion)
                    {
                        // Deletion uses the integer id stored on the row.
                        _doc.Delete(ElementIdUtils.New(anchor.AnchorId));
                    }
                    documentSetting.Commit();
                    // The rows are removed after commit, so a rollback leaves them in the grid.
                    foreach (var anchor in anchorsSelectedForDeletion)
                    {
                        HangerAnchors.Remove(anchor);
                    }
                }
                catch (Exception e) { documentSetting.RollBack(); Log.Instance.Error(e); }
            }
        }
    }
}
