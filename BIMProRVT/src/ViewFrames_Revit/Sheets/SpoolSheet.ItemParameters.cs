/*
 * Writes fabrication data onto the Revit elements of a spool sheet as shared parameters, each
 * looked up by its GUID. One group of static setters takes raw Revit elements and computes size,
 * description, material, weight, service, insulation, length and end preparations through a
 * SimpleRevitElement wrapper. The other group takes FabProObject_Revit items, keeps only those of
 * the matching ObjectType and copies the values they already hold. Per-item setters catch any
 * exception and add that element's id once to the caller's failedIds list, so the rest of the
 * batch still runs. ResetElementParameters runs the whole sequence on the sheet: it reads or
 * creates objects, clears and rewrites parameters, regroups the results by type and then sets
 * schedule visibility.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using BradeLia.Controllers;
using BradeLia.Logging;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;

using ObroLix.HELPERS.Extensions;
using ObroLix.ProjectManagement;

using Autodesk.Revit.DB;

using Revit_Core.Data;
using System.Linq;

using ViewFrames_Revit.Views;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.PropertyData.PropertyDefinitions;

using System;
using BradeLia.Data;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Parameters;

namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
        /// <summary>
        /// Each value is computed from the live model rather than read from a prepared object. A
        /// parameter that is missing on an element is skipped through the null-conditional call.
        /// Every value is passed twice, once raw and once as its string form, together with the
        /// caller's override flag.
        /// </summary>
        public static void SetMaterialParameters(IEnumerable<Element> elements, bool overrideExistingValues, ref List<ElementId> failedIds)
        {
            foreach (Element element in elements)
            {
                try
                {
                    // The wrapper and GetSize both receive the whole collection as well as the
                    // current element, so their results can depend on the other elements being
                    // processed.
                    var revitElement = new SimpleRevitElement(element, elements);

                    var fpSize = revitElement.GetSize(elements);
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpSize.GUID)?.SetParameterValue(fpSize, fpSize, overrideExistingValues);
                
                    var fpDescription = revitElement.GetDescription();
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDescription.GUID)?.SetParameterValue(fpDescription, fpDescription, overrideExistingValues);
                
                    var fpMaterialNameString = revitElement.GetMaterial();
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpMaterialName.GUID)?.SetParameterValue(fpMaterialNameString, fpMaterialNameString, overrideExistingValues);
                
                    var fpWeight = element.GetWeight();
                    // Weight can be null, so ToString is guarded and a null string is passed in
                    // that case.
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.m_weight.GUID)?.SetParameterValue(fpWeight, fpWeight?.ToString(), overrideExistingValues);
                        
                    var fpServiceName = revitElement.GetServiceName();
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpServiceName.GUID)?.SetParameterValue(fpServiceName, fpServiceName, overrideExistingValues);
                    
                    var fpInsulation = element.GetInsulation();
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpInsulationName.GUID)?.SetParameterValue(fpInsulation, fpInsulation, overrideExistingValues);
                    
                    // Only ducts get a length and end preparations in this overload; pipes and
                    // other MEP types receive just the six common values above.
                    if (revitElement.MepType == MepType.Duct)
                    {
                        var fpLength = revitElement.GetLength();
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpLength.GUID)?.SetParameterValue(fpLength, fpLength.ToString(), overrideExistingValues);
                        
                        // End preparations are written by position, up to four of them. For
                        // example, a list of two fills EndPrep1 and EndPrep2 and leaves EndPrep3
                        // and EndPrep4 untouched; any entries past the fourth are ignored.
                        var fpEndPreps = revitElement.GetDuctEndPreps();
                        
                        if(fpEndPreps.Count > 0)
                        {
                            element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep1.GUID)?.SetParameterValue(fpEndPreps[0], fpEndPreps[0], overrideExistingValues);
                        }
                        
                        if(fpEndPreps.Count > 1)
                        {
                            element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep2.GUID)?.SetParameterValue(fpEndPreps[1], fpEndPreps[1], overrideExistingValues);
                        }
                        
                        if(fpEndPreps.Count > 2)
                        {
                            element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep3.GUID)?.SetParameterValue(fpEndPreps[2], fpEndPreps[2], overrideExistingValues);
                        }
                        
                        if(fpEndPreps.Count > 3)
                        {
                            element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep4.GUID)?.SetParameterValue(fpEndPreps[3], fpEndPreps[3], overrideExistingValues);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The Contains check keeps each id in the list only once, even when several
                    // calls share the same list. failedIds must not be null, because Contains is
                    // called on it directly.
                    if(failedIds.Contains(element.Id) == false)
                    {
                        failedIds.Add(element.Id);
                    }
                }
            } 
        }
        
        /// <summary>
        /// Copies precomputed values instead of computing them. Items whose ObjectType is not
        /// Material are passed over silently and are never recorded as failed.
        /// </summary>
        public static void SetMaterialParameters(IEnumerable<FabProObject_Revit> materials, bool overrideExistingValues, ref List<ElementId> failedIds)
        {
            foreach(var material in materials)
            {
                if(material.ObjectType == ObjectType.Material)
                {
                    try
                    {
                        var element = material.BimProElement.Element;

                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpSize.GUID)?.SetParameterValue(material.Size, material.Size, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDescription.GUID)?.SetParameterValue(material.Description, material.Description, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpMaterialName.GUID)?.SetParameterValue(material.MaterialName, material.MaterialName, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.m_weight.GUID)?.SetParameterValue(material.DisplayWeight, material.DisplayWeight.ToString(), overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpServiceName.GUID)?.SetParameterValue(material.ServiceName, material.ServiceName, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpInsulationName.GUID)?.SetParameterValue(material.Insulation, material.Insulation, overrideExistingValues);
                        
                        // The duct test uses the MepType of the wrapped element. Unlike the
                        // Element overload, all four end preparation values are written whether or
                        // not they hold anything.
                        if(material.BimProElement.MepType == MepType.Duct)
                        {
                            element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpLength.GUID)?.SetParameterValue(material.Length, material.Length.ToString(), overrideExistingValues);
                            element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep1.GUID)?.SetParameterValue(material.EndPrep1, material.EndPrep1, overrideExistingValues);
                            element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep2.GUID)?.SetParameterValue(material.EndPrep2, material.EndPrep2, overrideExistingValues);
                            element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep3.GUID)?.SetParameterValue(material.EndPrep3, material.EndPrep3, overrideExistingValues);
                            element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep4.GUID)?.SetParameterValue(material.EndPrep4, material.EndPrep4, overrideExistingValues);
                        }
                    }
                    catch (Exception e)
                    {
                        if(failedIds.Contains(material.BimProElement.Element.Id) == false)
                        {
                            failedIds.Add(material.BimProElement.Element.Id);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// This overload writes length and two end preparations for every element, whatever its
        /// MepType. It also clears the add-random-to-length flag on each element before the length
        /// is written.
        /// </summary>
        public static void SetCutParameters(IEnumerable<Element> elements, bool overrideExistingValues, ref List<ElementId> failedIds)
        {
            foreach(var element in elements)
            {
                try
                {
                    // As in the material overload, the wrapper is built with the full collection,
                    // so per-element results can depend on neighbouring elements.
                    var workingElement = new SimpleRevitElement(element, elements);

                    var fpSize = workingElement.GetSize(elements);
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpSize.GUID)?.SetParameterValue(fpSize, fpSize, overrideExistingValues);
                    
                    var fpDescription = workingElement.GetDescription();
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDescription.GUID)?.SetParameterValue(fpDescription, fpDescription, overrideExistingValues);
                    
                    var fpMaterialNameString = workingElement.GetMaterial();
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpMaterialName.GUID)?.SetParameterValue(fpMaterialNameString, fpMaterialNameString, overrideExistingValues);
                    
                    var fpServiceName = workingElement.GetServiceName();
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpServiceName.GUID)?.SetParameterValue(fpServiceName, fpServiceName, overrideExistingValues);
                    
                    var fpWeight = element.GetWeight();
                    // A null weight is passed as a null string through the guarded ToString.
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.m_weight.GUID)?.SetParameterValue(fpWeight, fpWeight?.ToString(), overrideExistingValues);
                    
                    // Set add random length already set by the user to false
                    PropDefs.BIMPro.m_add_random_to_length.GetProperty(element).WriteValue(false);

                    var fpLength = workingElement.GetLength();
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpLength.GUID)?.SetParameterValue(fpLength, fpLength.ToString(), overrideExistingValues);

                    // GetPipeEndPreps returns a pair: Item1 is written to EndPrep1 and Item2 to
                    // EndPrep2. Pipe cuts therefore never touch EndPrep3 or EndPrep4 here.
                    var endPrep = workingElement.GetPipeEndPreps(elements);
                    
                    var primaryEndPrep = endPrep.Item1;
                    var secondaryEndPrep = endPrep.Item2;
                    
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep1.GUID)?.SetParameterValue(primaryEndPrep, primaryEndPrep, overrideExistingValues);
                    element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep2.GUID)?.SetParameterValue(secondaryEndPrep, secondaryEndPrep, overrideExistingValues);
                }
                catch (Exception e)
                {
                    if(failedIds.Contains(element.Id) == false)
                    {
                        failedIds.Add(element.Id);
                    }
                }
            }
        }
        
        /// <summary>
        /// Copies values prepared on cut objects and skips anything whose ObjectType is not Cut.
        /// The flag write sits inside the try, so a failure there also records the element id.
        /// </summary>
        public static void SetCutParameters(IEnumerable<FabProObject_Revit> cuts, bool overrideExistingValues, ref List<ElementId> failedIds)
        {
            foreach(var cut in cuts)
            {
                if(cut.ObjectType == ObjectType.Cut)
                {   
                    try
                    {
                        var element = cut.BimProElement.Element;

                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpSize.GUID)?.SetParameterValue(cut.Size, cut.Size, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDescription.GUID)?.SetParameterValue(cut.Description, cut.Description, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpMaterialName.GUID)?.SetParameterValue(cut.MaterialName, cut.MaterialName, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpServiceName.GUID)?.SetParameterValue(cut.ServiceName, cut.ServiceName, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.m_weight.GUID)?.SetParameterValue(cut.DisplayWeight, cut.DisplayWeight.ToString(), overrideExistingValues);

                        // set add random length to false
                        PropDefs.BIMPro.m_add_random_to_length.GetProperty(element).WriteValue(false);
                        
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpLength.GUID)?.SetParameterValue(cut.Length, cut.Length.ToString(), overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep1.GUID)?.SetParameterValue(cut.EndPrep1, cut.EndPrep1, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpEndPrep2.GUID)?.SetParameterValue(cut.EndPrep2, cut.EndPrep2, overrideExistingValues);
                    }
                    catch (Exception e)
                    {
                        if(failedIds.Contains(cut.BimProElement.Element.Id) == false)
                        {
                            failedIds.Add(cut.BimProElement.Element.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the document from the first item in the sequence, whatever its type. If the
        /// sequence is empty or that item has no element, the method returns without updating any
        /// hanger.
        /// </summary>
        public static void SetHangerParameters(IEnumerable<FabProObject_Revit> hangers, bool overrideExistingValues, ref List<ElementId> failedIds)
        {
            var document = hangers.FirstOrDefault()?.BimProElement?.Element.Document;
            if (document == null)
                return;

            foreach (var hanger in hangers)
            {
                if (hanger.ObjectType == ObjectType.Hanger)
                {
                    try
                    {
                        var element = hanger.BimProElement.Element;

                        // Only hanger cuts typed exactly "Gripple", "Rod" or "Strap" count,
                        // matched as case-sensitive strings. OfType then drops any that are not
                        // FabProObject_Revit.
                        var hangerCuts = hanger.HangerCuts
                            .Where(p => p.ObjectType == ObjectType.HangerCut && (p.HangerCutType == "Gripple" || p.HangerCutType == "Rod" || p.HangerCutType == "Strap"))
                            .OfType<FabProObject_Revit>()
                            .ToList();

                        if (hangerCuts.Count > 0)
                        {
                            var unitFormatter = new ObroLix.HELPERS.UnitFormatter(document);

                            // The first qualifying cut supplies rod 1 and the last supplies rod 2.
                            // With exactly one cut, rod 2 stays unset; with three or more, the
                            // cuts in the middle are ignored.
                            var hangerCut1 = hangerCuts.FirstOrDefault();
                            FabProObject_Revit hangerCut2 = null;

                            if (hangerCuts.Count > 1)
                            {
                                hangerCut2 = hangerCuts.LastOrDefault();
                            }

                            //Rod Length
                            var fpHangerRodLength1 = element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpHangerRodLength1.GUID);
                            // hangerCut1 is never null inside this branch, because the list is
                            // non-empty and OfType removes null entries.
                            if (hangerCut1 != null)
                            {
                                fpHangerRodLength1.SetParameterValue(hangerCut1.Length, hangerCut1.Length.ToString(), overrideExistingValues);
                            }

                            var fpHangerRodLength2 = element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpHangerRodLength2.GUID);
                            if (hangerCut2 != null)
                            {
                                fpHangerRodLength2.SetParameterValue(hangerCut2.Length, hangerCut2.Length.ToString(), overrideExistingValues);
                            }

                            var fpHangerRodSize = element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpHangerRodSize.GUID);
                            // Rod size comes from the first cut only and is written only when the
                            // parameter exists and is not read-only.
                            if (hangerCut1 != null && fpHangerRodSize != null && !fpHangerRodSize.IsReadOnly)
                            {
                                // A blank size is replaced with "0" on the hanger cut object
                                // itself, so the change stays on that object after this call. It
                                // is then formatted as a diameter of 0.
                                if (string.IsNullOrWhiteSpace(hangerCut1.Size))
                                    hangerCut1.Size = "0";

                                var size = string.Empty;
                                // A compound size is split on " x " and each numeric part is
                                // formatted as a diameter, then the parts are joined again. For
                                // example, "0.5 x 0.75" becomes two formatted diameters joined by
                                // " x ". Parts that do not parse are dropped, so "0.5 x abc" keeps
                                // only the formatted 0.5.
                                if (hangerCut1.Size.Contains(" x "))
                                {
                                    var sizes = hangerCut1.Size.Split(new[] { " x " }, StringSplitOptions.RemoveEmptyEntries);

                                    foreach (var s in sizes)
                                    {
                                        if (double.TryParse(s, out var diameter))
                                        {
                                            if (string.IsNullOrWhiteSpace(size))
                                                size = unitFormatter.Display(diameter, ObroLix.HELPERS.UnitType.Diameter);
                                            else
                                                size = size + " x " + (unitFormatter.Display(diameter, ObroLix.HELPERS.UnitType.Diameter));
                                        }


                                    }
                                }
                                else
                                {
                                    // A single size is formatted when it parses as a number;
                                    // otherwise the text is kept exactly as given. Parsing follows
                                    // the current culture's number format.
                                    if (double.TryParse(hangerCut1.Size, out var diameter))
                                        size = unitFormatter.Display(diameter, ObroLix.HELPERS.UnitType.Diameter);
                                    else
                                        size = hangerCut1.Size;
                                }

                                fpHangerRodSize.SetParameterValue(size, size, overrideExistingValues);
                            }
                        }

                        // FpSize is filled only while it is blank and writable, so an existing
                        // size is kept whatever overrideExistingValues says.
                        var fpSize = element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpSize.GUID);
                        if (fpSize != null && !fpSize.IsReadOnly && string.IsNullOrWhiteSpace(fpSize.AsString()))
                        {
                            // The size comes from the first hanger cut typed "Bearer". Its length
                            // is formatted as a length unit, and a null length is shown as 0. With
                            // no such cut, or one that is not FabProObject_Revit, the hanger's own
                            // Size is used.
                            var hangerCutBearer = hanger.HangerCuts.FirstOrDefault(p => p.ObjectType == ObjectType.HangerCut && p.HangerCutType == "Bearer");
                            var bearerLength = string.Empty;
                            if (hangerCutBearer is FabProObject_Revit fabProObject_RevitBearer)
                            {
                                var unitFormatter = new ObroLix.HELPERS.UnitFormatter(document);
                                bearerLength = unitFormatter.Display(fabProObject_RevitBearer.Length ?? 0, ObroLix.HELPERS.UnitType.Length);
                            }
                            else
                            {
                                bearerLength = hanger.Size;
                            }
                            fpSize.SetParameterValue(bearerLength, bearerLength, overrideExistingValues);
                        }

                        // These four values are written for every hanger, including hangers whose
                        // qualifying hanger cut list is empty.
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDescription.GUID)?.SetParameterValue(hanger.Description, hanger.Description, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpMaterialName.GUID)?.SetParameterValue(hanger.MaterialName, hanger.MaterialName, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpServiceName.GUID)?.SetParameterValue(hanger.ServiceName, hanger.ServiceName, overrideExistingValues);
                        element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.m_weight.GUID)?.SetParameterValue(hanger.DisplayWeight, hanger.DisplayWeight.ToString(), overrideExistingValues);

                    }
                    catch (Exception e)
                    {
                        if (failedIds.Contains(hanger.BimProElement.Element.Id) == false)
                        {
                            failedIds.Add(hanger.BimProElement.Element.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies values from the older parameter paired with each electrical property definition
        /// into that definition's property. Elements without the older parameter are skipped. There
        /// is no try/catch and no override flag here, so an exception, such as a FormatException
        /// from new Guid on a malformed GUID string, stops the loop and reaches the caller.
        /// </summary>
        public static void SetElectricalParameters(List<Element> _elements)
        {
            foreach (var propDef in ElectricalPropDefs)
            {
                foreach (var element in _elements)
                {
                    // The paired GUID depends only on the definition, so it is the same for every
                    // element in this inner loop.
                    var EvolveGUID = propDef.GetCorrespondingEvolveParameterGUID();
                    var oldParameter = element.get_Parameter(new Guid(EvolveGUID));
                    if (oldParameter != null)
                    {
                        var test = oldParameter.GetParameterValue();
                        var ele = propDef.GetProperty(element);
                        ele.WriteValue(test, false);
                    }
                }
            }
        }

        /// <summary>
        /// Clears each electrical definition's parameter on one element. Definitions whose
        /// parameter the element lacks are skipped.
        /// </summary>
        public static void ClearElectricalParameters(Element element)
        {
            foreach (var propDef in ElectricalPropDefs)
            {
                var param = element.get_Parameter(propDef.Guid);
                if (param != null)
                {
                    param.ClearParameterValue();
                }
            }
        }


        /// <summary>
        /// Joint values go onto the joint's JointDataElement, not its BimProElement. A failure,
        /// though, is recorded under the BimProElement id. Items whose ObjectType is not Joint are
        /// skipped.
        /// </summary>
        public static void SetJointParameters(IEnumerable<FabProObject_Revit> _joints, bool overrideExistingValues, ref List<ElementId> _failedIds)
        {
            foreach(var joint in _joints)
            {
                if(joint.ObjectType == ObjectType.Joint)
                {
                    try
                    {
                        // When there is no data element, the joint's own id and the ids of its
                        // primary and secondary elements are logged and nothing is written. If
                        // building that message throws, the catch below records the id instead.
                        if(joint.JointDataElement == null)
                        {
                            Log.Instance.Info("Failed to add Joint: " + joint.BimProElement.Element.Id + "," + joint.JointPrimaryElement.Element.Id + "," + joint.JointSecondaryElement.Element.Id);
                        }
                        else
                        {
                            // GloballyUniqueId is written to the joint GUID parameter, so the
                            // joint object can be matched to this data element.
                            joint.JointDataElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpJointGuid.GUID)?.SetParameterValue(joint.GloballyUniqueId, joint.GloballyUniqueId, overrideExistingValues);
                            joint.JointDataElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpJointSize.GUID)?.SetParameterValue(joint.Size, joint.Size, overrideExistingValues);
                            joint.JointDataElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpJointDescription.GUID)?.SetParameterValue(joint.Description, joint.Description, overrideExistingValues);
                            joint.JointDataElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpJointMaterialName.GUID)?.SetParameterValue(joint.MaterialName, joint.MaterialName, overrideExistingValues);
                            joint.JointDataElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpServiceName.GUID)?.SetParameterValue(joint.ServiceName, joint.ServiceName, overrideExistingValues);
                        }
                    }
                    catch (Exception e)
                    {
                        if(_failedIds.Contains(joint.BimProElement.Element.Id) == false)
                        {
                            _failedIds.Add(joint.BimProElement.Element.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the spool's parameters from the factory's objects and refreshes the four
        /// grouped lists that the per-type setters use. Any exception adds a single message to
        /// ErrorMessages and logs it, so the lists can be left partly refreshed.
        /// </summary>
        public void ResetElementParameters(FabProObjectFactory factory, SpoolSheetSettings settings)
        {
            try
            {
                // The factory reads or creates an object for each BIMProElement in the spool, and
                // the result is split into objects that are new and objects that already existed.
                FabProObjectExtensions_Revit.GetNewExistingObjects(factory.ReadOrCreateFabProObjects<FabProObject_Revit>(SpoolAssembly.SpoolElements.OfType<Elements.BIMProElement>().ToList()), out List<FabProObject> newObjects, out List<FabProObject> existingObjects);
                
                // The second argument is true only when the node tag numbering approach is
                // SetAllAlways.
                ClearElementParameters(SpoolAssembly.SpoolElements, settings.NodeTagNumberingApproach == ObroLix.Spools.Views.NumberingApproach.SetAllAlways, true);
                
                // Only the new objects are passed on for writing. The numbering approach is passed
                // on its own as well as inside settings.
                var revitObjects = SetElementParameters(factory, newObjects, SpoolAssembly.SpoolElements,  settings, settings.NodeTagNumberingApproach, false);

                // The returned objects are sorted into four lists by ObjectType. Objects of any
                // other type, or not of type FabProObject_Revit, are not kept in any list.
                FabProCuts = revitObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Cut).ToList();
                FabProMaterials = revitObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Material).ToList();
                FabProJoints = revitObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Joint).ToList();
                FabProHangers = revitObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Hanger).ToList();

                // Schedule visibility is set last, after the parameters have been rewritten and
                // the lists refreshed.
                this.SetElementScheduleVisiblityParameters(settings);
            }
            catch (Exception e)
            {
                ErrorMessages.Add($"Unable to reset element parameters");
                Log.Instance.Error(e);
            }
        }        
    }
}
