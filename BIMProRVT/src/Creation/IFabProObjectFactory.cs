/*
 * Turns BIMProElement inputs into FabProObject records of five kinds: cuts, materials, hangers,
 * hanger cuts and joints. The internal Create* wrappers check their inputs for null and delegate
 * to the private protected CreateFabPro* builders. Most builders follow one sequence: set
 * ObjectType, attach the element, take ElementData through Clone(), copy ConnectorDatas into a
 * list, call ReadParameters, then either compute values or read stored ones, depending on
 * Settings.UseCalculatedValues. ReadOrCreateFabProObjects processes a whole element list in
 * separate passes for cuts, materials, hangers and joints. In calculated mode it then infers
 * further joints by walking connectors through ElementPool. ElementPool and Settings are shared by
 * all of these calls, and the factory passes itself into ReadExistingFabProObjectData and
 * GetFabProHangerCuts.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.Data;
using BradeLia.Geometry;
using ZalraVel.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Elements;
using BradeLia.Logging;
using BradeLia.Traversal;

namespace Creation
{
    
    /// <summary>
    /// Holds the element pool and settings the builders consult; the generic TObject parameter on
    /// each method lets callers choose the concrete FabProObject subtype, which must have a
    /// parameterless constructor.
    /// </summary>
    public class IFabProObjectFactory
        {
        /// <summary>
        /// Passed to cut calculation and to SetJointConnector/SetJointAlternateConnector, and used
        /// as the source graph when TraverseToDepth looks for neighbours during joint inference.
        /// </summary>
        public ObjectPool<ITraversable> ElementPool;
        /// <summary>
        /// UseCalculatedValues selects between computing data and reading stored data in every
        /// builder except the hanger-cut and stored-GUID joint builders; the three
        /// TreatNonBoughtOut flags are forwarded to IsFabProCut wherever cut classification
        /// happens.
        /// </summary>
        public FabProObjectSettings Settings;
                
        /// <summary>
        /// Static and mutable, so it is shared by every factory instance; during joint inference,
        /// elements in the four flagged categories whose family name is in this list are dropped.
        /// Matching uses List.Contains, which is ordinal and case-sensitive.
        /// </summary>
        public static List<string> IgnorableFamilyNames = new List<string> { "Atom", "FabPro_ReferencePoint"  };

        /// <summary>
        /// Stores both references as given with no null checks; a null Settings only fails later,
        /// when a builder reads a flag.
        /// </summary>
        public IFabProObjectFactory(ObjectPool<ITraversable> elementPool, FabProObjectSettings settings)
        {
            ElementPool = elementPool;
            Settings = settings;
        }

        /// <summary>
        /// Only screens out null here; CreateFabProCut applies the duct and cut-classification
        /// filter and can still return null for a non-null element.
        /// </summary>
        internal FabProObject CreateCut<TObject>(BIMProElement element) where TObject : FabProObject, new()
        {
           if (element != null)
            {

                return CreateFabProCut<TObject>(element);
            }
           return null;
        }

        /// <summary>
        /// Requires IsHanger even when the batch method selected the element by
        /// HasAnyHangerParameter, so in read mode an element with hanger parameters but IsHanger
        /// false yields null and is logged.
        /// </summary>
        internal FabProObject CreateHanger<TObject>(BIMProElement element) where TObject : FabProObject, new()
        {
            if (element != null && element.IsHanger)
            {
                return CreateFabProHanger<TObject>(element);
            }
            return null;
        }

        /// <summary>
        /// Validity is judged through the parent hanger object: it must have a BimProElement that
        /// is a hanger.
        /// </summary>
        internal FabProObject CreateHangerCut<TObject>(FabProObject fabProHanger, HangerCut hangerCut) where TObject : FabProObject, new()
        {
            if (fabProHanger != null
                && fabProHanger.BimProElement != null
                && fabProHanger.BimProElement.IsHanger)
            {
                return CreateFabProHangerCut<TObject>(fabProHanger, hangerCut);
            }
            return null;
        }

        /// <summary>
        /// Routes to the builder that resolves primary and secondary elements from the stored joint
        /// GUID property, searching bimproElements for GUIDs other than the element's own.
        /// </summary>
        internal FabProObject CreateJoint<TObject>(BIMProElement element, List<BIMProElement> bimproElements) where TObject : FabProObject, new()
        {
            if (element != null)
            {
                return CreateFabProJoint<TObject>(element, bimproElements);
            }
            return null;
        }

        /// <summary>
        /// Routes to the self-joint builder, where the element is its own primary, secondary and
        /// data element.
        /// </summary>
        internal FabProObject CreateJoint<TObject>(BIMProElement element) where TObject : FabProObject, new()
        {
            if (element != null)
            {
                return CreateFabProJoint<TObject>(element);
            }
            return null;
        }

        /// <summary>
        /// All three elements must be non-null; the jointElement becomes the fitting the joint
        /// object describes.
        /// </summary>
        internal FabProObject CreateJoint<TObject>(BIMProElement primaryElement, BIMProElement secondaryElement, BIMProElement jointElement) where TObject : FabProObject, new()
        {
            if (primaryElement != null && secondaryElement != null && jointElement != null)
            {
                return CreateFabProJoint<TObject>(primaryElement, secondaryElement, jointElement);
            }
            return null;
        }

        /// <summary>
        /// All three arguments must be non-null; the coordinate becomes the tag location in place
        /// of an element centre.
        /// </summary>
        internal FabProObject CreateJoint<TObject>(BIMProElement primaryElement, BIMProElement secondaryElement, CoordinateModel tagEndCoordinate) where TObject : FabProObject, new()
        {
            if (primaryElement != null && secondaryElement != null && tagEndCoordinate != null)
            {
                return CreateFabProJoint<TObject>(primaryElement, secondaryElement, tagEndCoordinate);
            }
            return null;
        }

        /// <summary>
        /// Requires IsFabProMaterial; the builder itself only rechecks null.
        /// </summary>
        internal FabProObject CreateMaterial<TObject>(BIMProElement element ) where TObject : FabProObject, new()
        {
            if (element != null && element.IsFabProMaterial)
            {
                return CreateFabProMaterial<TObject>(element);
            }
            return null;
        }


        #region Create Type of FabProObject

        /// <summary>
        /// Builds a hanger: base fields from the element, then calculated or stored data, then the
        /// element Id, and finally the hanger's cut list, which needs the populated object and this
        /// factory.
        /// </summary>
        private protected FabProObject CreateFabProHanger<TObject>(BIMProElement element ) where TObject: FabProObject, new()
        {
            ObjectType objectType = ObjectType.Hanger;
            // Returns before construction, so no half-built object escapes.
            if (element == null) return null;
            TObject fabProObject = new TObject
            {
                ObjectType = objectType
            };

            fabProObject.BimProElement = element;
            fabProObject.ElementData = fabProObject.BimProElement.ElementData.Clone();
            // ToList gives the object its own list instance, so adding to or removing from it does
            // not change the element's ConnectorDatas collection.
            fabProObject.ConnectorDatas = element.ConnectorDatas.ToList();
            // Runs after BimProElement, ElementData and ConnectorDatas are set; keep this order
            // when adding fields.
            fabProObject.ReadParameters();
            fabProObject.TagEndCoordinate = element.Center;
            // Calculated mode derives hanger data from the element; otherwise stored values are
            // read, with this factory passed in as context.
            if (Settings.UseCalculatedValues)
            {
                fabProObject.CalculateHangerFabProObjectData(true);
            }
            else
            {
                fabProObject.ReadExistingFabProObjectData(this);
            }
            // Assigned after the data step, so the element's Id replaces any ElementId set during
            // calculation or reading.
            fabProObject.ElementId = element.Id;
            // The batch method computes HangerCuts again after CreateHanger returns, so in that
            // path this list is replaced.
            fabProObject.HangerCuts = fabProObject.GetFabProHangerCuts(this);
            return fabProObject;
        }

        /// <summary>
        /// Builds one hanger cut: shared attributes come from the already-built parent hanger
        /// object, and per-cut values come from hangerCut. No connectors, tag coordinate or
        /// Settings branch are involved.
        /// </summary>
        private protected FabProObject CreateFabProHangerCut<TObject>(FabProObject fabProHanger, HangerCut hangerCut) where TObject : FabProObject, new()
        {
            ObjectType objectType = ObjectType.HangerCut;
            
            TObject fabProObject = new TObject
            {
                ObjectType = objectType
            };

            // Shares the parent's BimProElement, so ElementData and ReadParameters start from the
            // same element as the hanger.
            fabProObject.BimProElement = fabProHanger.BimProElement;
            fabProObject.ElementData = fabProObject.BimProElement.ElementData.Clone();
            fabProObject.ReadParameters();
            // The index distinguishes cuts of the same hanger, since ElementId is copied from the
            // parent and is identical for all of them.
            fabProObject.HangerCutIndex = hangerCut.Index;
            fabProObject.Alias = fabProHanger.Alias;
            fabProObject.Area = (fabProHanger.Area);
            fabProObject.VersionNumber = fabProHanger.VersionNumber;
            fabProObject.BoughtOut = fabProHanger.BoughtOut;
            fabProObject.CID = fabProHanger.CID;
            fabProObject.ElementId = fabProHanger.ElementId;
            fabProObject.FormType = fabProHanger.FormType;
            fabProObject.MepType = fabProHanger.MepType;
            fabProObject.Notes = fabProHanger.Notes;
            fabProObject.PackageId = fabProHanger.PackageId;
            fabProObject.RevitElementType = fabProHanger.RevitElementType;
            fabProObject.RevitFileName = fabProHanger.RevitFileName;
            fabProObject.ServiceAbbreviation = fabProHanger.ServiceAbbreviation;
            fabProObject.ServiceColorArgb = fabProHanger.ServiceColorArgb;
            fabProObject.ServiceColorName = fabProHanger.ServiceColorName;
            fabProObject.ServiceName = fabProHanger.ServiceName;
            fabProObject.ServiceType = fabProHanger.ServiceType;
            fabProObject.Specification = fabProHanger.Specification;
            fabProObject.SpecificationAbbreviation = fabProHanger.SpecificationAbbreviation;
            fabProObject.Insulation = fabProHanger.Insulation;
            fabProObject.InsulationArea = fabProHanger.InsulationArea;
            fabProObject.InsulationGauge = fabProHanger.InsulationGauge;
            fabProObject.InsulationSpecification = fabProHanger.InsulationSpecification;
            fabProObject.DrawingColorArgb = fabProHanger.DrawingColorArgb;
            fabProObject.DrawingName = fabProHanger.DrawingName;
            fabProObject.Status = fabProHanger.Status;
            fabProObject.TagNumber = fabProHanger.TagNumber;
            fabProObject.HangerCutType = hangerCut.Type;
            fabProObject.Size = hangerCut.Size;
            fabProObject.Description = hangerCut.Description;
            // SourceName deliberately receives the cut description, not a material or family name.
            fabProObject.SourceName = hangerCut.Description;
            fabProObject.MaterialName = hangerCut.MaterialName;
            fabProObject.Manufacturer = fabProHanger.Manufacturer;
            // The abbreviation is derived from the cut's material name set just above, not from
            // the hanger's.
            string abbrv = fabProObject.MaterialName.GetAbbreviationFromMaterial();
            fabProObject.MaterialAbbrv = abbrv;
            double lengthDecimalFeet;
            // hangerCut.Length is text parsed with the current culture; for example "2.5" gives
            // 2.5 under a culture using '.' as the decimal separator. If parsing fails, Length
            // keeps whatever the new TObject started with.
            if (Double.TryParse(hangerCut.Length, out lengthDecimalFeet))
            {
                fabProObject.Length = lengthDecimalFeet;
            }
            
            return fabProObject;
        }

        /// <summary>
        /// Builds a cut. The guard returns null for null, for ducts, and for elements that have no
        /// cut parameter and also fail IsFabProCut under the three settings flags. For example, a
        /// pipe with a cut parameter passes even if IsFabProCut is false.
        /// </summary>
        private protected FabProObject CreateFabProCut<TObject>(BIMProElement element) where TObject : FabProObject, new()
        {
            ObjectType objectType = ObjectType.Cut;
            if (element == null || element.MepType == MepType.Duct || (!element.HasAnyCutParameter && !element.IsFabProCut(Settings.TreatNonBoughtOutCapsAsCuts, Settings.TreatNonBoughtOutNipplesAsCuts, Settings.TreatNonBoughtOutOLetsAsCuts)))
                return null;
            TObject fabProObject = new TObject
            {
                ObjectType = objectType
            };

            fabProObject.BimProElement = element;
            fabProObject.ElementData = fabProObject.BimProElement.ElementData.Clone();
            fabProObject.ConnectorDatas = element.ConnectorDatas.ToList();
            fabProObject.ReadParameters();
            fabProObject.TagEndCoordinate = element.Center;
            if (Settings.UseCalculatedValues)
            {
                // Unlike the other builders, cut calculation also receives the element pool and
                // the UseInterpretedEndPreps flag.
                fabProObject.CalculateCutFabProObjectData(this.ElementPool, Settings.UseInterpretedEndPreps, true);
            }
            else
            {
                fabProObject.ReadExistingFabProObjectData(this);
            }
            fabProObject.ElementId = element.Id;
            return fabProObject;
        }

        /// <summary>
        /// Create FabProObject where the element is its own primary and secondary
        /// </summary>
        /// <typeparam name="TObject"></typeparam>
        /// <param name="element"></param>
        /// <returns></returns>
        private protected FabProObject CreateFabProJoint<TObject>(BIMProElement element) where TObject : FabProObject, new()
        {
            // Self joint: BimProElement, JointDataElement, JointPrimaryElement and
            // JointSecondaryElement all reference the one element, and the tag sits at its centre.
            ObjectType objectType = ObjectType.Joint;
            if (element == null)
                return null;
            TObject fabProObject = new TObject
            {
                ObjectType = objectType
            };

            fabProObject.BimProElement = element;
            fabProObject.JointDataElement = element;
            fabProObject.JointPrimaryElement = fabProObject.BimProElement;
            fabProObject.JointSecondaryElement = fabProObject.BimProElement;
            fabProObject.ElementData = fabProObject.JointDataElement.ElementData.Clone();
            fabProObject.ConnectorDatas = fabProObject.BimProElement.ConnectorDatas.ToList();
            fabProObject.ReadParameters();
            fabProObject.TagEndCoordinate = fabProObject.BimProElement.Center;
            // Both connector lookups run after ConnectorDatas and TagEndCoordinate are set and
            // before the data step, in the same order in all three joint builders that call them.
            fabProObject.SetJointConnector(this.ElementPool);
            fabProObject.SetJointAlternateConnector(this.ElementPool);
            if (Settings.UseCalculatedValues)
            {
                fabProObject.CalculateJointFabProObjectData(true);
            }
            else
            {
                fabProObject.ReadExistingFabProObjectData(this);
            }
            fabProObject.ElementId = fabProObject.BimProElement.Id;
            // A bare UniqueId with no " | " separator is the form the stored-GUID builder treats
            // as a self joint when it matches the element's own id.
            fabProObject.GloballyUniqueId = fabProObject.BimProElement.UniqueId;
            return fabProObject;
        }

        /// <summary>
        /// Create FabProObject where primary is straight pipe, secondary is a function of BIMProElement Type
        /// </summary>
        /// <typeparam name="TObject"></typeparam>
        /// <param name="primaryElement"></param>
        /// <param name="secondaryElement"></param>
        /// <param name="tagEndCoordinate"></param>
        /// <returns></returns>
        private protected FabProObject CreateFabProJoint<TObject>(BIMProElement primaryElement, BIMProElement secondaryElement, CoordinateModel tagEndCoordinate) where TObject : FabProObject, new()
        {
            // Joint between two elements at a given location; the body decides which of the two
            // elements the joint object describes and takes its data from.
            ObjectType objectType = ObjectType.Joint;
            if (primaryElement == null || secondaryElement == null || tagEndCoordinate == null)
                return null;
            TObject fabProObject = new TObject
            {
                ObjectType = objectType
            };

            fabProObject.JointPrimaryElement = primaryElement;
            fabProObject.JointSecondaryElement = secondaryElement;
            
            // First rule: prefer the non-straight side. If the primary is straight the secondary
            // is chosen, even when both are straight. For example, primary straight pipe plus
            // secondary elbow picks the elbow.
            if (fabProObject.JointPrimaryElement.IsStraight)
            {
                fabProObject.BimProElement = fabProObject.JointSecondaryElement;
            }
            else if (fabProObject.JointSecondaryElement.IsStraight)
            {
                fabProObject.BimProElement = fabProObject.JointPrimaryElement;
            }
            else if (fabProObject.JointPrimaryElement.IsJoint || 
                    fabProObject.JointPrimaryElement.IsFlange ||
                    fabProObject.JointPrimaryElement.IsCoupling ||
                    fabProObject.JointPrimaryElement.IsOLetOrTap ||
                    fabProObject.JointPrimaryElement.IsMultiDirection)
            {
                fabProObject.BimProElement = fabProObject.JointPrimaryElement;
            }
            else if (fabProObject.JointSecondaryElement.IsJoint || 
                    fabProObject.JointSecondaryElement.IsFlange ||
                    fabProObject.JointSecondaryElement.IsCoupling ||
                    fabProObject.JointSecondaryElement.IsOLetOrTap ||
                    fabProObject.JointSecondaryElement.IsMultiDirection)
            {
                fabProObject.BimProElement = fabProObject.JointSecondaryElement;
            }

            // Nipples override the rules above: a primary nipple is chosen even if it is straight,
            // then a secondary nipple.
            if (fabProObject.JointPrimaryElement.FormType == FormType.Nipple)
            {
                fabProObject.BimProElement = fabProObject.JointPrimaryElement;
            }
            else if (fabProObject.JointSecondaryElement.FormType == FormType.Nipple)
            {
                fabProObject.BimProElement = fabProObject.JointSecondaryElement;
            }

            // Fallback when BimProElement is still unset after all rules, for example when neither
            // side is straight nor fitting-like nor a nipple.
            if (fabProObject.BimProElement == null)
            {
                fabProObject.BimProElement = fabProObject.JointPrimaryElement;
            }

            fabProObject.JointDataElement = fabProObject.BimProElement;
            fabProObject.ElementData = fabProObject.JointDataElement.ElementData.Clone();
            fabProObject.ConnectorDatas = fabProObject.BimProElement.ConnectorDatas.ToList();
            fabProObject.ReadParameters();
            // The tag goes at the supplied connector position rather than the chosen element's
            // centre.
            fabProObject.TagEndCoordinate = tagEndCoordinate;
            fabProObject.SetJointConnector(this.ElementPool);
            fabProObject.SetJointAlternateConnector(this.ElementPool);
            if (Settings.UseCalculatedValues)
            {
                fabProObject.CalculateJointFabProObjectData(true);
            }
            else
            {
                fabProObject.ReadExistingFabProObjectData(this);
            }
            fabProObject.ElementId = fabProObject.BimProElement.Id;
            // Stored as "primary | secondary". This is the format the stored-GUID paths split:
            // this class on " | " and the batch reader on '|' with trimming. For example, ids A
            // and B give "A | B".
            fabProObject.GloballyUniqueId = fabProObject.JointPrimaryElement.UniqueId + " | " + fabProObject.JointSecondaryElement.UniqueId;
            return fabProObject;
        }

        /// <summary>
        /// Create FabProObject from Elbow/Tee/OLet
        /// </summary>
        /// <typeparam name="TObject"></typeparam>
        /// <param name="primaryElement"></param>
        /// <param name="secondaryElement"></param>
        /// <param name="jointElement"></param>
        /// <returns></returns>
        private protected FabProObject CreateFabProJoint<TObject>(BIMProElement primaryElement, BIMProElement secondaryElement, BIMProElement jointElement) where TObject : FabProObject, new()
        {
            // Explicit fitting joint: the jointElement (for example an elbow, tee or OLet)
            // supplies data, connectors and the tag centre, while the two other elements only fill
            // the primary and secondary roles and the GUID.
            ObjectType objectType = ObjectType.Joint;
            if (primaryElement == null || secondaryElement == null || jointElement == null)
                return null;
            TObject fabProObject = new TObject
            {
                ObjectType = objectType
            };

            fabProObject.JointPrimaryElement = primaryElement;
            fabProObject.JointSecondaryElement = secondaryElement;
            fabProObject.BimProElement = jointElement;
            fabProObject.JointDataElement = jointElement;
            fabProObject.ElementData = fabProObject.JointDataElement.ElementData.Clone();
            fabProObject.ConnectorDatas = fabProObject.BimProElement.ConnectorDatas.ToList();
            fabProObject.ReadParameters();
            fabProObject.TagEndCoordinate = jointElement.Center;
            fabProObject.SetJointConnector(this.ElementPool);
            fabProObject.SetJointAlternateConnector(this.ElementPool);
            if (Settings.UseCalculatedValues)
            {
                fabProObject.CalculateJointFabProObjectData(true);
            }
            else
            {
                fabProObject.ReadExistingFabProObjectData(this);
            }
            fabProObject.ElementId = fabProObject.BimProElement.Id;
            fabProObject.GloballyUniqueId = fabProObject.JointPrimaryElement.UniqueId + " | " + fabProObject.JointSecondaryElement.UniqueId;
            return fabProObject;

        }

        /// <summary>
        /// Create from Joint DataCube ParameterGUID joint indicators
        /// </summary>
        /// <typeparam name="TObject"></typeparam>
        /// <param name="jointElement"></param>
        /// <returns></returns>
        private protected FabProObject CreateFabProJoint<TObject>(BIMProElement jointElement, List<BIMProElement> bimproElements) where TObject : FabProObject, new()
        {
            // Rebuilds a joint from the FpJointGuid property on jointElement. There is no Settings
            // branch, TagEndCoordinate or connector lookup here. All three roles start as
            // jointElement and are replaced only when the stored GUID resolves.
            ObjectType objectType = ObjectType.Joint;
            if (jointElement == null)
                return null;
            TObject _joint = new TObject
            {
                ObjectType = objectType
            };

            _joint.BimProElement = jointElement;
            _joint.JointPrimaryElement = jointElement;
            _joint.JointSecondaryElement = jointElement;
            _joint.JointDataElement = jointElement;
            _joint.ElementData = _joint.JointDataElement.ElementData.Clone();
            _joint.ConnectorDatas = _joint.BimProElement.ConnectorDatas.ToList();
            _joint.ReadParameters();
            // Read from the cloned ElementData; null when the property is absent, in which case
            // all roles stay on jointElement.
            _joint.GloballyUniqueId = _joint.ElementData.GetProperty(KeyDefs.BIMPro.FpJointGuid, true)?.DisplayValue;
            if (_joint.GloballyUniqueId != null)
            {
                if (_joint.GloballyUniqueId.Contains(" | "))
                {
                    string _primaryGuid = string.Empty, _secondaryGuid = string.Empty;
                    // Takes the first two non-blank pieces and ignores the rest; for example "A |
                    // B | C" gives primary A and secondary B. Pieces are not trimmed, so only the
                    // exact " | " separator is handled.
                    foreach (string s in _joint.GloballyUniqueId.Split(new string[] { " | " }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (string.IsNullOrWhiteSpace(_primaryGuid))
                        {
                            _primaryGuid = s;
                        }
                        else if (string.IsNullOrWhiteSpace(_secondaryGuid))
                        {
                            _secondaryGuid = s;
                        }
                    }
                    // A match with the element's own UniqueId ignores case, but the list search
                    // below uses ordinal, case-sensitive Equals, so a GUID differing only in case
                    // is found only when it is the element's own.
                    if (_primaryGuid.Equals(_joint.BimProElement.UniqueId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _joint.JointPrimaryElement = _joint.BimProElement;
                    }
                    else
                    {
                        _joint.JointPrimaryElement = bimproElements.FirstOrDefault(p => _primaryGuid.Equals(p.UniqueId));
                        if (_joint.JointPrimaryElement == null)
                            Log.Instance.Info("Primary could not be found for: " + _primaryGuid);
                    }
                    if (_secondaryGuid.Equals(_joint.BimProElement.UniqueId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _joint.JointSecondaryElement = _joint.BimProElement;
                    }
                    else
                    {
                        _joint.JointSecondaryElement = bimproElements.FirstOrDefault(p => _secondaryGuid.Equals(p.UniqueId));
                        if (_joint.JointSecondaryElement == null)
                            Log.Instance.Info("Secondary could not be found for: " + _secondaryGuid);
                    }
                    // If either side is unresolved, both roles fall back to the element itself
                    // rather than keeping a half-resolved pair.
                    if (_joint.JointPrimaryElement == null || _joint.JointSecondaryElement == null)
                    {
                        _joint.JointPrimaryElement = _joint.BimProElement;
                        _joint.JointSecondaryElement = _joint.BimProElement;
                    }
                }
                else if (_joint.GloballyUniqueId.Equals(_joint.BimProElement.UniqueId, StringComparison.InvariantCultureIgnoreCase))
                {
                    _joint.JointPrimaryElement = _joint.BimProElement;
                    _joint.JointSecondaryElement = _joint.BimProElement;
                }
                else
                {
                    // A single GUID naming another element makes that element the BimProElement
                    // and both roles, while ElementData stays the clone from jointElement, so
                    // ElementId below comes from the other element.
                    BIMProElement _other = bimproElements.FirstOrDefault(p => _joint.GloballyUniqueId.Equals(p.UniqueId));
                    if (_other != null)
                    {
                        _joint.BimProElement = _other;
                        _joint.JointPrimaryElement = _other;
                        _joint.JointSecondaryElement = _other;
                    }
                    else
                    {
                        _joint.JointPrimaryElement = _joint.BimProElement;
                        _joint.JointSecondaryElement = _joint.BimProElement;
                    }
                }

            }
            // Joint fields come straight from the stored joint properties and are null when
            // missing; no calculation happens in this builder.
            _joint.TagNumber = _joint.ElementData.GetProperty(KeyDefs.BIMPro.FpJointTag, true)?.DisplayValue;
            _joint.Size = _joint.ElementData.GetProperty(KeyDefs.BIMPro.FpJointSize, true)?.DisplayValue;
            _joint.Description = _joint.ElementData.GetProperty(KeyDefs.BIMPro.FpJointDescription, true)?.DisplayValue;
            _joint.MaterialName = _joint.ElementData.GetProperty(KeyDefs.BIMPro.FpJointMaterialName, true)?.DisplayValue;
            _joint.SetManufacturer();
            // Uses the possibly replaced BimProElement, not necessarily jointElement.
            _joint.ElementId = _joint.BimProElement.Id;
            return _joint;
        }

        /// <summary>
        /// Builds a material the same way the hanger builder does, without computing hanger cuts.
        /// </summary>
        private protected FabProObject CreateFabProMaterial<TObject>(BIMProElement element) where TObject : FabProObject, new()
        {
            ObjectType objectType = ObjectType.Material;
            if (element == null)
                return null;
            TObject fabProObject = new TObject
            {
                ObjectType = objectType
            };

            fabProObject.BimProElement = element;
            fabProObject.ElementData = fabProObject.BimProElement.ElementData.Clone();
            fabProObject.ConnectorDatas = element.ConnectorDatas.ToList();
            fabProObject.ReadParameters();
            fabProObject.TagEndCoordinate = element.Center;
            if (Settings.UseCalculatedValues)
            {
                fabProObject.CalculateMaterialFabProObjectData(true);
            }
            else
            {
                fabProObject.ReadExistingFabProObjectData(this);
            }
            fabProObject.ElementId = element.Id;
            return fabProObject;
        }

        #endregion

        #region Read or Create Lists of FabProObject

        /// <summary>
        /// Builds every kind of FabProObject for a list. Each pass picks elements either by stored
        /// parameters (read mode) or by classification (calculated mode). The local functions below
        /// capture bimproElements, the lookup tables and the joint list, so the statement order
        /// matters.
        /// </summary>
        internal List<FabProObject> ReadOrCreateFabProObjects<TObject>(List<BIMProElement> bimproElements) where TObject : FabProObject, new()
        {
            // Maps UniqueId to element; when UniqueIds repeat, the first occurrence is kept. Used
            // only by the local CreateFabProJoint in read mode.
            Dictionary<string, BIMProElement> _uniqueIdBimProElements = GetUniqueIdBimProElements();
            BIMProElementIdEqualityComparer _idComparer = new BIMProElementIdEqualityComparer();
            // Duplicates are removed with the comparer before keying by Id. ToDictionary throws
            // ArgumentException if two remaining elements still share an Id. The table is the
            // neighbour lookup for traversal.
            Dictionary<string, ITraversable> _lookupElements = bimproElements.Distinct(_idComparer).ToDictionary(p => p.Id, p => (ITraversable)p);

            List<FabProObject> _fabProCuts = new List<FabProObject>();
            // Read mode keys on stored cut parameters, create mode on IsFabProCut; both exclude
            // ducts.
            bool _canReadCut(BIMProElement _bimProElement)
            {
                return _bimProElement.HasAnyCutParameter && _bimProElement.MepType != MepType.Duct;
            }
            bool _canCreateCut(BIMProElement _bimProElement)
            {
                return _bimProElement.IsFabProCut(this.Settings.TreatNonBoughtOutCapsAsCuts, this.Settings.TreatNonBoughtOutNipplesAsCuts, this.Settings.TreatNonBoughtOutOLetsAsCuts) && _bimProElement.MepType != MepType.Duct;
            }
            foreach (BIMProElement bimproElement in bimproElements)
            {
                // CreateCut filters again internally, so a selected element can still yield null
                // and be logged.
                if ((this.Settings.UseCalculatedValues && _canCreateCut(bimproElement)) || (!this.Settings.UseCalculatedValues && _canReadCut(bimproElement)))
                {
                    FabProObject fabProObject = this.CreateCut<TObject>(bimproElement);
                    if (fabProObject != null)
                        _fabProCuts.Add(fabProObject);
                    else
                        Log.Instance.Info("Cut is null: " + bimproElement.Id);
                }
            }

            List<FabProObject> _fabProMaterials = new List<FabProObject>();
            // The material predicates are the complements of the cut ones within each mode, so an
            // element is never both a cut and a material. For example, a duct with cut parameters
            // is never a cut but can be a material.
            bool _canReadMaterial(BIMProElement _bimProElement)
            {
                return _bimProElement.HasAnyMaterialParameter && (!_bimProElement.HasAnyCutParameter || _bimProElement.MepType == MepType.Duct);
            }
            bool _canCreateMaterial(BIMProElement _bimProElement)
            {
                return _bimProElement.IsFabProMaterial && (!_bimProElement.IsFabProCut(this.Settings.TreatNonBoughtOutCapsAsCuts, this.Settings.TreatNonBoughtOutNipplesAsCuts, this.Settings.TreatNonBoughtOutOLetsAsCuts) || _bimProElement.MepType == MepType.Duct);
            }
            foreach (BIMProElement bimproElement in bimproElements)
            {
                if ((this.Settings.UseCalculatedValues && _canCreateMaterial(bimproElement)) || (!this.Settings.UseCalculatedValues && _canReadMaterial(bimproElement)))
                {
                    FabProObject fabProObject = this.CreateMaterial<TObject>(bimproElement);
                    if (fabProObject != null)
                        _fabProMaterials.Add(fabProObject);
                    else
                        Log.Instance.Info("Material is null: " + bimproElement.Id);
                }
            }

            List<FabProObject> _fabProHangers = new List<FabProObject>();
            bool _canReadHanger(BIMProElement _bimProElement)
            {
                return _bimProElement.HasAnyHangerParameter;
            }
            bool _canCreateHanger(BIMProElement _bimProElement)
            {
                return _bimProElement.IsHanger;
            }
            foreach (BIMProElement bimproElement in bimproElements)
            {
                // Hanger selection is independent of cut and material selection, so one element
                // can produce a hanger alongside a cut or material.
                if ((this.Settings.UseCalculatedValues && _canCreateHanger(bimproElement)) || (!this.Settings.UseCalculatedValues && _canReadHanger(bimproElement)))
                {
                    FabProObject fabProObject = this.CreateHanger<TObject>(bimproElement);
                    // Replaces the HangerCuts list that CreateFabProHanger already built, running
                    // GetFabProHangerCuts a second time.
                    if (fabProObject != null)
                        fabProObject.HangerCuts = fabProObject.GetFabProHangerCuts(this);
                    if (fabProObject != null)
                        _fabProHangers.Add(fabProObject);
                    else
                        Log.Instance.Info("Hanger is null: " + bimproElement.Id);
                }
            }

            List<FabProObject> _newOrExistingJoints = new List<FabProObject>();
            bool _canReadJoint(BIMProElement _bimProElement)
            {
                return _bimProElement.HasAnyJointParameter;
            }
            bool _canCreateJoint(BIMProElement _bimProElement)
            {
                return _bimProElement.IsJoint || _bimProElement.IsCoupling;
            }
            foreach (BIMProElement bimproElement in bimproElements)
            {
                // In calculated mode, every joint or coupling element becomes a self joint through
                // CreateJoint(element).
                if (this.Settings.UseCalculatedValues && _canCreateJoint(bimproElement))
                {
                    FabProObject fabProObject = this.CreateJoint<TObject>(bimproElement);
                    if (fabProObject != null)
                        fabProObject.JointDataElement = bimproElement;
                    if (fabProObject != null)
                        _newOrExistingJoints.Add(fabProObject);
                    else
                        Log.Instance.Info("Joint is null: " + bimproElement.Id);

                }
                else if (!this.Settings.UseCalculatedValues && _canReadJoint(bimproElement))
                {
                    // Read mode requires a non-blank stored joint GUID; a blank one produces null
                    // and a log line instead of a joint.
                    string _jointGuid = bimproElement.ElementData.GetProperty(KeyDefs.BIMPro.FpJointGuid, true)?.DisplayValue;
                    // Resolves to the two-argument local function defined below, not the generic
                    // member overload.
                    FabProObject fabProObject = (string.IsNullOrWhiteSpace(_jointGuid) ? null : CreateFabProJoint(bimproElement, _jointGuid));
                    if (fabProObject != null)
                        fabProObject.JointDataElement = bimproElement;
                    if (fabProObject != null)
                        _newOrExistingJoints.Add(fabProObject);
                    else
                        Log.Instance.Info("Joint is null: " + bimproElement.Id);
                }
            }

            // Inferred joints exist only in calculated mode. Any that match an existing joint
            // under IsSameJointAs are dropped; a null result, meaning one side is not a joint,
            // counts as not the same.
            List<FabProObject> _fakeJoints = (this.Settings.UseCalculatedValues
                ? CreateFabProJoints<TObject>().Where(_fakeJoint => _fakeJoint != null && _newOrExistingJoints.All(_newOrExisting => !IsSameJointAs(_newOrExisting, _fakeJoint).GetValueOrDefault())).ToList()
                : new List<FabProObject>());

            // The result is ordered by kind: cuts, then materials, hangers, element joints and
            // finally inferred joints.
            return _fabProCuts.Concat(_fabProMaterials).Concat(_fabProHangers).Concat(_newOrExistingJoints).Concat(_fakeJoints).ToList();

            // Returns null unless both are joints. Otherwise it returns true when the
            // primary/secondary pair matches in either order, or when both describe the same
            // joint, coupling, OLet or tap element. For example, A|B and B|A are the same joint.
            bool? IsSameJointAs(FabProObject thisJoint, FabProObject otherJoint)
            {
                if (thisJoint.ObjectType != ObjectType.Joint || otherJoint.ObjectType != ObjectType.Joint)
                    return null;
                if ((thisJoint.JointPrimaryElement.Equals(otherJoint.JointPrimaryElement) && thisJoint.JointSecondaryElement.Equals(otherJoint.JointSecondaryElement))
                    || (thisJoint.JointPrimaryElement.Equals(otherJoint.JointSecondaryElement) && thisJoint.JointSecondaryElement.Equals(otherJoint.JointPrimaryElement))
                    || (thisJoint.BimProElement.Equals(otherJoint.BimProElement) && (thisJoint.BimProElement.IsJoint || thisJoint.BimProElement.IsCoupling || thisJoint.BimProElement.IsOLetOrTap)))
                {
                    return true;
                }
                if (thisJoint.BimProElement.Equals(otherJoint.BimProElement) && thisJoint.BimProElement.IsOLetOrTap)
                {
                    return true;
                }
                return false;
            }

            // Built from the same list the caller passed, so lookups only find elements within
            // this batch.
            Dictionary<string, BIMProElement> GetUniqueIdBimProElements()
            {
                Dictionary<string, BIMProElement> _uniqueIds = new Dictionary<string, BIMProElement>();
                foreach (BIMProElement _element in bimproElements)
                {
                    if (!_uniqueIds.ContainsKey(_element.UniqueId))
                    {
                        _uniqueIds.Add(_element.UniqueId, _element);
                    }
                }
                return _uniqueIds;
            }

            // Return List of joints from BIMProElements
            List<FabProObject> CreateFabProJoints<TObject2>() where TObject2 : FabProObject, new()
            {
                // Candidate pipes are elements that can carry cut or material data, excluding
                // couplings and joints.
                List<BIMProElement> _potentialPipes = GetPotentialPipes();
                //remove cable and conduit families that we should ignore
                List<BIMProElement> _removables = new List<BIMProElement>();
                // nameof yields the enum member names, such as "OST_PipeCurves", which are
                // compared with each element's CategoryName; only these four categories are
                // checked against the ignorable family names.
                HashSet<string> flagCategories = new HashSet<string>(new string[] { nameof(Autodesk.Revit.DB.BuiltInCategory.OST_CableTray),
                                                                nameof(Autodesk.Revit.DB.BuiltInCategory.OST_Conduit),
                                                            nameof(Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves),
                                                            nameof(Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves)});
                foreach (var _pipe in _potentialPipes)
                {
                    if (flagCategories.Contains(_pipe.CategoryName))
                    {
                        // Null when the property is missing or not a string; the list holds no
                        // nulls, so such elements are kept.
                        string _family = _pipe.ElementData.GetProperty(KeyDefs.BuiltInRevit.FamilyName)?.Value as string;
                        if (IgnorableFamilyNames.Contains(_family))
                        {
                            _removables.Add(_pipe);
                        }
                    }
                }
                if (_removables.Count > 0)
                {
                    // Except also collapses duplicate entries in the candidate list.
                    _potentialPipes = _potentialPipes.Except(_removables).ToList();
                }

                List<FabProObject> fabProObjects = new List<FabProObject>();
                //handle straight pipes with 2 connectors (assuming 2 connectors not connected to anything else)
                //or, straight pipes with 4 connectors (because they're connected as angled Lets)
                foreach (var _pipe in _potentialPipes)
                {
                    //handle 2 connectors
                    foreach (var connector in _pipe.ConnectorDatas)
                    {
                        //for each connector, find 3 elements away - there are 2 possibilities:
                        //    1. Undecorated pipe - it will consist of 2 elements: the connector, and the adjacent pipe
                        //    2. Tee/Elbow/Let - it will consist of 3 elements: the connector, the adjacent tee/elbow/let, and the item after that (Low Priority)
                        //    3. For Elbows or Lets, a Connector per leg will be given, and two of the connectors will be connecting the pipe of interest with the adjancent pipe
                        List<Tuple<int, BIMProElement>> line = Traversal.TraverseToDepth(this.ElementPool, _lookupElements, connector, 2).Select(p => new Tuple<int, BIMProElement>(p.Item1, p.Item2 as BIMProElement)).ToList();
                        FabProObject _fabProJoint = null;
                        // Two entries: the second is the neighbour. A straight pipe takes the
                        // primary role, otherwise the neighbour does, and the tag sits at the
                        // connector.
                        if (line.Count == 2)
                        {
                            if (_pipe.IsStraight)
                                _fabProJoint = this.CreateJoint<TObject2>(_pipe, line[1].Item2, (CoordinateModel)connector);
                            else
                                _fabProJoint = this.CreateJoint<TObject2>(line[1].Item2, _pipe, (CoordinateModel)connector);

                        }
                        else if (line.Count == 3)
                        {
                            //OLet has Category for PipeFitting
                            if (line[1].Item2.IsJoint || line[1].Item2.IsCoupling)
                            {
                                if (_pipe.IsStraight)
                                    _fabProJoint = this.CreateJoint<TObject2>(_pipe, line[2].Item2, line[1].Item2);
                                else
                                    _fabProJoint = this.CreateJoint<TObject2>(line[2].Item2, _pipe, line[1].Item2);
                            }
                            else if (_pipe.IsStraight)
                            {
                                _fabProJoint = this.CreateJoint<TObject2>(_pipe, line[1].Item2, (CoordinateModel)connector);
                            }
                            else
                            {
                                _fabProJoint = this.CreateJoint<TObject2>(line[1].Item2, _pipe, (CoordinateModel)connector);
                            }

                        }
                        else
                        {
                            // Any other traversal length produces no joint for this connector.
                            continue;
                        }
                        // Removes duplicates found from both ends. For example, straight pipes P1
                        // and P2 yield P1|P2 from P1 and P2|P1 from P2; the second matches swapped
                        // and is skipped.
                        if (_fabProJoint != null && fabProObjects.All(p => !IsSameJointAs(p, _fabProJoint).GetValueOrDefault()))
                        {
                            fabProObjects.Add(_fabProJoint);
                        }

                    }
                }

                // Joint and coupling elements that already produced a joint in the per-element
                // pass are skipped below.
                HashSet<string> _bimProJointIds = new HashSet<string>(_newOrExistingJoints.Select(p => p.BimProElement.Id).Distinct());
                foreach (var _joint in bimproElements.Where(p => p.IsJoint || p.IsCoupling))
                {
                    if (_bimProJointIds.Contains(_joint.Id))
                        continue;
                    foreach (var connector in _joint.ConnectorDatas)
                    {
                        List<Tuple<int, BIMProElement>> line = Traversal.TraverseToDepth(this.ElementPool, _lookupElements, connector, 2).Select(p => new Tuple<int, BIMProElement>(p.Item1, p.Item2 as BIMProElement)).ToList();
                        // Only connectors whose traversal returns a single entry are paired with
                        // the fitting. The break keeps at most one joint per fitting, and these
                        // are not checked against each other, only against existing joints at the
                        // caller.
                        if (line.Count == 1)
                        {
                            FabProObject _fabProJoint = this.CreateJoint<TObject2>(_joint, line[0].Item2, (CoordinateModel)connector);
                            if (_fabProJoint != null)
                            {
                                fabProObjects.Add(_fabProJoint);
                                break;
                            }
                        }
                    }
                }

                return fabProObjects;
            }

            // Read-mode reader for the stored GUID. It splits on '|' and trims, so "A | B" and
            // "A|B" both give primary "A" and secondary "B". A string without '|' gives a self
            // joint.
            FabProObject CreateFabProJoint(BIMProElement _bimProElement, string _jointGuid)
            {
                FabProObject _joint = null;
                if (_jointGuid.Contains("|"))
                {
                    string _primaryGuid = string.Empty, _secondaryGuid = string.Empty;
                    foreach (string s in _jointGuid.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (string.IsNullOrWhiteSpace(_primaryGuid))
                        {
                            _primaryGuid = s.Trim();
                        }
                        else if (string.IsNullOrWhiteSpace(_secondaryGuid))
                        {
                            _secondaryGuid = s.Trim();
                        }
                    }
                    // Both GUIDs are looked up case-sensitively in the UniqueId map. A missing one
                    // becomes null, and the CreateJoint wrapper then returns null, which the
                    // caller logs.
                    if (!string.IsNullOrWhiteSpace(_primaryGuid) && !string.IsNullOrWhiteSpace(_secondaryGuid))
                    {
                        BIMProElement _primaryElement = null;
                        if (_uniqueIdBimProElements.ContainsKey(_primaryGuid))
                        {
                            _primaryElement = _uniqueIdBimProElements[_primaryGuid];
                        }
                        BIMProElement _secondaryElement = null;
                        if (_uniqueIdBimProElements.ContainsKey(_secondaryGuid))
                        {
                            _secondaryElement = _uniqueIdBimProElements[_secondaryGuid];
                        }
                        _joint = this.CreateJoint<TObject>(_primaryElement, _secondaryElement, _bimProElement);
                    }
                    else if (!string.IsNullOrWhiteSpace(_primaryGuid))
                    {
                        _joint = this.CreateJoint<TObject>(_bimProElement);
                    }
                    else if (!string.IsNullOrWhiteSpace(_secondaryGuid))
                    {
                        _joint = this.CreateJoint<TObject>(_bimProElement);
                    }

                }
                else
                {
                    // With no separator the element becomes a self joint whether or not the stored
                    // GUID equals its own UniqueId.
                    _joint = this.CreateJoint<TObject>(_bimProElement);

                }
                return _joint;
            }

            // Combines stored-parameter and classification tests regardless of mode, so the
            // candidate set is the same in both modes.
            List<BIMProElement> GetPotentialPipes()
            {
                return bimproElements.Where(p =>
                                                           p.HasAnyCutParameter ||
                                                           p.IsFabProCut(this.Settings.TreatNonBoughtOutCapsAsCuts, this.Settings.TreatNonBoughtOutNipplesAsCuts, this.Settings.TreatNonBoughtOutOLetsAsCuts) ||
                                                           ((p.HasAnyMaterialParameter || p.IsFabProMaterial) && (!p.IsCoupling && !p.IsJoint))
                                                        ).ToList();
            }
        }
        #endregion
    }
}
