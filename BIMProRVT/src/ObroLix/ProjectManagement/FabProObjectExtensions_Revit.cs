/*
 * Fills FabProObject records for upload from Revit elements. For fabrication parts it reads
 * configuration-backed data: connector names, insulation, service type, custom data, dimensions
 * and ancillaries. For other elements it reads built-in and shared parameters.
 * ReadExistingFabProObjectData runs a fixed sequence of readers on one record, while each Set*
 * method fills one field from the record's BimProElement. GetHanger builds a Hanger summary and
 * one cut per rod (plus a bearer cut for bearers), and readHangerData later overwrites cut lengths
 * and sizes from shared parameters. Joint records need SetJointDataElements and SetJointConnector
 * to run before the alternate-connector, description and size setters that read the chosen
 * connector.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using RevitDevelopmentMethod.ObroLix.HELPERS.FabParts;
using ObroLix.Hangers;

using BradeLia;
using BradeLia.Logging;

using BradeLia.Data;
using BradeLia.Controllers;
using BradeLia.Geometry;
using BradeLia.Traversal;
using BradeLia.Revit.ElementDistillation;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.Data;
using Elements;

using BradeLia.Maths.Units;

using BradeLia.Common.Enumerations;


using BIMProElement = Elements.BIMProElement;

using Parameter = Autodesk.Revit.DB.Parameter;

using ZalraVel.Data;

using BradeLia.Net.Extensions.Primitives;

using PriraFen.Controllers_2_5;
using PriraFen.Data;
using Creation;

namespace ObroLix.ProjectManagement
{
    using BIMPro = BradeLia.Data.KeyDefs.BIMPro;
    /// <summary>
    /// Holds only extension and helper methods; the two delimiter strings are its only state, and
    /// since they are static and not readonly, every caller shares whatever values they currently
    /// hold.
    /// </summary>
    public static class FabProObjectExtensions_Revit
    {
	    /// <summary>
	    /// Passed to GetSize by SetSize as the first delimiter between the parts of a size; SetSize
	    /// is the only place in this class that uses it.
	    /// </summary>
	    internal static string DelimiterDash = "-";
	    /// <summary>
	    /// Joins the sorted width and height of rectangular and oval joint connectors, for example
	    /// "12x6", and is also passed to GetSize as its second delimiter.
	    /// </summary>
	    internal static string DelimiterX = "x";



		//---------------------------------------------------  Fab Common  --------------------------------------------------//
		#region Fab Common

		internal static string GetConnectorName(FabricationConfiguration config, Connector connector)
        {
            // A null connector gives an empty string, not null; config is dereferenced only on the
            // fabrication path, so callers with a non-fabrication owner never reach it.
            var result = string.Empty;

            if (connector != null)
            {
                result = connector.Description;

                // A connector description is used when present; the fabrication configuration is
                // asked only when it is blank and the owner is a fabrication part.
                if (string.IsNullOrWhiteSpace(result) && connector.Owner is FabricationPart)
                {
                    // manually pull info from FabricationConfiguration if connector doesn't supply it
                    var info = connector.GetFabricationConnectorInfo();

                    // A FabricationIndex of -1 means the connector has no fabrication connector;
                    // "None" is returned, and callers treat it as no name.
                    if (info.FabricationIndex == -1)
                    {
                        result = "None";
                    }
                    else
                    {
                        // The name is looked up by BodyConnectorId; FabricationIndex only decides
                        // whether a lookup happens at all.
                        result = config.GetFabricationConnectorName(info.BodyConnectorId);
                    }
                }
            }

            return result;
        }

        internal static string GetDescriptionCleaned(string description)
        {
            // description must not be null, since IndexOf is called on it directly. Text without
            // the marker comes back unchanged and untrimmed; only cleaned text is trimmed, so
            // "Elbow (beveled)" becomes "Elbow " and then "Elbow".
            var result = description;

            // The check ignores case but Replace is case-sensitive, so "(Beveled)" passes the
            // check and is left in the text.
            if (description.IndexOf("(beveled)", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                result = description.Replace("(beveled)", string.Empty).Trim();
            }

            return result;
        }

        /// <summary>
        /// Returns the insulation name and reports area, thickness and specification through the
        /// out parameters; each branch assigns all three, so callers can always read them.
        /// </summary>
        internal static string GetInsulation(BIMProElement_Revit bimproElement, out double insulationArea, out double insulationGauge, out string insulationSpec)
        {
            var retVal = string.Empty;

            if (bimproElement.Element is FabricationPart fabPart)
            {
                // The configuration turns the part's numeric insulation specification into a
                // display name, while insulationSpec keeps the raw number as text, so the two can
                // differ in form.
                var fabConfig = FabricationConfiguration.GetFabricationConfiguration(bimproElement.Element.Document);
                retVal = fabConfig.GetInsulationSpecificationName(fabPart.InsulationSpecification);
                insulationArea = fabPart.InsulationArea;
                // The part's insulation thickness is what the caller receives as the gauge value.
                insulationGauge = fabPart.InsulationThickness;
                insulationSpec = fabPart.InsulationSpecification.ToString();
            }
            else
            {
                // Non-fabrication elements have no insulation area or specification; only the type
                // name and thickness come from the built-in parameters.
                var insParam = bimproElement.Element.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE);
                // When the element has no insulation type parameter the name is null rather than
                // empty; SetInsulation later turns blanks and "Not Set" into null.
                retVal = insParam?.AsString();
                insulationArea = 0;

                var p = bimproElement.Element.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS);

                if (p != null)
                {
                    // AsDouble returns the thickness in Revit internal length units (feet), with
                    // no conversion here.
                    insulationGauge = p.AsDouble();

                }
                else
                {
                    insulationGauge = 0;
                }

                insulationSpec = string.Empty;
            }

            return retVal;
        }

        internal static string GetServiceName(BIMProElement bimproElement, out string serviceAbbreviation, out string serviceType)
        {
            // ServiceData supplies name and abbreviation for any element; only fabrication parts
            // also get a service type name from the configuration, and every other element leaves
            // serviceType as an empty string.
            var serviceData = new ServiceData(bimproElement);
            var serviceName = serviceData.ServiceName;
            serviceAbbreviation = serviceData.ServiceAbbreviation;
            serviceType = string.Empty;

            if (bimproElement is BIMProElement_Revit bimproElement_Revit)
            {
                if (bimproElement_Revit.Element is FabricationPart fabricationPart)
                {
                    var fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(bimproElement_Revit.Element.Document);
                    serviceType = fabricationConfiguration.GetServiceTypeName(fabricationPart.ServiceType);
                }
            }

            return serviceName;
        }

        internal static string GetServiceName(BIMProElement bimproElement)
        {
	        // Convenience overload for callers that need only the name; abbreviation and type are
	        // discarded.
	        return GetServiceName(bimproElement, out _, out _);
        }

        /// <summary>
        /// Splits records into new and already exported ones. Each record lands in at most one
        /// list, and records keep their input order within each list.
        /// </summary>
        internal static void GetNewExistingObjects(this IEnumerable<FabProObject> _objects, out List<FabProObject> _newObjects, out List<FabProObject> _existingObjects)
        {
            // Both lists are always created, so callers get empty lists, never null, when nothing
            // qualifies.
            _newObjects = new List<FabProObject>();
            _existingObjects = new List<FabProObject>();

            foreach (var fabProObject in _objects)
            {
	            // Joints are checked against their data element, because joints share elements
	            // with other records; every other type is checked against its own element.
	            var revitBIMProElement = fabProObject.ObjectType == ObjectType.Joint
		            ? fabProObject.JointDataElement as BIMProElement_Revit
		            : fabProObject.BimProElement as BIMProElement_Revit;

                // Records whose element (or joint data element) is not a Revit element are dropped
                // from both lists.
                if (revitBIMProElement == null) continue;

                Parameter param = null;

                if (fabProObject.ObjectType == ObjectType.Cut)
                {
                    // Each object type has its own display flag shared parameter, looked up by
                    // GUID, so one element can be flagged as exported for its cutsheet but not for
                    // its BOM.
                    param = revitBIMProElement.Element.get_Parameter(BIMPro.FpDisplayCutsheet.GUID);
                }
                else if (fabProObject.ObjectType == ObjectType.Hanger)
                {
                    param = revitBIMProElement.Element.get_Parameter(BIMPro.FpDisplayHangerBom.GUID);
                }
                else if (fabProObject.ObjectType == ObjectType.Joint)
                {
                    param = revitBIMProElement.Element.get_Parameter(BIMPro.FpDisplayJoint.GUID);
                }
                else if (fabProObject.ObjectType == ObjectType.Material)
                {
                    param = revitBIMProElement.Element.get_Parameter(BIMPro.FpDisplayBom.GUID);
                }

                // Objects whose element lacks the display flag parameter, or whose type is not
                // listed here, go to neither list.
                if (param != null)
                {
                    // A flag value of 1 means the item was exported before.
                    if (param.AsInteger() == 1)
                    {
                        _existingObjects.Add(fabProObject);
                    }
                    else
                    {
                        _newObjects.Add(fabProObject);
                    }
                }
            }
        }

        internal static void ReadExistingFabProObjectData(this FabProObject fabProObject, IFabProObjectFactory factory)
        {
            // Records not backed by a Revit element are left untouched; none of the readers below
            // run for them.
            if (!(fabProObject.BimProElement is BIMProElement_Revit bimproElement_Revit) || bimproElement_Revit.Element == null)
            {
	            return;
            }

            var doc = bimproElement_Revit.Element.Document;

            // Order matters: ElementData is cloned before ReadFabProParameters writes parameter
            // values into it, and ReadParameters runs last.
            readCustomDatas(fabProObject);
            // Any ElementData already on the record is replaced here, so values written to it
            // before this call are discarded.
            fabProObject.ElementData = bimproElement_Revit.ElementData.Clone();
            ReadFabProParameters(fabProObject);

            // Revit local copies append "_<username>" to the file name; removing it makes every
            // user's copy report the same central model path.
            fabProObject.RevitFilePath = SanitizeModelPathName(doc.PathName, doc.Application.Username);

            // Both readers need the Revit element checked above; readHangerData returns at once
            // for records that are not hangers.
            readDimensions(fabProObject);
            readHangerData(fabProObject, factory);

            fabProObject.ReadParameters();
        }
        /// <summary>
        /// Example: path "C:\Models\Plant_u1.rvt" with user "u1" gives "Plant.rvt". A blank path
        /// gives null, and Path.GetFileName(null) returns null, so the result is null too.
        /// </summary>
        internal static string SanitizeModelName(string revitModelPathName, string revitUserName)
        {
            var pathName = SanitizeModelPathName(revitModelPathName, revitUserName);
            return System.IO.Path.GetFileName(pathName);
        }
		/// <summary>
		/// The removal is a plain case-sensitive substring replace on the full path, so the user
		/// name must match the path's spelling exactly.
		/// </summary>
		internal static string SanitizeModelPathName(string revitModelPathName, string revitUserName)
        {
            string result;

            // A blank path, for an unsaved model, gives null rather than an empty string.
            if (string.IsNullOrWhiteSpace(revitModelPathName))
            {
                result = null;
            }
            else
            {
                result = revitModelPathName;

                // Every occurrence of "_<username>" in the path is removed, including ones in
                // folder names.
                if (result.Contains($"_{revitUserName}"))
                {
                    result = result.Replace($"_{revitUserName}", string.Empty);
                }
            }

            return result;
        }
        internal static void ReadFabProParameters(this FabProObject fabProObject)
        {
            // This list fixes which keys are refreshed; a key left out keeps whatever value
            // ElementData already had, and a key not present in ElementData is skipped.
            var keyDefs = new List<KeyDefinition_SharedParam_BIMPro>()
            {
                BIMPro.FpSize
                , BIMPro.FpDescription
                , BIMPro.FpMaterialName
                , BIMPro.m_weight
                , BIMPro.m_vendor
                , BIMPro.FpServiceName
                , BIMPro.FpInsulationName
                , BIMPro.FpLength
                , BIMPro.FpEndPrep1
                , BIMPro.FpEndPrep2
                , BIMPro.FpEndPrep3
                , BIMPro.FpEndPrep4
                , BIMPro.FpHangerRodLength1
                , BIMPro.FpHangerRodLength2
                , BIMPro.FpHangerRodSize
                , BIMPro.FpJointGuid
                , BIMPro.FpJointSize
                , BIMPro.FpJointDescription
                , BIMPro.FpJointMaterialName
            };

            // Each key is handled on its own, so the order of the list has no effect on the
            // result.
            foreach (var keyDef in keyDefs)
            {
	            // Only keys already present in ElementData are updated; nothing new is added.
	            var keyParam = fabProObject.ElementData.GetProperty(keyDef, true);

                if (keyParam == null) continue;

                // Properties that are not parameter-backed are skipped, because the storage type
                // below is only known for parameter properties.
                if (!(keyParam is ItemProperty_Parameter valueParam)) continue;

                var parameter = (fabProObject.BimProElement as BIMProElement_Revit)?.Element?.get_Parameter(keyDef.GUID);
                // The parameter lookup is null-propagating, so a missing element or parameter
                // reaches GetParameterValue as null.
                parameter.GetParameterValue(out var value, out var parameterDisplayValue);
                // ElementId-typed parameters store their display value, since the raw id means
                // nothing outside this model.
                keyParam.Value = (valueParam.StorageType == StorageType.ElementId) ? parameterDisplayValue : value;
            }
        }

        /// <summary>
        /// Returns a field named IsBoughtOut whose Value is a bool for fabrication parts and a
        /// nullable int for other elements, so callers must handle both value types; the method
        /// never returns null itself.
        /// </summary>
        internal static FieldValue ReadBoughtOut(Element element)
        {
            FieldValue result = null;

            if (element is FabricationPart fabricationPart)
            {
                result = new FieldValue()
                {
                    FieldDefinition = new PropertyDefinition("IsBoughtOut", typeof(bool).Name)
                    , Value = fabricationPart.IsBoughtOut
                };
            }
            else
            {
                // Non-fabrication elements read the bought-out flag from their type's shared
                // parameter as an integer; a missing type or parameter leaves Value null.
                var elemType = element.Document.GetElement(element.GetTypeId()) as ElementType;

                result = new FieldValue()
                {
                    FieldDefinition = new ParameterDefinition("IsBoughtOut", string.Empty, typeof(int).Name, "BoughtOut", string.Empty, Guid.Empty)
                    , Value = elemType?.get_Parameter(new Guid("a8e2172b-f1bc-46ba-825a-8818341dcda1"))?.AsInteger()
                };
            }

            return result;
        }
        
        #endregion Fab Common

		//--------------------------------------------------  Subcomponent Info  --------------------------------------------
		#region Subcomponents

			private static HangerCut createHangerCut(Hanger hanger, double rodLength, string betterName, int rodIndex)
			{
				// Builds one cut of the named kind for rod number rodIndex of the hanger. The name
				// must use the exact spellings produced by reportBetterName, which match the four
				// cases below.
				HangerCut hangerCut = null;

				// Names that match none of these cases give null, and the callers skip the cut.
				switch (betterName)
				{
					case "Strap":
						hangerCut = new HangerStrap(hanger, rodIndex);
						break;
					case "Rod":
						hangerCut = new HangerRod(hanger, rodIndex);
						break;
					case "Gripple":
						hangerCut = new HangerGripple(hanger, rodIndex);
						break;
					case "Wedgy":
						hangerCut = new Hangers_Revit.HangerWedgy(hanger, rodIndex);
						break;
				}

				if (hangerCut != null)
				{
					// The rod length is stored as the raw number's string, not a formatted length.
					hangerCut.Length = rodLength.ToString();
					// The size is the hanger's rod size at the moment of the call, so RodSize must
					// already be set on the hanger; GetHanger sets it before creating cuts.
					hangerCut.Size = hanger.RodSize;

					// The elevation is copied as already formatted text from the hanger; when
					// GetHanger computed none, the cut gets none either.
					hangerCut.BottomOfPipeElevation = hanger.BottomOfPipeElevation;
				}

				return hangerCut;
			}

			/// <summary>
			/// Rebuilds the subcomponent list from up to three sources chosen by the flags, in this
			/// order: existing hanger cuts, fabrication ancillaries and family-instance
			/// sub-elements. Each subcomponent then inherits job, package and drawing from this
			/// record.
			/// </summary>
			internal static void ReadSubcomponents(this FabProObject fabProObject, IFabProObjectFactory factory, bool uploadFamilyInstanceSubComponents, bool uploadFabricationAncillaries, bool uploadHangerCuts)
            {
                // The list is replaced at the start, so if a later step throws, the record holds
                // an empty list rather than stale subcomponents.
                fabProObject.Subcomponents = new List<FabProObject>();
                var element = (fabProObject.BimProElement as BIMProElement_Revit)?.Element;
                var subcomponents = new List<FabProObject>();
                // The parent itself is marked as an element-type subcomponent regardless of the
                // flags.
                fabProObject.SubcomponentType = SubcomponentType.Element.GetDescription();

                // Cuts are only collected here, not built; a hanger whose cuts were never read
                // contributes none.
                if (uploadHangerCuts && fabProObject.ObjectType == ObjectType.Hanger &&
                    fabProObject.HangerCuts != null && fabProObject.HangerCuts.Count > 0)
                {
                    foreach (var hangerCut in fabProObject.HangerCuts)
                    {
                        // Cut types with no case here keep their existing SubcomponentType, and
                        // that existing value is what goes into the id below.
                        switch (hangerCut.HangerCutType)
                        {
                            case "Bearer":
                                hangerCut.SubcomponentType = SubcomponentType.HangerBearer.GetDescription();
                                break;
                            case "Gripple":
                                hangerCut.SubcomponentType = SubcomponentType.HangerGripple.GetDescription();
                                break;
                            case "Rod":
                                hangerCut.SubcomponentType = SubcomponentType.HangerRod.GetDescription();
                                break;
                            case "Strap":
                                hangerCut.SubcomponentType = SubcomponentType.HangerStrap.GetDescription();
                                break;
                        }

                        // Appends type and index so each cut of one hanger gets a distinct id, for
                        // example "<guid>-HangerRod-0", "<guid>-HangerRod-1". Running this again
                        // on the same cuts appends the suffix again.
                        hangerCut.GloballyUniqueId = hangerCut.GloballyUniqueId + "-" + hangerCut.SubcomponentType + "-" + hangerCut.HangerCutIndex.ToString();
                    }

                    // The cut objects themselves are added, not copies, so the id suffix added
                    // above also stays on the hanger record's own cuts.
                    subcomponents.AddRange(fabProObject.HangerCuts);
                }


                // document is null when the record has no Revit element; both branches below then
                // fail their type check, so neither runs.
                var document = element?.Document;

                if (uploadFabricationAncillaries)
                {
	                if (element is FabricationPart fabricationPart)
	                {
		                var fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(document);

		                foreach (var usage in fabricationPart.GetPartAncillaryUsage())
		                {
			                // One subcomponent for each unit of quantity; the loop index i keeps
			                // their ids distinct.
			                for (var i = 0; i < usage.Quantity; i++)
			                {
					            var subcomponent = fabProObject.Clone();
						                // The model is built again from the same usage for every
						                // unit, so all units of one usage share description, size
						                // and product code and differ only in the trailing index
						                // of the id, for example "<parent id>-<ancillary id>-0"
						                // and "-1".
						                var ancillaryModel = RevitDevelopmentMethod.ObroLix.HELPERS.FabParts.AncillaryModelExtensions.CreateAncillaryModel(usage, fabricationConfiguration);


						                if (ancillaryModel != null)
						                {
							                // Quote and apostrophe marks are removed from ids and
							                // product codes, and in text are replaced with " in"
							                // and " ft", so feet-inch values carry no quote
							                // characters.
							                subcomponent.GloballyUniqueId += ("-" + ancillaryModel.AncillaryId + $"-{i}").Replace("\"", string.Empty).Replace("'", string.Empty);
							                subcomponent.Description = (ancillaryModel.UsageType + ": " + ancillaryModel.Type + ": " + ancillaryModel.Group + ": " + ancillaryModel.Name).Replace("\"", " in").Replace("'", " ft");
							                // The size is written as length x width-or-diameter x
							                // depth, each formatted as fractional inches.
							                subcomponent.Size = (new Length(ancillaryModel.Length, LengthUnits.FractionalInches)).ToString().Replace("\"", " in").Replace("'", " ft")+ "x" + new Length(ancillaryModel.WidthOrDiameter, LengthUnits.FractionalInches).ToString().Replace("\"", " in").Replace("'", " ft") + "x" + new Length(ancillaryModel.Depth, LengthUnits.FractionalInches).ToString().Replace("\"", " in").Replace("'", " ft");
							                subcomponent.ProductCode = ancillaryModel.ProductCode.Replace("\"", string.Empty).Replace("'", string.Empty);
							                // Marking the clone as an ancillary separates it from
							                // the parent, which keeps the element subcomponent
							                // type set above.
							                subcomponent.SubcomponentType = SubcomponentType.Ancillary.GetDescription();

							                subcomponents.Add(subcomponent);
						                }
					            }
		                }
	                }
                }

                if (uploadFamilyInstanceSubComponents)
                {
                    if (element is FamilyInstance familyInstance)
                    {
                        // Only family instances have nested sub-components here; fabrication parts
                        // and MEP curves contribute nothing through this flag.
                        var subComponentIds = familyInstance.GetSubComponentIds();

                        foreach (var subComponentId in subComponentIds)
                        {
                            // Sub-component ids that no longer resolve to an element are skipped
                            // without logging.
                            var subComponent = document.GetElement(subComponentId);

                            if (subComponent != null)
                            {
                                // The sub-element must be in the factory's element pool; the
                                // factory may return null, and that case is logged and skipped.
                                var subComponent_biMProElement = factory.ElementPool[subComponent] as BIMProElement_Revit;
                                var fabProMaterial = factory.CreateMaterial<FabProObject_Revit>(subComponent_biMProElement);

                                if (fabProMaterial == null)
                                {
                                    Log.Instance.Info($"Sub-Element {subComponentId.ToString()}: {subComponent.Name} could not be read");
                                    continue;
                                }

                                // Sub-elements are built as full material records through the
                                // factory, unlike ancillaries, which start from the parent.
                                fabProMaterial.SubcomponentType = SubcomponentType.SubElement.GetDescription();

                                subcomponents.Add(fabProMaterial);
                            }
                        }
                    }
                }

                // Subcomponents always take job, package and drawing from the parent; other fields
                // are filled from the parent only when blank.
                foreach (var sub in subcomponents)
                {
                    sub.JobId = fabProObject.JobId;
                    sub.PackageId = fabProObject.PackageId;
                    sub.DrawingName = fabProObject.DrawingName;

                    // Only blank fields are filled from the parent, so values a subcomponent
                    // already carries, such as an ancillary's own size and description, are kept.
                    if (string.IsNullOrWhiteSpace(sub.MaterialName))
                    {
                        sub.MaterialName = fabProObject.MaterialName;
                    }

                    if (string.IsNullOrWhiteSpace(sub.Size))
                    {
                        sub.Size = fabProObject.Size;
                    }

                    if (string.IsNullOrWhiteSpace(sub.Description))
                    {
                        sub.Description = fabProObject.Description;
                    }

                    if (string.IsNullOrWhiteSpace(sub.EndPrep1))
                    {
                        sub.EndPrep1 = fabProObject.EndPrep1;
                    }

                    if (string.IsNullOrWhiteSpace(sub.EndPrep2))
                    {
                        sub.EndPrep2 = fabProObject.EndPrep2;
                    }

                    if (string.IsNullOrWhiteSpace(sub.EndPrep3))
                    {
                        sub.EndPrep3 = fabProObject.EndPrep3;
                    }

                    if (string.IsNullOrWhiteSpace(sub.EndPrep4))
                    {
                        sub.EndPrep4 = fabProObject.EndPrep4;
                    }
                }

                // The final list is assigned once at the end, so it holds the hanger cuts first,
                // then ancillaries, then sub-elements.
                fabProObject.Subcomponents = subcomponents;
            }

			/// <summary>
			/// Always returns a FabProObject_Revit, whatever the runtime type of the source; a
			/// source element that is not a BIMProElement_Revit becomes null on the copy.
			/// </summary>
			internal static FabProObject ShallowClone(this FabProObject fabProObject)
			{
				// Copies the listed fields only; the subcomponents, hanger cuts, custom data,
				// dimensions and joint fields are not copied.
				return new FabProObject_Revit
				{
					Alias = fabProObject.Alias,
					Area = fabProObject.Area,
					VersionNumber = fabProObject.VersionNumber,
					BoughtOut = fabProObject.BoughtOut,
					CategoryName = fabProObject.CategoryName,
					CategoryId = fabProObject.CategoryId,
					CID = fabProObject.CID,
					CloudModelGuid = fabProObject.CloudModelGuid,
					CloudProjectGuid = fabProObject.CloudProjectGuid,
					Description = fabProObject.Description,
					ElementId = fabProObject.ElementId,
					EndPrep1 = fabProObject.EndPrep1,
					EndPrep3 = fabProObject.EndPrep3,
					EndPrep4 = fabProObject.EndPrep4,
					EndPrep2 = fabProObject.EndPrep2,
					FormType = fabProObject.FormType,
					Gauge = fabProObject.Gauge,
					UniqueId = fabProObject.UniqueId,
					GloballyUniqueId = fabProObject.GloballyUniqueId,
					Insulation = fabProObject.Insulation,
					InsulationArea = fabProObject.InsulationArea,
					InsulationGauge = fabProObject.InsulationGauge,
					InsulationSpecification = fabProObject.InsulationSpecification,
					SourceName = fabProObject.SourceName,
					JobTitle = fabProObject.JobTitle,
					JobNumber = fabProObject.JobNumber,
					JobId = fabProObject.JobId,
					Length = fabProObject.Length,
					LengthAdjust = fabProObject.LengthAdjust,
					MaterialAbbrv = fabProObject.MaterialAbbrv,
					MaterialGauge = fabProObject.MaterialGauge,
					Manufacturer = fabProObject.Manufacturer,
					MaterialName = fabProObject.MaterialName,
					MaterialThickness = fabProObject.MaterialThickness,
					MepType = fabProObject.MepType,
					ObjectType = fabProObject.ObjectType,
					Notes = fabProObject.Notes,
					PackageId = fabProObject.PackageId,
					PackageName = fabProObject.PackageName,
					PartGuid = fabProObject.PartGuid,
					ProductCode = fabProObject.ProductCode,
					RevitElementType = fabProObject.RevitElementType,
					RevitFileName = fabProObject.RevitFileName,
					RevitFilePath = fabProObject.RevitFilePath,
					ServiceAbbreviation = fabProObject.ServiceAbbreviation,
					ServiceColorArgb = fabProObject.ServiceColorArgb,
					ServiceColorName = fabProObject.ServiceColorName,
					ServiceName = fabProObject.ServiceName,
					ServiceType = fabProObject.ServiceType,
					Size = fabProObject.Size,
					Specification = fabProObject.Specification,
					SpecificationAbbreviation = fabProObject.SpecificationAbbreviation,
					DrawingColorArgb = fabProObject.DrawingColorArgb,
					DrawingName = fabProObject.DrawingName,
					Status = fabProObject.Status,
					TagNumber = fabProObject.TagNumber,
					WallThickness = fabProObject.WallThickness,
					Weight = fabProObject.Weight,
					BimProElement = fabProObject.BimProElement as BIMProElement_Revit,
					TagEndCoordinate = fabProObject.TagEndCoordinate
				};
			}

        #endregion Subcomponents

		//------------------------------------------  Custom Data and Dimension Info  ---------------------------------------
		#region Custom Data and Dimension Info

			private static void readCustomDatas(this FabProObject FabProObject)
            {
                // The list is reset first, so a record without a Revit element ends with an empty
                // list rather than null or stale entries.
                FabProObject.CustomDataModels = new List<CustomDataModel>();

                if (!(FabProObject.BimProElement is BIMProElement_Revit bimproElement_Revit))
                {
	                return;
                }

                // The configuration and the full list of custom data types are fetched before the
                // fabrication-part check, so they are read for non-fabrication elements too, which
                // then add nothing.
                var fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(bimproElement_Revit.Element.Document);

                var customDataTypes = FabricationParts.GetAllPartCustomData_Safe(fabricationConfiguration);

                if (bimproElement_Revit.Element is FabricationPart fabricationPart)
                {
                    foreach (var customDataType in customDataTypes)
                    {
                        // Only the custom data types actually present on this part produce a
                        // model.
                        if (!fabricationPart.HasCustomData(customDataType)) continue;

                        var customDataModel = fabricationPart.CreateCustomDataModel(customDataType);

                        if (customDataModel != null)
                        {
                            FabProObject.CustomDataModels.Add(customDataModel);
                        }
                    }
                }
            }
            private static void readDimensions(this FabProObject FabProObject)
            {
                // Follows the same pattern as readCustomDatas: the list is reset, then one model
                // is added for each dimension definition of a fabrication part; other elements
                // leave the list empty.
                FabProObject.DimensionModels = new List<DimensionModel>();

                if (!(FabProObject.BimProElement is BIMProElement_Revit bimproElement_Revit))
                {
	                return;
                }

                var fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(bimproElement_Revit.Element.Document);

                if (bimproElement_Revit.Element is FabricationPart fabricationPart)
                {
                    foreach (var fabricationDimensionDefinition in fabricationPart.GetDimensions())
                    {
                        // A definition for which Create returns null is left out, so the list can
                        // be shorter than the part's dimension list.
                        var dimensionModel = Dimensions_Revit.DimensionModel_Revit.Create(fabricationPart, fabricationDimensionDefinition);

                        if (dimensionModel != null)
                        {
                            FabProObject.DimensionModels.Add(dimensionModel);
                        }
                    }
                }
            }

        #endregion Custom Data and Dimension Info

		//------------------------------------------------  Hanger Info  ----------------------------------------------------
		#region Hanger Info

			private static void readHangerData(this FabProObject FabProObject, IFabProObjectFactory factory)
            {
                // The whole body is wrapped so that any failure is only logged; the exception
                // never reaches ReadExistingFabProObjectData, and the record keeps whatever cuts
                // it had at that point.
                try
                {
                    if (FabProObject.ObjectType != ObjectType.Hanger)
                    {
	                    return;
                    }

                    if (!(FabProObject is FabProObject_Revit fabProObject_Revit))
                    {
	                    return;
                    }

                    if (!(FabProObject.BimProElement is BIMProElement_Revit bimproElement_Revit))
                    {
	                    return;
                    }

                    // Cuts are built only when none exist yet; lengths and sizes from the
                    // element's parameters then overwrite the values on the cuts.
                    if (fabProObject_Revit.HangerCuts == null || fabProObject_Revit.HangerCuts.Count == 0)
                    {
                        // Cuts that already exist are kept and only their length and size are
                        // refreshed below.
                        fabProObject_Revit.HangerCuts = fabProObject_Revit.GetFabProHangerCuts(factory);
                    }

                    var rodLength1 = 0d;

                    // A missing parameter leaves length 0 or an empty size, and those defaults
                    // still overwrite the values already on every cut below.
                    var rodLength1Param = bimproElement_Revit.Element.get_Parameter(BIMPro.FpHangerRodLength1.GUID);
                    if (rodLength1Param != null)
                    {
                        rodLength1 = rodLength1Param.AsDouble();
                    }

                    var rodLength2 = 0d;

                    var rodLength2Param = bimproElement_Revit.Element.get_Parameter(BIMPro.FpHangerRodLength2.GUID);
                    if (rodLength2Param != null)
                    {
                        rodLength2 = rodLength2Param.AsDouble();
                    }

                    var rodSize = string.Empty;

                    var rodSizeParam = bimproElement_Revit.Element.get_Parameter(BIMPro.FpHangerRodSize.GUID);
                    if (rodSizeParam != null)
                    {
                        rodSize = rodSizeParam.AsString();
                    }

                    var first = true;

                    // The first cut takes rod length 1; every later cut takes rod length 2, so a
                    // third rod repeats length 2.
                    foreach (var fabProCut in fabProObject_Revit.HangerCuts)
                    {
                        if (first)
                        {
                            fabProCut.Length = rodLength1;
                        }
                        else
                        {
                            fabProCut.Length = rodLength2;
                        }

                        // Every cut gets the same rod size, whatever size it had before.
                        fabProCut.Size = rodSize;

                        first = false;
                    }
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }

        #endregion Hanger Info

		//-----------------------------------------------  Connector Info  --------------------------------------------------
		#region Connector Info
			
			internal static List<ConnectorData> GetConnectorCoordinates(this BIMProElement_Revit _revitBIMProElement)
            {
                // ToList below builds a new list, so sorting never reorders the element's own
                // ConnectorDatas.
                var _connectorDatas = _revitBIMProElement.ConnectorDatas;
                // Connectors are sorted by id in descending order before any size-based ordering,
                // so ties later keep this order.
                _connectorDatas = _connectorDatas.OrderByDescending(p => p.Id).ToList();

                // Fabrication pipes are ordered by their calculated size text, falling back to the
                // pipe diameter text when that is blank; fabrication duct keeps the id order from
                // above.
                if (_revitBIMProElement.Element is FabricationPart fabPart && _revitBIMProElement.MepType == MepType.Pipe)
                {
                    var unit = new UnitFormatter(_revitBIMProElement.Element.Document);
                    var _nominalDiameterString = fabPart.get_Parameter(BuiltInParameter.RBS_CALCULATED_SIZE)?.AsString();

                    if (string.IsNullOrWhiteSpace(_nominalDiameterString))
                    {
                        _nominalDiameterString = fabPart.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM)?.AsString();
                    }

                    _connectorDatas = _connectorDatas.GetOrderedConnectorDatas(_nominalDiameterString);
                }
                else if (_revitBIMProElement.Element is MEPCurve || _revitBIMProElement.Element is FamilyInstance)
                {
                    if (_revitBIMProElement.MepType == MepType.Pipe)
                    {
                        var unit = new UnitFormatter(_revitBIMProElement.Element.Document);
                        var pipeNominalSize = _revitBIMProElement.Element.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM)?.AsString();

                        if (_revitBIMProElement.RevitElementType == RevitElementType.SysQueFamily)
                        {
                            var paramSize = _revitBIMProElement.Element.get_Parameter(ParameterNames.SysNominalSizeId)
                                                               .GetParameterDisplayValue();

                            if (!string.IsNullOrWhiteSpace(paramSize))
                            {
                                pipeNominalSize = paramSize.Trim();
                            }
                        }

                        _connectorDatas = _connectorDatas.GetOrderedConnectorDatas(pipeNominalSize);
                    }
                }

                if (_revitBIMProElement.IsTeeOrWye)
                {
                    string nominalSize = string.Empty;

                    // Only SysQue families read a nominal size here; for every other tee or wye
                    // nominalSize stays empty, so the branch move below is attempted.
                    if (_revitBIMProElement.RevitElementType == RevitElementType.SysQueFamily)
                    {
                        var param = _revitBIMProElement.Element.get_Parameter(ParameterNames.SysNominalSizeId);
                        if (param == null)
                        {
                            param = _revitBIMProElement.Element.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                        }

                        // Reads the size parameter as text when it is stored as a string, and as
                        // the formatted value otherwise.
                        nominalSize = (param.StorageType == StorageType.String) ? param.AsString() : param.AsValueString();

                        if (!string.IsNullOrWhiteSpace(nominalSize))
                        {
                            nominalSize = nominalSize.Trim();
                        }
                    }

                    // Branch connector reordering is done only when there is no nominal size from
                    // a SysQue family.
                    if (string.IsNullOrWhiteSpace(nominalSize))
                    {
						var _branchConnector = _revitBIMProElement.GetTeeOrWyeBranchConnector();

                        if (_branchConnector != null)
                        {
							// The branch is matched on both connector id and owner id, because
							// Revit connector ids are only unique within their owning element.
							var _branch = _connectorDatas.OfType<ConnectorData_Revit>().FirstOrDefault(p => p != null && p.Id == _branchConnector.Id && p.Element.Id == _branchConnector.Owner.Id);

                            if (_branch != null)
                            {
                                _connectorDatas.Remove(_branch);
                                // The branch is moved to the end of the list.
                                _connectorDatas.Add(_branch); // place branch connector last because that's how FP wants them ordered in the database
                            }
                        }
                    }
                }

                // This step runs last, so for aerators and de-aerators it replaces whatever
                // ordering the steps above produced.
                if (_revitBIMProElement.Element is FabricationPart fabricationPart)
                {
	                // Aerators and de-aerators upload a single connector: the one whose first size
	                // matches the number taken from the product size description.
	                if (_revitBIMProElement.FormType == FormType.Aerator || _revitBIMProElement.FormType == FormType.DeAerator)
	                {
		                var allowedConnectorSizes = new List<double>();

		                var productSizeDescription = fabricationPart.ProductSizeDescription;
		                // Reads the first size in the description, fractions included; for example
		                // "4\" x 4\"" gives 4 and "1-1/2\"" gives 1.5.
		                if (tryParseFirstSize(productSizeDescription, out var _size))
		                {
			                // The parsed size is in inches and connector sizes are in feet, hence
			                // /12: 6 in matches a 0.5 ft connector.
			                var _onlyConnectorData = _revitBIMProElement.ConnectorDatas.OfType<ConnectorData_Revit>().FirstOrDefault(p => p != null && p.Sizes.Count > 0 && Math.Abs(_size/12d - p.Sizes.FirstOrDefault()) <= 1e-09);

			                // If the parse works but no connector matches, the list is left empty.
			                _connectorDatas = new List<ConnectorData>();

			                if (_onlyConnectorData != null)
			                {
				                _connectorDatas.Add(_onlyConnectorData);
			                }
		                }
	                }
                }

                // When the size cannot be parsed for an aerator, the ordered list from the earlier
                // steps is returned unchanged.
                return _connectorDatas;
            }

			internal static bool tryParseFirstSize(string text, out double size)
			{
				// text must not be null, because Regex.Match throws on a null input; size stays 0
				// whenever false is returned.
				size = 0d;
				// At the leftmost position where any alternative matches, they are tried in order:
				// a mixed number such as "1-1/2" or "1 1/2", then a plain fraction such as "3/4",
				// then an integer or decimal such as "2.5" or ".5". Text before the first digit is
				// skipped.
				var match = Regex.Match(text, @"(\d+)[\s-]+(\d+)/(\d+)|(\d+)/(\d+)|(\d*\.?\d+)");
				if (!match.Success) return false;

				// Group 1 succeeding means the mixed-number alternative matched: whole part plus
				// numerator over denominator, so "2 3/4" gives 2 + 3 / 4 = 2.75.
				if (match.Groups[1].Success)
				{
					size = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture)
					       + double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) / double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
				}
				else if (match.Groups[4].Success)
				{
					// Double division is used, so a zero denominator such as "1/0" yields infinity
					// rather than an exception.
					size = double.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture) / double.Parse(match.Groups[5].Value, CultureInfo.InvariantCulture);
				}
				else
				{
					// Group 6 is the last alternative, so it is the one that matched here; it
					// needs at least one digit, and text with no digits has already returned
					// false.
					size = double.Parse(match.Groups[6].Value, CultureInfo.InvariantCulture);
				}

				return true;
			}

        #endregion Connector Info

		//----------------------------------------------  Property Setters  -------------------------------------------------
		#region Property Setters

		internal static void SetSize(this FabProObject FabProObject)
            {
                // The size string uses the two class-level delimiters, so changing DelimiterDash
                // or DelimiterX changes every size built afterwards.
                FabProObject.Size = FabProObject.BimProElement.GetSize(DelimiterDash, DelimiterX);
            }
            internal static void SetLength(this FabProObject FabProObject)
            {
                FabProObject.Length = FabProObject.BimProElement.GetLength(0d);
            }

            internal static void SetSpoolName(this FabProObject FabProObject)
            {
                // The spool name is stored in DrawingName, which subcomponents later inherit from
                // this record.
                FabProObject.DrawingName = FabProObject.GetSpoolName(FabProObject.BimProElement);
            }
            internal static void SetDescription(this FabProObject FabProObject)
            {
                FabProObject.Description = FabProObject.BimProElement.GetDescription();
            }
            internal static void SetMaterial(this FabProObject FabProObject)
            {
                FabProObject.MaterialName = FabProObject.BimProElement.GetMaterial();
            }
            internal static void SetServiceName(this FabProObject FabProObject)
            {
                // Records not backed by a Revit element keep whatever service values they already
                // had.
                if (!(FabProObject.BimProElement is BIMProElement_Revit bimproElement_Revit))
                {
	                return;
                }

                FabProObject.ServiceName = GetServiceName(bimproElement_Revit, out var serviceAbbreviation, out var serviceType);
                FabProObject.ServiceAbbreviation = serviceAbbreviation;
                FabProObject.ServiceType = serviceType;

                // Blank service values are stored as null, so they are not sent as empty strings.
                if (string.IsNullOrWhiteSpace(FabProObject.ServiceName))
                {
                    FabProObject.ServiceName = null;
                }

                if (string.IsNullOrWhiteSpace(FabProObject.ServiceAbbreviation))
                {
                    FabProObject.ServiceAbbreviation = null;
                }

                if (string.IsNullOrWhiteSpace(FabProObject.ServiceType))
                {
                    FabProObject.ServiceType = null;
                }
            }
            internal static void SetInsulation(this FabProObject FabProObject)
            {
	            // The same early return applies here: insulation fields stay as they were for
	            // records without a Revit element.
	            if (!(FabProObject.BimProElement is BIMProElement_Revit bimproElement_Revit)) return;

                FabProObject.Insulation = GetInsulation(bimproElement_Revit, out var insulationArea, out var insulationGauge, out var insulationSpecification);
                FabProObject.InsulationArea = insulationArea;
                FabProObject.InsulationGauge = insulationGauge;
                FabProObject.InsulationSpecification = insulationSpecification;

                // The text "Not Set" in any case means no insulation, and is stored as null along
                // with blanks and zero values.
                if (string.IsNullOrWhiteSpace(FabProObject.Insulation) || FabProObject.Insulation.ToLower() == "not set")
                {
                    FabProObject.Insulation = null;
                }

                // Area and gauge are nullable, and 0 is treated as unset, so a real zero never
                // reaches the record; for non-fabrication elements the area is always 0 and so
                // always ends as null.
                if (FabProObject.InsulationArea == null || FabProObject.InsulationArea == 0)
                {
                    FabProObject.InsulationArea = null;
                }

                if (FabProObject.InsulationGauge == null || FabProObject.InsulationGauge == 0)
                {
                    FabProObject.InsulationGauge = null;
                }

                if (string.IsNullOrWhiteSpace(FabProObject.InsulationSpecification))
                {
                    FabProObject.InsulationSpecification = null;
                }
            }
            internal static void SetWeight(this FabProObject FabProObject)
            {
                // Weight is derived from the BimProElement and replaces any weight already on the
                // record.
                FabProObject.Weight = FabProObject.GetWeight(FabProObject.BimProElement);
            }

		#endregion Property Setters

		//------------------------------------------------  Hanger Info  ----------------------------------------------------
		#region Hanger Info

			internal static void GetHanger(ObjectPool<ITraversable> elementPool, Document doc, FabricationConfiguration fabricationConfiguration, FabricationPart fabricationHanger, Dictionary<string, FamilyInstance> attachmentSupports, out Hanger _hanger, out List<HangerCut> _hangerCuts, View3D view3D = null, List<Element> straights = null)
            {
                // Builds a Hanger summary and its cuts for one fabrication hanger. It collects
                // ancillary text, then identity and service fields, then the dimension and
                // attachment display strings, then the size, one rod cut per measured rod length,
                // and, for bearers, one bearer cut.
                var ancillaryNames = new List<string>();
                var ancillaryUsages = fabricationHanger.GetPartAncillaryUsage();

                foreach (var fabricationAncillaryUsage in ancillaryUsages)
                {
                    var expandName = fabricationConfiguration.GetAncillaryName(fabricationAncillaryUsage.AncillaryId);
                    var q = $"{fabricationAncillaryUsage.Quantity}";
                    // Ancillary lengths are formatted as feet and fractional inches for display
                    // only; the raw length is not kept.
                    var l = $"{new Length(fabricationAncillaryUsage.Length, LengthUnits.FractionalFootInches).DisplayValue}";
                    // The format is "Name[qty; length]", for example "Clevis[2; 1' 6\"]"; entries
                    // are joined with ';'.
                    var ancillaryName = $"{expandName}[{q}; {l}]";
                    ancillaryNames.Add(ancillaryName);
                }

                var rodAncillary = string.Empty;

                // The first ancillary whose name contains Strut, Bearer or Trapeze becomes the
                // bearer size text.
                foreach (var ancillaryName in ancillaryNames)
                {
                    if (ancillaryName.IndexOf("Strut", StringComparison.InvariantCultureIgnoreCase) >= 0
                        || ancillaryName.IndexOf("Bearer", StringComparison.InvariantCultureIgnoreCase) >= 0
                        || ancillaryName.IndexOf("Trapeze", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        rodAncillary = ancillaryName;
                        break;
                    }
                }

                // The ';' separator between entries also appears inside each entry between
                // quantity and length, so the joined text cannot be split back on ';' alone.
                var ancillariesString = string.Join(";", ancillaryNames.ToArray());
                var currentService = HangerHelpers.GetCurrentService(fabricationHanger, doc);

                _hanger = new Hanger();

                _hanger.ElementID = fabricationHanger.Id.GetValue_Integer();
                // The rod count comes from the part's rod info and can differ from the number of
                // cuts, since cuts follow the measured rod lengths.
                var rodCount = fabricationHanger.GetRodInfo().RodCount;
                var fabricationPartTypeId = fabricationHanger.GetTypeId();
                // The part type supplies the hanger's description here and is used again below to
                // find the service button that contains it.
                var _fabricationPartType = doc.GetElement(fabricationPartTypeId) as FabricationPartType;
                _hanger.Description = _fabricationPartType.FamilyName;
                _hanger.Mark = fabricationHanger.get_Parameter(BIMPro.FpTagNumber.GUID)?.AsString();
                _hanger.ServiceName = fabricationHanger.ServiceName?.ToString();
                _hanger.Type = "Hanger";
                _hanger.HangerName = fabricationHanger.get_Parameter(BIMPro.FpHangerName.GUID)?.AsString();
                _hanger.RodCount = rodCount.ToString();
                _hanger.Ancillaries = ancillariesString;

                // MaterialName is set only when the hanger is in the element pool; otherwise it
                // stays unset.
                if (elementPool[fabricationHanger] is BIMProElement_Revit fabricationHanger_biMProElement)
                {
                    _hanger.MaterialName = fabricationHanger_biMProElement.GetMaterial();
                }

                // Bottom-of-pipe elevation is computed only when both a 3D view and the straights
                // are passed; otherwise it stays unset, and every cut copies that unset value.
                if (view3D != null && straights != null)
                {
                    var bop = HangerHelpers.GetBottomOfPipeElevation(view3D, fabricationHanger, straights);
                    _hanger.BottomOfPipeElevation = bop == null ? null : new Length((double)bop, LengthUnits.FractionalFootInches).DisplayValue;
                }

                // Hangers outside an assembly get an empty spool name rather than null.
                if (fabricationHanger.AssemblyInstanceId != ElementId.InvalidElementId)
                {
                    var assembly = doc.GetElement(fabricationHanger.AssemblyInstanceId) as AssemblyInstance;
                    _hanger.SpoolName = assembly.AssemblyTypeName;
                }
                else
                {
                    _hanger.SpoolName = String.Empty;
                }

                _hanger.GroupName = FabricationParts.GetFabricationServiceGroupName(currentService, doc);
                _hanger.ServiceColor = fabricationHanger.get_Parameter(BIMPro.FpServiceColorName.GUID)?.AsString();
                _hanger.FabricationNotes = fabricationHanger.Notes;
                _hanger.FabricationComments = fabricationHanger.LookupParameter("Comments")?.AsString();

                var fabricationHangerDimensions = fabricationHanger.GetDimensions();
                var fabricationHangerDimensionData = new List<double>();
                var fabricationHangerDimensionDataDisplay = string.Empty;
                var nextValue = string.Empty;
                // Each dimension adds an entry of the form "Name [ value ];", so a dimension named
                // "Drop" adds "Drop [ <formatted value> ];" and the string ends with ';'.
                foreach (var fabricationDimension in fabricationHangerDimensions)
                {
                    var value = fabricationHanger.GetDimensionValue(fabricationDimension);

                    // Raw values are kept unformatted in the same order as the display entries,
                    // including dimensions whose display value is left empty.
                    fabricationHangerDimensionData.Add(value);

                    // Angle, percent and slope values go through the same foot-inch length
                    // formatter as distances; only Elevation uses fractional inches, and any other
                    // type shows an empty value between the brackets.
                    switch (fabricationDimension.Type)
                    {
                        case FabricationDimensionType.Angle:
                        case FabricationDimensionType.Distance:
                        case FabricationDimensionType.Length:
                        case FabricationDimensionType.Percent:
                            nextValue = new Length(value, LengthUnits.FractionalFootInches).DisplayValue;
                            break;
                        case FabricationDimensionType.Elevation:
                            nextValue = new Length(value, LengthUnits.FractionalInches).DisplayValue;
                            break;
                        case FabricationDimensionType.Slope:
                            nextValue = new Length(value, LengthUnits.FractionalFootInches).DisplayValue;
                            break;
                        default:
                            nextValue = string.Empty;
                            break;
                    }

                    var nextDisplayValue = $"{fabricationDimension.Name} [ {nextValue} ];";

                    fabricationHangerDimensionDataDisplay += nextDisplayValue;
                }

                _hanger.FabricationDimensionDataDisplay = fabricationHangerDimensionDataDisplay;
                _hanger.FabricationDimensionData = fabricationHangerDimensionData;

                var nextAttachmentDisplay = string.Empty;

                // Connectors are visited sorted by id, so attachment entries appear in connector
                // id order, and connectors with no attachment support add nothing.
                foreach (var connector in BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(fabricationHanger, true, false))
                {
                    // Attachment supports are keyed "hangerId-connectorId"; entries are joined
                    // with '|', each as "diameter;rod length;angle".
                    var key = _hanger.ElementID + "-" + connector.Id;
                    if (attachmentSupports.ContainsKey(key))
                    {
                        var support = attachmentSupports[key];

                        // Any of the three values may be null and then shows as an empty field
                        // between the ';' separators, as in "0.5;;45".
                        var diameter = BradeLia.Revit.ElementDistillation.ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(BIMPro.FpAttachmentDiameter, support)?.AsValueString();
                        var rodLength = support?.get_Parameter(BIMPro.FpHangerRodExtensionLength.GUID)?.AsValueString();
                        var angle = support?.get_Parameter(BIMPro.FpAttachmentDescription.GUID)?.AsString();

                        if (string.IsNullOrEmpty(nextAttachmentDisplay))
                        {
                            nextAttachmentDisplay += $"{diameter};{rodLength};{angle}";
                        }
                        else
                        {
                            nextAttachmentDisplay += $"|{diameter};{rodLength};{angle}";
                        }
                    }
                }
                _hanger.AttachmentsDataDisplay = nextAttachmentDisplay;

                var hostedInfo = fabricationHanger.GetHostedInfo();
                var hostId = hostedInfo.HostId;
                var host = doc.GetElement(hostId);

                _hangerCuts = new List<HangerCut>();
				// If the hanger is not in the pool, the cut list is returned empty and no size is
				// set.
				if (!(elementPool[fabricationHanger] is BIMProElement_Revit _revitBIMProElement)) return;

				// Bearers first get one bearer cut from the strut, bearer or trapeze ancillary
				// text; the rod cuts built below are then added after it, so a bearer can carry
				// both kinds.
				if (_revitBIMProElement.FormType == FormType.HangerBearer)
                {
                    try
                    {
                        setHangerSize_Bearer(_hanger, _hangerCuts, rodAncillary, hostedInfo);
                    }
                    catch (Exception ex)
                    {
                        // setHangerSize_Bearer adds its cut only as its last step, so a failure
                        // leaves no bearer cut and the size falls back to the diameter dimension.
                        setHangerSize_NonBearer(fabricationHanger, _hanger);
                    }
                }
                else
                {
                    setHangerSize_NonBearer(fabricationHanger, _hanger);
                }

                // Service buttons are fetched once for the hanger's current service and reused by
                // both the loop and the fallback below.
                var allServiceButtons = FabPartUtils.GetServiceButtons(currentService);

                // Rod cuts are collected apart from _hangerCuts so that the fallback below can
                // tell whether any rod cuts were made; a bearer cut does not count.
                var cuts = new List<HangerCut>();

                // Only the first hanging-rod ancillary with a rod size is used; the break after it
                // stops any later rods from adding cuts.
                foreach (var hangRodAncillary in ancillaryUsages)
                {
                    if (hangRodAncillary.Type != Autodesk.Revit.DB.Fabrication.FabricationAncillaryType.HangingRod) continue;

                    // RodSize is written even when it comes back blank, and a later rod ancillary
                    // with a size overwrites it.
                    _hanger.RodSize = HangerHelpers.GetRodSize(hangRodAncillary);

                    if (string.IsNullOrWhiteSpace(_hanger.RodSize)) continue;

                    // One cut is made for each measured rod length, not for each unit of the
                    // ancillary's quantity.
                    var rodLengths = HangerHelpers.GetRodLengthsByGeometry(fabricationHanger, attachmentSupports);

                    // Rod lengths measured from geometry are preferred; lengths from dimensions
                    // are used only when geometry gives none.
                    if (rodLengths.Count == 0)
                    {
                        rodLengths = HangerHelpers.GetRodLengthsByDimensions(fabricationHanger, attachmentSupports);
                    }

                    var hangerRodIndex = 0;

                    // The cut type comes from the name of the service button that holds this part
                    // type; with no such button, no cuts are made.
                    var serviceButton = allServiceButtons.FirstOrDefault(p => p != null && p.ContainsFabricationPartType(_fabricationPartType));

                    if (serviceButton != null)
                    {
                        // betterName is always one of "Strap", "Gripple", "Wedgy" or "Rod", which
                        // are the four cases createHangerCut handles.
                        var betterName = reportBetterName(serviceButton);

                        foreach (var rodLength in rodLengths)
                        {
                            var hangerCut_Revit = createHangerCut(_hanger, rodLength, betterName, hangerRodIndex);

                            if (hangerCut_Revit != null)
                            {
                                cuts.Add(hangerCut_Revit);
                                // The index advances only for cuts that were created, so cut
                                // indexes stay consecutive.
                                hangerRodIndex++;
                            }
                        }
                    }

                    break;
                }
                

                // With no cuts from the ancillaries, cuts are built again with a rod size read
                // from the hanger itself.
                if (cuts.Count == 0)
                {
                    // This fallback runs when no rod ancillary had a size, no service button
                    // contains the part type, or neither geometry nor dimensions gave any rod
                    // lengths.
                    var rodLengths = HangerHelpers.GetRodLengthsByGeometry(fabricationHanger, attachmentSupports);

                    if (rodLengths.Count == 0)
                    {
                        rodLengths = HangerHelpers.GetRodLengthsByDimensions(fabricationHanger, attachmentSupports);
                    }

                    // The rod size read from the hanger itself, in fractional inches, replaces
                    // whatever RodSize the loop above left.
                    var rodSizeLength = HangerHelpers.GetRodSizeValue(fabricationHanger, LengthUnits.FractionalInches);

                    _hanger.RodSize = rodSizeLength.DisplayValue;

                    var serviceButton = allServiceButtons.FirstOrDefault(p => p != null && p.ContainsFabricationPartType(_fabricationPartType));

                    if (serviceButton != null)
                    {
	                    var betterName = reportBetterName(serviceButton);

	                    var hangerRodIndex = 0;

	                    foreach (var rodLength in rodLengths)
	                    {
		                    var hangerCut_Revit = createHangerCut(_hanger, rodLength, betterName, hangerRodIndex);

		                    if (hangerCut_Revit != null)
		                    {
			                    cuts.Add(hangerCut_Revit);
			                    hangerRodIndex++;
		                    }
	                    }
                    }
                }

                // Rod cuts are added after any bearer cut already in the list, and their indexes
                // restart at 0 separately from the bearer cut's index 0.
                _hangerCuts.AddRange(cuts);
            }

            /// <summary>
            /// Adds a single bearer cut at index 0 and sets the hanger size from the bearer length;
            /// any exception from the hosted info goes back to GetHanger, which then falls back to
            /// setHangerSize_NonBearer.
            /// </summary>
            private static void setHangerSize_Bearer(Hanger _hanger, List<HangerCut> _hangerCuts, string _bearerSizeString, FabricationHostedInfo _fabricationHostedInfo)
            {
                // The bearer length comes from the hosted info's bearer centerline; the cut's
                // Length is stored as that raw number.
                var length = _fabricationHostedInfo.GetBearerCenterline().Length;

                var hangerCut_Revit = new HangerBearer(_hanger, 0);
                hangerCut_Revit.Length = length.ToString();

                // The hanger's Size takes the bearer length, while the cut's Size below takes the
                // whole ancillary entry text in its "Name[qty; length]" form.
                _hanger.Size = new Length(length, LengthUnits.FractionalInches).DisplayValue;
                hangerCut_Revit.Size = _bearerSizeString;
                // This copies the elevation set earlier in GetHanger, so the elevation step there
                // must run before this method.
                hangerCut_Revit.BottomOfPipeElevation = _hanger.BottomOfPipeElevation;

                _hangerCuts.Add(hangerCut_Revit);
            }
            private static void setHangerSize_NonBearer(FabricationPart fabricationHanger, Hanger _hanger)
            {
                // The first dimension whose name contains "diameter" in any letter case is used;
                // with none, the hanger's Size is left unset.
                var dimension = fabricationHanger.GetDimensions().FirstOrDefault(p => p.Name.ToLower().Contains("diameter"));
                if (dimension != null)
                {
                    var feetValue = fabricationHanger.GetDimensionValue(dimension);
                    // Fabrication dimension values are in feet; for example 0.25 ft × 12 = 3 in.
                    var inValue = (feetValue * 12);
                    _hanger.Size = new Length(inValue, LengthUnits.FractionalInches).DisplayValue;
                }
            }

            internal static string reportBetterName(FabricationServiceButton fabricationServiceButton)
            {
                // Names are matched in order, Strap, then Gripple, then Wedgy, and the check is
                // case-sensitive; anything else counts as Rod.
                if (fabricationServiceButton.Name.Contains("Strap"))
                {
                    // A button named "Strap Gripple" reports "Strap", since Strap is tested first.
                    return "Strap";
                }
                else if (fabricationServiceButton.Name.Contains("Gripple"))
                {
                    return "Gripple";
                }
                else if (fabricationServiceButton.Name.Contains("Wedgy"))
                {
                    return "Wedgy";
                }
                else
                {
                    return "Rod";
                }
            }

        #endregion Hanger Info

		//-----------------------------------------------  Joint Info  ------------------------------------------------------
		#region Joint Info

			internal static void SetJointConnector(this FabProObject_Revit fabproObject, ObjectPool<ITraversable> elementPool)
            {
                // Picks the connector that stands for a joint record. It tries a direct connection
                // between this element's connectors and the other joint element's, then a
                // connection through an element up to three steps away, and then the first
                // connector of either side.
                if (fabproObject.ObjectType != ObjectType.Joint)
                {
	                return;
                }


				// "Primary" in these local names means this record's own element and "secondary"
				// means the other joint element, whichever of JointPrimaryElement and
				// JointSecondaryElement each one is.
				var _connectorDatas_primary = fabproObject.BimProElement.ConnectorDatas.OfType<ConnectorData_Revit>().ToList();

                List<ConnectorData_Revit> _connectorDatas_secondary = null;

                // If this element equals neither joint element, the else branch takes the primary
                // joint element as the other side.
                if (fabproObject.BimProElement.Equals(fabproObject.JointPrimaryElement))
                {
                    _connectorDatas_secondary = fabproObject.JointSecondaryElement.ConnectorDatas.OfType<ConnectorData_Revit>().ToList();
                }
                else
                {
                    _connectorDatas_secondary = fabproObject.JointPrimaryElement.ConnectorDatas.OfType<ConnectorData_Revit>().ToList();
                }

                foreach (var _connector_primary in _connectorDatas_primary)
                {
                    if (_connector_primary.ConnectedConnector != null)
                    {
                        foreach (var _connector_secondary in _connectorDatas_secondary)
                        {
                            if (_connector_secondary.ConnectedConnector != null && _connector_primary.ConnectedConnector.Equals(_connector_secondary))
                            {
                                // When both sides are fittings the secondary connector wins,
                                // because it is assigned last and breaks out; the primary
                                // connector is kept only when the secondary element is a straight.
                                if (fabproObject.JointPrimaryElement.FormType != FormType.Straight)
                                {
                                    fabproObject.JointConnector = _connector_primary;
                                }

                                if (fabproObject.JointSecondaryElement.FormType != FormType.Straight)
                                {
                                    fabproObject.JointConnector = _connector_secondary;
                                    break;
                                }

                                // When the secondary is a straight, the primary connector is used
                                // whether or not the primary is a straight too.
                                fabproObject.JointConnector = _connector_primary;
                                break;
                            }
                        }

                        // The search stops at the first primary connector that found a match, so
                        // the order of the connector lists decides between several matches.
                        if (fabproObject.JointConnector != null)
                        {
                            break;
                        }
                    }
                }

                // Reached only when no connector pair matched; when primary and secondary are the
                // same element, the joint falls back to that element's first connector.
                if (fabproObject.JointConnector == null && fabproObject.JointPrimaryElement.Equals(fabproObject.JointSecondaryElement))
                {
                    fabproObject.JointConnector = _connectorDatas_primary.FirstOrDefault();
                }

                if (fabproObject.JointConnector == null && fabproObject.JointPrimaryElement.Equals(fabproObject.JointSecondaryElement))
                {
                    fabproObject.JointConnector = _connectorDatas_secondary.FirstOrDefault();
                }

                if (fabproObject.JointConnector == null)
                {
                    BIMProElement_Revit otherBIMProElement = null;
                    if (fabproObject.BimProElement.Equals(fabproObject.JointPrimaryElement))
                    {
                        otherBIMProElement = fabproObject.JointSecondaryElement;
                    }
                    else
                    {
                        otherBIMProElement = fabproObject.JointPrimaryElement;
                    }

                    // This element and the other side are passed as the two ends of the walk.
                    var elements = new List<ITraversable>() { fabproObject.BimProElement, otherBIMProElement };

                    // Fallback for joints whose two elements are not directly connected: walk up
                    // to 3 steps between the two ends and look for a connector shared with the
                    // element in between.
                    var between = Traversal.GetElementsBetweenEnds(elements, 3, false, ElementId.InvalidElementId.ToString(), new List<ConnectorData>()).OfType<BIMProElement_Revit>();
                    var nBetween = between.Select(p => p.Element).ToList();

                    Element betweenElement = null;

                    // Index 1 is taken as the element between the two ends, so the walk must
                    // return at least two elements; with one or none, no in-between element is
                    // used.
                    if (nBetween.Count > 1)
                    {
                        betweenElement = nBetween[1];
                    }

                    if (betweenElement != null)
                    {
						// The between element must be in the pool to supply connector data;
						// otherwise this search is skipped and the first-connector fallback below
						// applies.
						var betweenBIMProElement = elementPool[betweenElement] as BIMProElement_Revit;

						if (betweenBIMProElement != null)
						{
							foreach (var _connector_primary in _connectorDatas_primary)
							{
								foreach (ConnectorData_Revit _connector_secondary in betweenBIMProElement.ConnectorDatas)
								{
									// Here the physical connection is tested with IsConnectedTo on
									// the Revit connectors, unlike the ConnectedConnector
									// comparison used for direct matches.
									if (_connector_primary.Connector.IsConnectedTo(_connector_secondary.Connector))
									{
										// The same choice rule as the direct match applies, except
										// that the secondary connector chosen belongs to the
										// element in between, not to the other joint element.
										if (fabproObject.JointPrimaryElement.FormType != FormType.Straight)
										{
											fabproObject.JointConnector = _connector_primary;
										}

										if (fabproObject.JointSecondaryElement.FormType != FormType.Straight)
										{
											fabproObject.JointConnector = _connector_secondary;
											break;
										}

										fabproObject.JointConnector = _connector_primary;
										break;
									}
								}

								if (fabproObject.JointConnector != null)
								{
									break;
								}
							}
						}
                    }

                    // Last resort so a joint still gets a connector: the first connector of this
                    // element, then of the other side.
                    if (fabproObject.JointConnector == null)
                    {
                        fabproObject.JointConnector = _connectorDatas_primary.FirstOrDefault();
                    }

                    if (fabproObject.JointConnector == null)
                    {
                        fabproObject.JointConnector = _connectorDatas_secondary.FirstOrDefault();
                    }
                }
            }
            /// <summary>
            /// Finds the connector on the far side of the joint connector's connection, limited to
            /// this joint's own elements, and stores it as JointAlternateConnector.
            /// </summary>
            internal static void SetJointAlternateConnector(this FabProObject_Revit fabproObject, ObjectPool<ITraversable> elementPool)
            {
                if (fabproObject.ObjectType != ObjectType.Joint)
                {
	                return;
                }

                // The alternate connector is derived from the joint connector, so the joint
                // connector must be resolved first.
                if (fabproObject.JointConnector == null)
                {
                    fabproObject.SetJointConnector(elementPool);
                }

                if (fabproObject.JointConnector == null)
                {
	                return;
                }

                // A connector's AllRefs includes references back to the joint connector's own
                // owner; those are skipped so the alternate connector comes from the other side.
                foreach (Connector connectionRef in fabproObject.JointConnector.Connector.AllRefs)
                {
	                // JointConnector.Owner.Id is compared as text, so the Revit element id is
	                // turned into a string first.
	                if (connectionRef.Owner.Id.ToString() == fabproObject.JointConnector.Owner.Id) continue;

	                // Only references owned by this element or by one of the joint's two elements
	                // count; connections to anything else are ignored.
	                if (!(connectionRef.Owner.Id == fabproObject.BimProElement.Element.Id
	                      || connectionRef.Owner.Id == fabproObject.JointPrimaryElement?.Element.Id
	                      || connectionRef.Owner.Id == fabproObject.JointSecondaryElement?.Element.Id)) continue;

	                if (!(elementPool[connectionRef.Owner] is BIMProElement_Revit _connector_element)) continue;

	                // Only the first qualifying reference is used; when none qualifies,
	                // JointAlternateConnector keeps its previous value.
	                fabproObject.JointAlternateConnector = ConnectorData_Revit.Create(elementPool, _connector_element, connectionRef);
	                break;
                }
            }

            /// <summary>
            /// Passes the Revit elements wrapped by the traversables on to the overload below.
            /// </summary>
            internal static void SetJointDataElements(List<FabProObject_Revit> joints, IEnumerable<ITraversable_Revit> elements)
            {
                SetJointDataElements(joints, elements.Select(a => a.Element));
            }
            /// <summary>
            /// Gives each joint a JointDataElement that no other joint uses. Joints are processed
            /// in list order, so earlier joints get first pick of their own element, and the list
            /// passed in may lose joints.
            /// </summary>
            internal static void SetJointDataElements(List<FabProObject_Revit> joints, IEnumerable<Element> elements)
            {
                // Each element can carry the data for only one joint; this set holds the ids
                // already taken so two joints never write to the same element.
                var _setJointIds = new HashSet<ElementId>();
                var _missedJoints = new List<FabProObject_Revit>();

                foreach (var joint in joints)
                {
                    var _dataElement = joint.BimProElement;

                    // Tries this joint's own element first, then its primary, then its secondary,
                    // taking the first one not yet claimed.
                    if (_setJointIds.Contains(_dataElement.Element.Id))
                    {
                        _dataElement = joint.JointPrimaryElement;
                    }

                    if (_setJointIds.Contains(_dataElement.Element.Id))
                    {
                        _dataElement = joint.JointSecondaryElement;
                    }

                    // All three candidates are taken; the joint is held back and a swap is tried
                    // with another joint below.
                    if (_setJointIds.Contains(_dataElement.Element.Id))
                    {
                        _missedJoints.Add(joint);
                        continue;
                    }

                    // Claiming the element here is what pushes later joints that share it on to
                    // their primary or secondary element.
                    joint.JointDataElement = _dataElement;

                    if (!_setJointIds.Contains(_dataElement.Element.Id))
                    {
                        _setJointIds.Add(_dataElement.Element.Id);
                    }
                }

                // Missed joints that have no data element yet are retried here.
                foreach (var _missedJoint in _missedJoints.Where(p => p.JointDataElement == null))
                {
                    // Swap: the joint that holds this joint's element gives it up and moves to a
                    // free element of its own; this joint takes the freed element.
                    var _j1 = joints.FirstOrDefault(p => p.JointDataElement != null && p.JointDataElement.Element.Id == _missedJoint.BimProElement.Element.Id);

                    // Example: J1 (own E1, secondary E3) takes E1, J2 takes E2, and J3 (own E1,
                    // primary E2, secondary E1) is missed. J1 is found holding E1; its own and
                    // primary candidates are taken but E3 is free, so J1 moves to E3 and J3 takes
                    // E1.
                    if (_j1 != null)
                    {
                        var _j1_bimProE = _j1.BimProElement;

                        if (_setJointIds.Contains(_j1_bimProE.Element.Id))
                        {
                            _j1_bimProE = _j1.JointPrimaryElement;
                        }

                        if (_setJointIds.Contains(_j1_bimProE.Element.Id))
                        {
                            _j1_bimProE = _j1.JointSecondaryElement;
                        }

                        if (!_setJointIds.Contains(_j1_bimProE.Element.Id))
                        {
                            _missedJoint.JointDataElement = _j1.JointDataElement;
                            _j1.JointDataElement = _j1_bimProE;
                            _setJointIds.Add(_j1_bimProE.Element.Id);
                            continue;
                        }
                    }

                    // This tries the same swap with the joint that holds this joint's primary
                    // element.
                    var _j2 = joints.FirstOrDefault(p => p.JointDataElement != null && p.JointDataElement.Element.Id == _missedJoint.JointPrimaryElement.Element.Id);

                    if (_j2 != null)
                    {
	                    var _j2_bimProE = _j2.BimProElement;

                        if (_setJointIds.Contains(_j2_bimProE.Element.Id))
                        {
                            _j2_bimProE = _j2.JointPrimaryElement;
                        }

                        if (_setJointIds.Contains(_j2_bimProE.Element.Id))
                        {
                            _j2_bimProE = _j2.JointSecondaryElement;
                        }

                        if (!_setJointIds.Contains(_j2_bimProE.Element.Id))
                        {
                            _missedJoint.JointDataElement = _j2.JointDataElement;
                            _j2.JointDataElement = _j2_bimProE;
                            _setJointIds.Add(_j2_bimProE.Element.Id);
                            continue;
                        }
                    }

                    // This tries the same swap with the joint that holds this joint's secondary
                    // element, as a last option before removal.
                    var _j3 = joints.FirstOrDefault(p => p.JointDataElement != null && p.JointDataElement.Element.Id == _missedJoint.JointSecondaryElement.Element.Id);

                    if (_j3 != null)
                    {
                        var _j3_bimProE = _j3.BimProElement;

                        if (_setJointIds.Contains(_j3_bimProE.Element.Id))
                        {
                            _j3_bimProE = _j3.JointPrimaryElement;
                        }

                        if (_setJointIds.Contains(_j3_bimProE.Element.Id))
                        {
                            _j3_bimProE = _j3.JointSecondaryElement;
                        }

                        if (!_setJointIds.Contains(_j3_bimProE.Element.Id))
                        {
                            _missedJoint.JointDataElement = _j3.JointDataElement;
                            _j3.JointDataElement = _j3_bimProE;
                            _setJointIds.Add(_j3_bimProE.Element.Id);
                            continue;
                        }
                    }

                    // No swap freed an element; the joint is removed from the caller's list, so
                    // the list passed in is changed.
                    Log.Instance.Info($"Failed to set Data Element: {_missedJoint.BimProElement.Element.Id},{_missedJoint.JointPrimaryElement.Element.Id},{_missedJoint.JointSecondaryElement.Element.Id}");
                    joints.Remove(_missedJoint);
                }
            }

            /// <summary>
            /// Chooses the joint's description by element kind, falling back step by step until
            /// something non-blank is found, and writes it to Description.
            /// </summary>
            internal static void SetJointDescription(this FabProObject_Revit fabproObject)
            {
                if (fabproObject.ObjectType != ObjectType.Joint)
                {
	                return;
                }

                string _jointDescription = string.Empty;

                // Couplings, olets/taps and weld lugs describe the joint themselves, so their own
                // description is used before any connector names.
                if (fabproObject.BimProElement.IsCoupling || fabproObject.BimProElement.IsOLetOrTap || fabproObject.BimProElement.FormType == FormType.WeldLug)
                {
                    _jointDescription = fabproObject.BimProElement.GetDescription();
                }
                else if (fabproObject.BimProElement.Element is FabricationPart)
                {
                    // JointConnector must be set before this is called, since its owner's document
                    // is read without a null check.
                    var _fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(fabproObject.JointConnector.Connector.Owner.Document);

                    // Fabrication parts that are joints themselves use their own description;
                    // others try the joint connector's name, then the alternate connector's name.
                    if (fabproObject.BimProElement.IsJoint)
                    {
                        _jointDescription = fabproObject.BimProElement.GetDescription();
                    }

                    if (string.IsNullOrWhiteSpace(_jointDescription))
                    {
                        _jointDescription = GetConnectorName(_fabricationConfiguration, fabproObject.JointConnector?.Connector);
                    }

                    if (string.IsNullOrWhiteSpace(_jointDescription))
                    {
                        _jointDescription = GetConnectorName(_fabricationConfiguration, fabproObject.JointAlternateConnector?.Connector);
                    }

                    // "None" is the placeholder returned by GetConnectorName for connectors with
                    // no fabrication index; it is treated like a blank name.
                    if (string.IsNullOrWhiteSpace(_jointDescription) || _jointDescription == "None")
                    {
                        _jointDescription = fabproObject.BimProElement.GetDescription();
                    }
                }
                else if (fabproObject.BimProElement.Element is FamilyInstance)
                {
                    // SysQue family joints take a dimension fragment from the family name before
                    // falling back to the element's own description.
                    if (fabproObject.BimProElement.RevitElementType == RevitElementType.SysQueFamily)
                    {
                        _jointDescription = getSysqueJointDescription(fabproObject);
                    }

                    if (string.IsNullOrWhiteSpace(_jointDescription))
                    {
                        _jointDescription = fabproObject.BimProElement.GetDescription();
                    }
                }
                else if (fabproObject.BimProElement.Element is MEPCurve)
                {
                    _jointDescription = fabproObject.BimProElement.GetDescription();
                }

                // Final fallback so the description is never blank: the form type's description.
                if (string.IsNullOrWhiteSpace(_jointDescription) || _jointDescription == "None")
                {
                    _jointDescription = fabproObject.BimProElement.FormType.GetDescription();
                }

                fabproObject.Description = _jointDescription;
            }

            /// <summary>
            /// Returns an empty string on any failure or when neither joint connector belongs to
            /// this element; SetJointDescription treats that as blank and uses the element
            /// description instead.
            /// </summary>
            private static string getSysqueJointDescription(FabProObject_Revit fabproObject)
            {
                var _jointDescription = string.Empty;

                try
                {
                    var bimProE = fabproObject.BimProElement;

                    ConnectorData_Revit _connector = null;

                    // Only a connector owned by this joint's own element can index into its
                    // family-name dimensions.
                    if (fabproObject.JointConnector != null && fabproObject.JointConnector.Owner.Id == bimProE.Id)
                    {
                        _connector = fabproObject.JointConnector;
                    }
                    else if (fabproObject.JointAlternateConnector != null && fabproObject.JointAlternateConnector.Owner.Id == bimProE.Id)
                    {
                        _connector = fabproObject.JointAlternateConnector;
                    }

                    if (_connector != null)
                    {
                        // Only the dimension part of the parsed family name is used here; the
                        // other parsed parts are ignored.
                        Data.BuildingDataExtensions.ParseBuildingDataFamilyName(bimProE.ElementData, out var _fab, out var _comp, out var _param1, out var _param2, out var _dims);
                        // Family-name dimensions look like "AxB"; with more than one part, the
                        // part for this joint's connector is chosen by its index, otherwise the
                        // whole string is used.
                        var _dimParts = !string.IsNullOrWhiteSpace(_dims) ? _dims.Split('x').ToList() : new List<string>();
                        // For dimensions "4x2" the parts are "4" and "2" and the connector index
                        // selects one; a single part such as "4" is used whole. The split is on
                        // lowercase 'x' only, so "4X2" stays one part.
                        _jointDescription = _dimParts.Count > 1 ? FabProObject.ExtractJointDescriptionByConnectorIndex(bimProE, _connector.Id, _dimParts) : _dims;
                    }
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }

                return _jointDescription;
            }

            internal static void SetJointMaterial(this FabProObject_Revit fabproObject)
            {
                if (fabproObject.ObjectType != ObjectType.Joint)
                {
	                return;
                }

                // SetMaterial runs first and overwrites any existing MaterialName; the primary and
                // then the secondary joint element are asked only while the name is still blank.
                fabproObject.SetMaterial();

                if (string.IsNullOrWhiteSpace(fabproObject.MaterialName))
                {
                    fabproObject.MaterialName = fabproObject.JointPrimaryElement.GetMaterial();
                }

                if (string.IsNullOrWhiteSpace(fabproObject.MaterialName))
                {
                    fabproObject.MaterialName = fabproObject.JointSecondaryElement.GetMaterial();
                }
            }
            internal static void SetJointSize(this FabProObject_Revit fabproObject)
            {
                if (fabproObject.ObjectType != ObjectType.Joint)
                {
	                return;
                }

                var _jointSize = string.Empty;

                // Only the Revit connector is used for sizing, so JointConnector must be set
                // before this method is called.
                var _connector = fabproObject?.JointConnector?.Connector;

                if (_connector == null)
                {
                    // With no connector the size is a formatted zero instead of blank.
                    fabproObject.Size = MeasurementExtentions.GetFormattedValue<Length, LengthUnits>(0, LengthUnits.FractionalInches);
                    return;
                }

                if (fabproObject.BimProElement.IsOLetOrTap)
                {
                    // For olets and taps the joint size comes from the smallest connector by area,
                    // the branch, rather than from the joint connector.
                    _connector = fabproObject.BimProElement.ConnectorDatas.OfType<ConnectorData_Revit>().OrderBy(p => p.Area).FirstOrDefault()?.Connector;

                    if (_connector.Shape == ConnectorProfileType.Round)
                    {
                        // Connector radius is in feet; for example, a radius of 0.0625 ft gives
                        // 0.0625 × 2 × 12 = 1.5 in.
                        _jointSize = new Length(_connector.Radius * 2.0 * 12.0, LengthUnits.FractionalInches).DisplayValue;
                    }
                    else if (_connector.Shape == ConnectorProfileType.Rectangular || _connector.Shape == ConnectorProfileType.Oval)
                    {
                        var _dimList = new List<double>() { };
                        _dimList.Add(_connector.Width);
                        _dimList.Add(_connector.Height);
                        // Larger dimension first, so a 0.5 by 1 ft rectangle reads "12x6" in
                        // inches whichever way round the connector reports it.
                        _dimList = _dimList.OrderByDescending(p => p).ToList();
                        _jointSize = string.Join(DelimiterX, _dimList.Select(p => new Length(p * 12d, LengthUnits.FractionalInches).DisplayValue));
                    }
                }
                else
                {
                    // Other joints are sized from the joint connector itself, with the same round
                    // and rectangular or oval rules as olets and taps.
                    if (_connector.Shape == ConnectorProfileType.Round)
                    {
                        _jointSize = new Length(_connector.Radius * 2.0 * 12.0, LengthUnits.FractionalInches).DisplayValue;
                    }
                    else if (_connector.Shape == ConnectorProfileType.Rectangular || _connector.Shape == ConnectorProfileType.Oval)
                    {
                        var _dimList = new List<double>() { };
                        _dimList.Add(_connector.Width);
                        _dimList.Add(_connector.Height);
                        _dimList = _dimList.OrderByDescending(p => p).ToList();
                        _jointSize = string.Join(DelimiterX, _dimList.Select(p => new Length(p * 12d, LengthUnits.FractionalInches).DisplayValue));
                    }
                }

                // A connector shape other than round, rectangular or oval writes an empty string,
                // unlike the formatted zero written when there is no connector at all.
                fabproObject.Size = _jointSize;
            }

        #endregion Joint Info
    }
}
