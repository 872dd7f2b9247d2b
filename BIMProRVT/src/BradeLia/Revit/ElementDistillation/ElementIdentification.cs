using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Elements;
using BradeLia.Common.Enumerations;
using static BradeLia.Data.KeyDefs;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using ObroLix.DrawingAndProductivity;
using ObroLix.DrawingAndProductivity.DataModel;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Application;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;

namespace BradeLia.Revit.ElementDistillation
{
	public static class ElementIdentification
	{
		// Extension method that takes in an Autodesk.Revit.DB.Element and returns its RevitElementType,
		// as defined by the RevitElementType class in the Common/Enumerations folder. This method retrieves the
		// element's family, type, and category, and then retrieves important Sys.Que and Vic parameter values.
		// Using all the retrieved information, this method uses the GetRevitElementType method in the
		// BIMProElement class to convert the Revit information into a BIM-Pro Revit Element Type.
		internal static RevitElementType GetRevitElementType(this Element element)
		{
			// Keys are either shared-parameter GUID strings or built-in parameter names. The same
			// keys must be used by the element type lookup that reads them.
			Dictionary<string, string> customParams = new Dictionary<string, string>();

			Parameter copyrightParam = element.get_Parameter(SysQue.SysCopyright.GUID);
			if (copyrightParam != null)
			{
				customParams.Add(SysQue.SysCopyright.GUID.ToString(), copyrightParam.AsString());
			}
			Parameter descriptionBomParam = element.get_Parameter(Quaretix.VicDescriptionBom.GUID);
			if (descriptionBomParam != null)
			{
				customParams.Add(Quaretix.VicDescriptionBom.GUID.ToString(), descriptionBomParam.AsString());
			}
			// An element without a category, or with an invalid one, gives an empty category name
			// rather than an enum name.
			String catName = element == null || element.Category == null || element.Category.Id == ElementId.InvalidElementId
				|| element.Category.Id.GetValue_Integer() == ((long)BuiltInCategory.INVALID) ? String.Empty : ((BuiltInCategory)element.Category.Id.GetValue_Integer()).ToString();

			ElementType type = element.Document.GetElement(element.GetTypeId()) as ElementType;
			if (type != null)
			{
				Parameter manufacturerParam = type.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER);
				if (manufacturerParam != null)
				{
					customParams.Add(BuiltInParameter.ALL_MODEL_MANUFACTURER.ToString(), manufacturerParam.AsString());
				}
				Parameter modelParam = type.get_Parameter(BuiltInParameter.ALL_MODEL_MODEL);
				if (modelParam != null)
				{
					customParams.Add(BuiltInParameter.ALL_MODEL_MODEL.ToString(), modelParam.AsString());
				}
				// Looking a parameter up by name is case-sensitive, so the text must match the
				// shared parameter name exactly.
				Parameter versionParam = type.LookupParameter("Vic_Version"); // From Vic_Parameters shared parameter file; is a case sensitive parameter name
				if (versionParam != null)
				{
					customParams.Add("Vic_Version", versionParam.AsString());
				}
				Parameter productDataUrlParam = type.LookupParameter("Product data url"); // From Vic_Parameters shared parameter file; is a case sensitive parameter name
				if (productDataUrlParam != null)
				{
					customParams.Add("Product data url", productDataUrlParam.AsString());
				}
				Guid vicCodePlumbingGUID = new Guid("fdd52cc7-b368-4e20-a982-efa3d89f7c4d");
				Parameter codeTypeParam = type.get_Parameter(vicCodePlumbingGUID); // From Vic_Parameters shared parameter file
				if (codeTypeParam != null)
				{
					customParams.Add(vicCodePlumbingGUID.ToString(), codeTypeParam.AsString());
				}
				Guid vicRatingsWPRGUID = new Guid("078a2655-8c23-4c00-82fa-60299de3a350");
				Parameter vicRatingsWPRParam = type.get_Parameter(vicRatingsWPRGUID);
				if (vicRatingsWPRParam != null)
				{
					customParams.Add(vicRatingsWPRGUID.ToString(), vicRatingsWPRParam.AsString());
				}
			}

			// Family and type names are null when the element has no element type, and the lookup
			// must accept that.
			return BIMProElement.GetRevitElementType(type?.FamilyName, type?.Name, catName, customParams);
		}

		// Extension method that takes in an Autodesk.Revit.DB.Element, the element's RevitElementType (as defined by the RevitElementType
		// class in the Common/Enumerations folder), and an optional bool parameter that defines if the user-defined form type overrides
		// should be skipped. Utilizing the element information provided, this method creates a Class Definition object and checks for any
		// user-defined Form Type overrides. After the form type overrides were checked and in the case where no user overrides exist
		// or the ignoreFormTypeOverride bool is true, the method goes on to carry out the remainder of its processes, described below.
		// Using the class information and element provided, this method characterizes the element's Form (as defined by BIM-Pro's FormType
		// class in the Common/Enumerations folder) by comparing its Revit information against various cases. This may involve extracting
		// additional element information such as family, type, category, mesh vertices, solid faces, connector count, connector type,
		// connector shape, etc...
		internal static FormType GetFormType(this Element element, RevitElementType revitElementType, Boolean _ignoreFormTypeOverride = false)
		{
			// The settings are loaded anew on every call, so form type override edits take effect
			// without a restart. This is paid once per element, which matters when whole models
			// are classified.
			FormTypeMapperSettings settings = new SettingsXML<FormTypeMapperSettings>(RevitRunTime.SettingsFileLocation_YearAgnostic, null, null, true).XMLSettings;

			FormType form = FormType.None;
			try
			{
				List<Connector> connectors = element.GetConnectorsSortedById(true,false);
				ElementType type = element.Document.GetElement(element.GetTypeId()) as ElementType;
				BuiltInCategory builtInCategory = (element == null || element.Category == null || element.Category.Id == ElementId.InvalidElementId
					|| element.Category.Id.GetValue_Integer() == -1 ? BuiltInCategory.INVALID : ((BuiltInCategory)(long)(element.Category.Id.GetValue_Integer())));
				Int32 itemCustomId = 0;
				FabricationPart fabPart = element as FabricationPart;
				if (fabPart != null)
				{
					itemCustomId = fabPart.ItemCustomId;
				}
				string familyName = type == null ? string.Empty : type.FamilyName;
				string typeName = type == null ? string.Empty : type.Name;

				// -1 stands for a part type that does not apply. It is used when the element is
				// not a family instance with a mechanical fitting model, and it is still passed on
				// as text to the lookup below.
				PartType partType = element is FamilyInstance famInst && famInst.MEPModel is MechanicalFitting mechFitting ? mechFitting.PartType : (PartType)(-1);

				// check for form type override
				if (!_ignoreFormTypeOverride)
				{
					var formDef = new FormTypeMapperDefinition(familyName, typeName,
						Category.GetCategory(element.Document, builtInCategory)?.Name, itemCustomId, connectors.Count);
					var fabPartView = settings.GetFormType(formDef, revitElementType);
					if (fabPartView != null)
					{
						// The override is recorded, with both the user-chosen form and the
						// calculated form, before returning. This lets the command tracker report
						// which elements were overridden.
						TrackFormType(element.Id.GetValue_Integer(), formDef, fabPartView);
						return fabPartView.UserSpecifiedFormType;
					}
				}

				// No user-defined form type overrides were found, 
				// So we use BIM-Pro's database/logic to determine form type
				form = FormTypes.GetFormType(builtInCategory.ToString(), connectors.Count, element.Id.GetValue_Integer(),
												 itemCustomId, familyName, revitElementType.ToString(), partType.ToString(), typeName);
				if (form == FormType.None)
				{
					// FormType = None but we can try other means to try as API might not be easily able to determine w/o causing other geometric errors
					if (element is FabricationPart fabricationPart_Main && fabricationPart_Main.Category.Id.GetValue_Integer() == -2008208)
					{
						form = fabricationPart_Main.GetFormTypePipe();
					}
					else if (element is FabricationPart fabricationPart_Duct && fabricationPart_Duct.Category.Id.GetValue_Integer() == -2008193)
					{
						form = fabricationPart_Duct.GetFormTypeDuct();
					}
					else if (element is FamilyInstance familyInstance_Duct && (familyInstance_Duct.Category.Id.GetValue_Integer() == -2008010 ||
															 familyInstance_Duct.Category.Id.GetValue_Integer() == -2008016))
					{
						form = familyInstance_Duct.GetFormTypeDuctFittingOrAccessory();
					}
					else if (element is FamilyInstance familyInstance_Pipe && (familyInstance_Pipe.Category.Id.GetValue_Integer() == -2008049 ||
																 familyInstance_Pipe.Category.Id.GetValue_Integer() == -2008055))
					{
						form = familyInstance_Pipe.GetFormTypePipeFittingOrAccessory();
					}
				}
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}

			// Regasrdless of what previous means failed determining the FormType. We can always assume it is and Accessory
			if (form == FormType.None)
			{
				form = FormType.Accessory;
			}

			return form;
		}

		private static void TrackFormType(Int32 _elementId, FormTypeMapperDefinition _formTypeDefintion, IFormTypeOverride _fabPartView)
		{
			// The tracked definition stores readable descriptions of both forms, not the enum
			// values.
			_formTypeDefintion.FormType = _fabPartView.UserSpecifiedFormType.GetDescription();
			_formTypeDefintion.CalculatedFormType = _fabPartView.CalculatedFormType.GetDescription();
			// Tracking is skipped silently when there is no last tracker, or when that tracker has
			// no override list.
			CommandStack.LastTracker?.FormTypeOverrides?.Add(_formTypeDefintion, _elementId);
		}

		// Extension method that takes in a FabricationPart(True Duct type), and returns its FormType (Straight, Tap, Cap, etc...) as defined by the
		// FormType class in the Common/Enumerations folder. This method analyzes the connector count, castegory, shape, and profile of
		// the provided duct, and evaluates these criteria against defined cases that match the expected conditions of every Duct Form Type.
		// This method's logic is based on the assumption that duct fittings are placed with the purpose of changing the route of the duct system.
		// In other words, it is assumed that if the duct has two connectors pointed in different directions, it is an elbow.
		internal static FormType GetFormTypeDuct(this FabricationPart duct)
		{
			if (duct.Category.Id.GetValue_Integer() == -2008203)
			{
				return FormType.Hanger;
			}

			// Family-name keywords catch accessories that could otherwise be classed by connector
			// count as an elbow or a tee.
			if (isDuctAccessoryByName(duct))
			{
				return FormType.Accessory;
			}

			if (duct.IsAStraight())
			{
				return FormType.Straight;
			}
			else if (duct.IsATap())
			{
				return FormType.Tap;
			}
			else if (duct.ConnectorManager.Connectors.Size == 1)
			{
				return FormType.Cap;
			}
			else if (duct.ConnectorManager.Connectors.Size == 3)
			{
				return FormType.Tee;
			}
			else if (duct.ConnectorManager.Connectors.Size == 4)
			{
				return FormType.Cross;
			}
			else if (duct.ConnectorManager.Connectors.Size == 2)
			{
				Connector firstConn = null, secondConn = null;
				PlanarFace firstFace = null, secondFace = null;
				IEnumerable<PlanarFace> faces = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetPlanarFaces(duct);
				foreach (Connector conn in duct.ConnectorManager.Connectors)
				{
					// Blank, undefined or logical connectors leave no usable end to compare, so
					// the part stays unclassified.
					if (conn.ConnectorType == ConnectorType.BlankEnd || conn.ConnectorType == ConnectorType.Undefined ||
						 conn.ConnectorType == ConnectorType.Logical)
					{
						return FormType.None;
					}
					if (firstConn == null)
					{
						firstConn = conn;
						firstFace = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetFaceByCoord(faces, conn.Origin);
					}
					else
					{
						secondConn = conn;
						secondFace = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetFaceByCoord(faces, conn.Origin);
					}
				}

				// An invalid profile has no size, so the area comparison below could not be
				// trusted.
				if (firstConn.Shape == ConnectorProfileType.Invalid ||
					secondConn.Shape == ConnectorProfileType.Invalid)
				{
					return FormType.None;
				}

				// If the end faces are neither parallel nor anti-parallel, the part turns the run,
				// so it is an elbow whatever its end sizes are. Parallel ends go on to the
				// collinearity and area tests below.
				if (!firstFace.FaceNormal.IsAlmostEqualTo(secondFace.FaceNormal) &&
					 !firstFace.FaceNormal.IsAlmostEqualTo(secondFace.FaceNormal.Negate()))
				{
					return FormType.Elbow;
				}

				// Unbound lines through each end face, along the inward normal. If the two ends
				// share one centreline these lines coincide, which the intersection test below
				// relies on.
				Line firstLine = Line.CreateUnbound(firstFace.Origin, firstFace.FaceNormal.Negate());
				Line secondLine = Line.CreateUnbound(secondFace.Origin, secondFace.FaceNormal.Negate());
				SetComparisonResult intersect = firstLine.Intersect(secondLine);
				// Any set relation that puts both inward normals on one common line counts as
				// collinear ends. Only skew or parallel-but-separate lines fall through to the
				// eccentric or offset branches.
				Boolean intersectBool = intersect == SetComparisonResult.Overlap
					|| intersect == SetComparisonResult.Equal
					|| intersect == SetComparisonResult.Subset
					|| intersect == SetComparisonResult.Superset;

				// Other profile shapes keep an area of 0. The test below then compares against
				// zero rather than failing.
				Double firstConnArea = 0;
				Double secondConnArea = 0;
				if (firstConn.Shape == ConnectorProfileType.Round)
				{
					firstConnArea = Math.PI * firstConn.Radius * firstConn.Radius;
				}
				else if (firstConn.Shape == ConnectorProfileType.Rectangular ||
					firstConn.Shape == ConnectorProfileType.Oval)
				{
					firstConnArea = firstConn.Width * firstConn.Height;
				}

				if (secondConn.Shape == ConnectorProfileType.Round)
				{
					secondConnArea = Math.PI * secondConn.Radius * secondConn.Radius;
				}
				else if (secondConn.Shape == ConnectorProfileType.Rectangular ||
					secondConn.Shape == ConnectorProfileType.Oval)
				{
					secondConnArea = secondConn.Width * secondConn.Height;
				}

				// Areas are compared with a fixed tolerance of 0.0001 in Revit internal units
				// (square feet). For example, round radii of 0.5 and 0.25 give areas of about
				// 0.785 and 0.196, so the part is a reducer. Equal sizes differ only by rounding
				// noise and fall under the tolerance.
				Boolean trueReducer = Math.Abs(firstConnArea - secondConnArea) > .0001;
				// The four outcomes come from two tests. Collinear ends with different areas give
				// a concentric reducer, and collinear ends with equal areas give an accessory.
				// Offset ends with different areas give an eccentric reducer, and offset ends with
				// equal areas give an offset.
				if (intersectBool && trueReducer)
				{
					return FormType.ReducerConcentric;
				}
				else if (intersectBool && !trueReducer)
				{
					return FormType.Accessory;
				}
				else if (!intersectBool && trueReducer)
				{
					return FormType.ReducerEccentric;
				}
				else if (!intersectBool && !trueReducer)
				{
					return FormType.Offset;
				}
			}
			return FormType.None;
		}

		// Extension method that takes in a FabricationPart(True Pipe type), and returns its FormType (Straight, Tap, Cap, etc...) as defined by the
		// FormType class in the Common/Enumerations folder. This method analyzes the connector count, castegory, shape, and profile of
		// the provided pipe, and evaluates these criteria against defined cases that match the expected conditions of every Pipe Form Type.
		// This method's logic is based on the assumption that pipe fittings are placed with the purpose of changing the route of the pipe system.
		// In other words, it is assumed that if the pipe has two connectors pointed in different directions, it is an elbow.
		internal static FormType GetFormTypePipe(this FabricationPart pipe)
		{
			FabricationPartType type = pipe.Document.GetElement(pipe.GetTypeId()) as FabricationPartType;
			StringComparison comparisonRule = StringComparison.CurrentCultureIgnoreCase;
			if (pipe.Category.Id.GetValue_Integer() == -2008203)
			{
				return FormType.Hanger;
			}

			if (pipe.IsAStraight())
			{
				return FormType.Straight;
			}
			else if (pipe.IsATap())
			{
				return FormType.Tap;
			}
			else if (isPipeAccessoryByName(pipe))
			{
				return FormType.Accessory;
			}
			else if (pipe.ConnectorManager.Connectors.Size == 1)
			{
				return FormType.Cap;
			}
			else if (type.FamilyName.ToLower().Contains("nipple"))
			{
				return FormType.Coupling;
			}
			else if (pipe.ItemCustomId == 2522 && type.FamilyName.IndexOf("Flange", comparisonRule) >= 0 &&
				type.FamilyName.IndexOf("Setback", comparisonRule) < 0)
			{
				return FormType.Flange;
			}
			else if (pipe.ConnectorManager.Connectors.Size == 3)
			{
				// A three-port part is a tee only when every connector is a physical end. Any
				// other connector type makes it an accessory.
				if (pipe.GetConnectorsSortedById(false).All(p => p.ConnectorType == ConnectorType.End))
				{
					return FormType.Tee;
				}
				return FormType.Accessory;
			}
			else if (pipe.ConnectorManager.Connectors.Size == 4)
			{
				return FormType.Cross;
			}
			else if (pipe.ConnectorManager.Connectors.Size == 2)
			{
				Connector firstConn = null, secondConn = null;
				PlanarFace firstFace = null, secondFace = null;
				IEnumerable<PlanarFace> faces = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetPlanarFaces(pipe);
				foreach (Connector conn in pipe.ConnectorManager.Connectors)
				{
					// For pipe a blank-end connector means a cap, whereas the duct methods return
					// None for the same case.
					if (conn.ConnectorType == ConnectorType.BlankEnd)
					{
						return FormType.Cap;
					}
					if (conn.ConnectorType == ConnectorType.Undefined || conn.ConnectorType == ConnectorType.Logical)
					{
						return FormType.None;
					}

					if (firstConn == null)
					{
						firstConn = conn;
						firstFace = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetFaceByCoord(faces, conn.Origin);
					}
					else
					{
						secondConn = conn;
						secondFace = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetFaceByCoord(faces, conn.Origin);
					}
				}

				// Two-port pipe analysis only handles round ends. Any other profile stays None.
				if (firstConn.Shape != ConnectorProfileType.Round ||
					secondConn.Shape != ConnectorProfileType.Round)
				{
					return FormType.None;
				}
				if (!firstFace.FaceNormal.IsAlmostEqualTo(secondFace.FaceNormal) &&
					 !firstFace.FaceNormal.IsAlmostEqualTo(secondFace.FaceNormal.Negate()))
				{
					// A direction-changing pipe whose family name contains "trap" is a P-trap
					// rather than an elbow.
					if (type.FamilyName.ToLower().Contains("trap"))
					{
						return FormType.PTrap;
					}
					return FormType.Elbow;
				}

				Line firstLine = Line.CreateUnbound(firstFace.Origin, firstFace.FaceNormal.Negate());
				Line secondLine = Line.CreateUnbound(secondFace.Origin, secondFace.FaceNormal.Negate());
				SetComparisonResult intersect = firstLine.Intersect(secondLine);

				// For pipe, ends that are parallel but not collinear always count as an eccentric
				// reducer, before areas are compared. So there is no Offset result on this path.
				if (!(intersect == SetComparisonResult.Overlap
					|| intersect == SetComparisonResult.Equal
					|| intersect == SetComparisonResult.Subset
					|| intersect == SetComparisonResult.Superset))
				{
					return FormType.ReducerEccentric;
				}

				Double firstConnArea = 0;
				Double secondConnArea = 0;
				if (firstConn.Shape == ConnectorProfileType.Round)
				{
					firstConnArea = Math.PI * firstConn.Radius * firstConn.Radius;
				}
				if (secondConn.Shape == ConnectorProfileType.Round)
				{
					secondConnArea = Math.PI * secondConn.Radius * secondConn.Radius;
				}

				// The same 0.0001 area tolerance as for duct. Only round ends reach this point, so
				// both areas are pi times the radius squared.
				Boolean trueReducer = Math.Abs(firstConnArea - secondConnArea) > .0001;
				if (trueReducer)
				{
					return FormType.ReducerConcentric;
				}
				else if (isJointByMeshes(pipe) && !type.FamilyName.ToLower().Contains("coupling"))
				{
					return FormType.Joint;
				}
				else
				{
					return FormType.Coupling;
				}
			}
			return FormType.None;
		}

		// Extension method that takes in a FamilyInstance(Duct Static), and returns its FormType (Straight, Tap, Cap, etc...) as defined by the
		// FormType class in the Common/Enumerations folder. This method analyzes the connector count, castegory, shape, and profile of
		// the provided duct, and evaluates these criteria against defined cases that match the expected conditions of every Duct Form Type.
		// This method's logic is based on the assumption that duct fittings are placed with the purpose of changing the route of the duct system.
		// In other words, it is assumed that if the duct has two connectors pointed in different directions, it is an elbow.
		internal static FormType GetFormTypeDuctFittingOrAccessory(this FamilyInstance duct)
		{
			ConnectorManager mgr = duct.GetConnectorManager();
			// With no connectors there is nothing to analyse, so the part stays None.
			if (mgr == null || mgr.Connectors.Size == 0)
			{
				return FormType.None;
			}

			if (duct.Category.Id.GetValue_Integer() == -2008203)
			{
				return FormType.Hanger;
			}

			if (duct.Category.Id.GetValue_Integer() == -2008016)
			{
				return FormType.Accessory;
			}

			// When the family declares a fitting part type, that type decides the form. Part types
			// not listed here fall through and return None, without the connector-count analysis
			// below.
			MechanicalFitting mechanicalFitting = duct.MEPModel as MechanicalFitting;
			if (mechanicalFitting != null)
			{
				if (mechanicalFitting.PartType == PartType.PipeFlange)
				{
					return FormType.Flange;
				}
				else if (mechanicalFitting.PartType == PartType.MultiPort)
				{
					return FormType.Accessory;
				}
				else if (mechanicalFitting.PartType == PartType.SpudPerpendicular)
				{
					return FormType.Accessory;
				}
				else if (mechanicalFitting.PartType == PartType.Elbow)
				{
					return FormType.Elbow;
				}
				else if (mechanicalFitting.PartType == PartType.LateralTee)
				{
					return FormType.Wye;
				}
				else if (mechanicalFitting.PartType == PartType.Tee)
				{
					return FormType.Tee;
				}
				else if (mechanicalFitting.PartType == PartType.Cross)
				{
					return FormType.Cross;
				}
				else if (mechanicalFitting.PartType == PartType.Wye)
				{
					return FormType.Wye;
				}
				else if (mechanicalFitting.PartType == PartType.Cap)
				{
					return FormType.Cap;
				}
				else if (mechanicalFitting.PartType == PartType.Transition)
				{
					return FormType.Transition;
				}
				else if (mechanicalFitting.PartType == PartType.Union)
				{
					return FormType.Joint;
				}
				else if (mechanicalFitting.PartType == PartType.TapAdjustable)
				{
					return FormType.Tap;
				}
				else if (mechanicalFitting.PartType == PartType.TapPerpendicular)
				{
					return FormType.Tap;
				}
			}
			else
			{
				if (mgr.Connectors.Size == 1)
				{
					return FormType.Cap;
				}
				else if (mgr.Connectors.Size == 3)
				{
					return FormType.Tee;
				}
				else if (mgr.Connectors.Size == 4)
				{
					return FormType.Cross;
				}
				else if (mgr.Connectors.Size == 2)
				{
					Connector firstConn = null, secondConn = null;
					PlanarFace firstFace = null, secondFace = null;
					IEnumerable<PlanarFace> faces = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetPlanarFaces(duct);
					foreach (Connector conn in mgr.Connectors)
					{
						if (conn.ConnectorType == ConnectorType.BlankEnd || conn.ConnectorType == ConnectorType.Undefined ||
							conn.ConnectorType == ConnectorType.Logical)
						{
							return FormType.None;
						}
						if (firstConn == null)
						{
							firstConn = conn;
							firstFace = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetFaceByCoord(faces, conn.Origin);
						}
						else
						{
							secondConn = conn;
							secondFace = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetFaceByCoord(faces, conn.Origin);
						}
					}

					if (firstConn.Shape == ConnectorProfileType.Invalid ||
						secondConn.Shape == ConnectorProfileType.Invalid)
					{
						return FormType.None;
					}

					if (!firstFace.FaceNormal.IsAlmostEqualTo(secondFace.FaceNormal) &&
						!firstFace.FaceNormal.IsAlmostEqualTo(secondFace.FaceNormal.Negate()))
					{
						return FormType.Elbow;
					}

					Line firstLine = Line.CreateUnbound(firstFace.Origin, firstFace.FaceNormal.Negate());
					Line secondLine = Line.CreateUnbound(secondFace.Origin, secondFace.FaceNormal.Negate());
					SetComparisonResult intersect = firstLine.Intersect(secondLine);
					Boolean intersectBool = intersect == SetComparisonResult.Overlap
						|| intersect == SetComparisonResult.Equal
						|| intersect == SetComparisonResult.Subset
						|| intersect == SetComparisonResult.Superset;

					Double firstConnArea = 0;
					Double secondConnArea = 0;
					if (firstConn.Shape == ConnectorProfileType.Round)
					{
						firstConnArea = Math.PI * firstConn.Radius * firstConn.Radius;
					}
					else if (firstConn.Shape == ConnectorProfileType.Rectangular ||
						firstConn.Shape == ConnectorProfileType.Oval)
					{
						firstConnArea = firstConn.Width * firstConn.Height;
					}

					if (secondConn.Shape == ConnectorProfileType.Round)
					{
						secondConnArea = Math.PI * secondConn.Radius * secondConn.Radius;
					}
					else if (secondConn.Shape == ConnectorProfileType.Rectangular ||
						secondConn.Shape == ConnectorProfileType.Oval)
					{
						secondConnArea = secondConn.Width * secondConn.Height;
					}

					Boolean trueReducer = Math.Abs(firstConnArea - secondConnArea) > .0001;
					if (intersectBool && trueReducer)
					{
						return FormType.ReducerConcentric;
					}
					else if (intersectBool && !trueReducer)
					{
						return FormType.Accessory;
					}
					else if (!intersectBool && trueReducer)
					{
						return FormType.ReducerEccentric;
					}
					else if (!intersectBool && !trueReducer)
					{
						return FormType.Offset;
					}
				}
			}
			return FormType.None;
		}

		// Extension method that takes in a FamilyInstance(Pipe Static), and returns its FormType (Straight, Tap, Cap, etc...) as defined by the
		// FormType class in the Common/Enumerations folder. This method analyzes the connector count, castegory, shape, and profile of
		// the provided duct, and evaluates these criteria against defined cases that match the expected conditions of every Pipe Form Type.
		// This method's logic is based on the assumption that pipe fittings are placed with the purpose of changing the route of the pipe system.
		// In other words, it is assumed that if the pipe has two connectors pointed in different directions, it is an elbow.
		internal static FormType GetFormTypePipeFittingOrAccessory(this FamilyInstance pipe)
		{
			ConnectorManager mgr = pipe.GetConnectorManager();
			// A pipe family instance without connectors is classed by family-name keywords only:
			// sleeve, or a hanger type.
			if (mgr == null || mgr.Connectors.Size == 0)
			{
				if (pipe.Symbol.FamilyName.ToLower().Contains("sleeve"))
				{
					return FormType.Sleeve;
				}
				else if (pipe.Symbol.FamilyName.ToLower().Contains("trapeze") ||
					pipe.Symbol.FamilyName.ToLower().Contains("clevis") ||
					pipe.Symbol.FamilyName.ToLower().Contains("roller"))
				{
					return FormType.Hanger;
				}
				return FormType.None;
			}
			if (pipe.Category.Id.GetValue_Integer() == -2008203)
			{
				return FormType.Hanger;
			}

			if (pipe.Category.Id.GetValue_Integer() == -2008055)
			{
				return FormType.Accessory;
			}

			// Unlike the duct version, part types not listed here fall through to the
			// connector-count rules below.
			MechanicalFitting mechanicalFitting = pipe.MEPModel as MechanicalFitting;
			if (mechanicalFitting != null)
			{
				if (mechanicalFitting.PartType == PartType.PipeFlange)
				{
					return FormType.Flange;
				}
				else if (mechanicalFitting.PartType == PartType.MultiPort)
				{
					return FormType.Accessory;
				}
				else if (mechanicalFitting.PartType == PartType.SpudPerpendicular)
				{
					return FormType.Accessory;
				}
				else if (mechanicalFitting.PartType == PartType.Elbow)
				{
					if (pipe.Symbol.FamilyName.ToLower().Contains("trap"))
					{
						return FormType.PTrap;
					}
					return FormType.Elbow;
				}
				else if (mechanicalFitting.PartType == PartType.Tee)
				{
					return FormType.Tee;
				}
				else if (mechanicalFitting.PartType == PartType.Cross)
				{
					return FormType.Cross;
				}
				else if (mechanicalFitting.PartType == PartType.Wye)
				{
					return FormType.Wye;
				}
				else if (mechanicalFitting.PartType == PartType.TapAdjustable)
				{
					return FormType.Tap;
				}
				else if (mechanicalFitting.PartType == PartType.TapPerpendicular)
				{
					return FormType.Tap;
				}
				else if (mechanicalFitting.PartType == PartType.Transition)
				{
					return FormType.ReducerConcentric;
				}
			}
			if (mgr.Connectors.Size == 1)
			{
				return FormType.Cap;
			}
			else if (mgr.Connectors.Size == 3)
			{
				return FormType.Tee;
			}
			else if (mgr.Connectors.Size == 4)
			{
				return FormType.Cross;
			}
			else if (mgr.Connectors.Size == 2)
			{
				Connector firstConn = null, secondConn = null;
				PlanarFace firstFace = null, secondFace = null;
				IEnumerable<PlanarFace> faces = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetPlanarFaces(pipe);
				foreach (Connector conn in mgr.Connectors)
				{
					if (conn.ConnectorType == ConnectorType.BlankEnd || conn.ConnectorType == ConnectorType.Undefined ||
						conn.ConnectorType == ConnectorType.Logical)
					{
						return FormType.None;
					}

					if (firstConn == null)
					{
						firstConn = conn;
						firstFace = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetFaceByCoord(faces, conn.Origin);
					}
					else
					{
						secondConn = conn;
						secondFace = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetFaceByCoord(faces, conn.Origin);
					}
				}

				if (firstConn.Shape != ConnectorProfileType.Round ||
					secondConn.Shape != ConnectorProfileType.Round)
				{
					return FormType.None;
				}
				if (!firstFace.FaceNormal.IsAlmostEqualTo(secondFace.FaceNormal) &&
					 !firstFace.FaceNormal.IsAlmostEqualTo(secondFace.FaceNormal.Negate()))
				{
					return FormType.Elbow;
				}

				// Unlike the other methods, these lines start at the connector origins rather than
				// at the face origins. Only the connector positions and the face directions decide
				// whether the ends are collinear.
				Line firstLine = Line.CreateUnbound(firstConn.Origin, firstFace.FaceNormal.Negate());
				Line secondLine = Line.CreateUnbound(secondConn.Origin, secondFace.FaceNormal.Negate());
				SetComparisonResult intersect = firstLine.Intersect(secondLine);

				if (!(intersect == SetComparisonResult.Overlap
					|| intersect == SetComparisonResult.Equal
					|| intersect == SetComparisonResult.Subset
					|| intersect == SetComparisonResult.Superset))
				{
					return FormType.ReducerEccentric;
				}

				Double firstConnArea = 0;
				Double secondConnArea = 0;
				if (firstConn.Shape == ConnectorProfileType.Round)
				{
					firstConnArea = Math.PI * firstConn.Radius * firstConn.Radius;
				}
				if (secondConn.Shape == ConnectorProfileType.Round)
				{
					secondConnArea = Math.PI * secondConn.Radius * secondConn.Radius;
				}

				Boolean trueReducer = Math.Abs(firstConnArea - secondConnArea) > .0001;
				if (trueReducer)
				{
					return FormType.ReducerConcentric;
				}
				else if (isJointBySolids(pipe))
				{
					return FormType.Joint;
				}
				else
				{
					return FormType.Coupling;
				}
			}
			return FormType.None;
		}

		// Auxiliary method that takes in a duct part(FabricationPart) and, through the use of its name, checks if the part
		// is associated with any of the accessory form types. Since Ducts and Pipe are not as organized as Duct and Pipe
		// Fittings (Annotation Categories), we need to check the Family Name as a cricial step in determining the non-connection 
		// dependent form types. This method is only used in Ducts.
		private static bool isDuctAccessoryByName(FabricationPart part)
		{
			// Keywords are matched as substrings that ignore case and culture. For example "VCD"
			// also matches any family name containing it.
			StringComparison _comparisonRule = StringComparison.CurrentCultureIgnoreCase;
			List<string> jointNames = new List<string>();
			jointNames.Add("Access Panel");
			jointNames.Add("Attenuator");
			jointNames.Add("Canvas");
			jointNames.Add("Coupling");
			jointNames.Add("Curb");
			jointNames.Add("Damper");
			jointNames.Add("Exit Cone");
			jointNames.Add("Flashing");
			jointNames.Add("Grille");
			jointNames.Add("Plenum Box");
			jointNames.Add("Stack Cap");
			jointNames.Add("VCD");

			FabricationPartType _partType = part.Document.GetElement(part.GetTypeId()) as FabricationPartType;
			return jointNames.Any(jointName => _partType.FamilyName.IndexOf(jointName, _comparisonRule) >= 0);
		}

		// Auxiliary method that takes in a pipe part(FabricationPart) and, through the use of its name, checks if the part
		// is associated with any of the accessory form types. Since Pipes and Pipe are not as organized as Pipe and Pipe
		// Fittings (Annotation Categories), we need to check the Family Name as a cricial step in determining the non-connection 
		// dependent form types. This method is only used in PIpes.
		private static bool isPipeAccessoryByName(FabricationPart part)
		{
			// Broad keywords such as "Valve" or "Wall" match any family name that contains them.
			// This makes such parts accessories even when they have elbow-like geometry.
			StringComparison _comparisonRule = StringComparison.CurrentCultureIgnoreCase;
			List<string> jointNames = new List<string>();
			jointNames.Add("Air Vent");
			jointNames.Add("BFV");
			jointNames.Add("Circuit Setter");
			jointNames.Add("Cross Over");
			jointNames.Add("Gauge");
			jointNames.Add("Manifold");
			jointNames.Add("Pendent");
			jointNames.Add("Pressure Regulator");
			jointNames.Add("Strainer");
			jointNames.Add("Suction Diffuser");
			jointNames.Add("Test Plug");
			jointNames.Add("Thermowell");
			jointNames.Add("Upright");
			jointNames.Add("Valve");
			jointNames.Add("Wall");

			FabricationPartType _partType = part.Document.GetElement(part.GetTypeId()) as FabricationPartType;
			return jointNames.Any(jointName => _partType.FamilyName.IndexOf(jointName, _comparisonRule) >= 0);
		}


		// Auxiliary method that takes in a FabricationPart and checks if its geometry meshes are associated with a joint (coupling/union). Means of determining a coupling/union are not as
		// straight forward as typical fittings. This method will return true if it contains 1 or more mesh vertices and no more than the mesh vertices of a standard coupling (146).
		private static bool isJointByMeshes(FabricationPart part)
		{
			int meshVerticesCount = 0;
			foreach (var mesh in ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetMeshes(part).ToList())
			{
				meshVerticesCount += mesh.Vertices.Count;
			}

			// The part counts as a joint when its meshes hold between 1 and 146 vertices in total.
			// An empty mesh set returns false, so a part with no geometry becomes a coupling, not
			// a joint.
			return meshVerticesCount > 0 && meshVerticesCount <= 146;
		}

		// Auxiliary method that takes in a FamilyInstance and checks if its geometry solids are associated with a joint (coupling/union). Means of determining a coupling/union are not as
		// straight forward as typical fittings. This method will return true if its solids have no more than the face count of a standard coupling (10).
		private static bool isJointBySolids(FamilyInstance famInst)
		{
			int facesCount = 0;
			foreach (var solid in ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetSolids(famInst).ToList())
			{
				facesCount += solid.Faces.Size;
			}

			// There is no lower bound here. A family instance with no solids has 0 faces and
			// therefore counts as a joint.
			return facesCount <= 10;
		}

		// Auxiliary method that checks if a element's category equals a Revit build-in category
		internal static Boolean CategoryEquals(this Element element, BuiltInCategory builtInCategory)
		{
			if (element == null)
			{
				return false;
			}

			// A null category, or one without an id, gives false through IsEqualTo.
			return element.Category.IsEqualTo(builtInCategory);
		}

		// Auxiliary method that checks if a category equals a Revit built-in category
		internal static Boolean IsEqualTo(this Category category, BuiltInCategory builtInCategory)
		{
			return category?.Id != null &&
				   category.Id.GetValue_Integer() == (Int32)builtInCategory;
		}

		// Auxiliary method that checks if a element's id is valid
		internal static Boolean IdIsValid(this Element element)
		{
			if (element == null)
			{
				return false;
			}

			return element.Id.IsValid();
		}

		// Auxiliary method that checks if an element id is valid
		internal static Boolean IsValid(this ElementId id)
		{
			// A null id counts as invalid, the same as the invalid sentinel id.
			return id != null && id != ElementId.InvalidElementId;
		}

		/// <summary>
		/// Checks if the element id is valid and exists in the current document
		/// </summary>
		/// <param name="id"></param>
		/// <param name="doc"></param>
		/// <returns></returns>
		public static Boolean IsValidAndExists(this ElementId id, Document doc)
		{
			// Valid means the id is not the sentinel, and exists means the document can resolve it
			// to an element. Both must hold.
			return id.IsValid() && doc.GetElement(id) != null;
		}
	}
}
