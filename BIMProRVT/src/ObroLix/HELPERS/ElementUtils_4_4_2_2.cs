/*
 * Helpers that read MEP connectors from Revit elements, filter them by connector type and domain,
 * and choose one by distance, by connection state or by face direction. Most lookups go through
 * GetConnectorManager and then through the GetConnectorsSortedById overloads, which apply the
 * ConnectorHasOrigin or ConnectorHasOriginAndSize filters and order the result by connector Id.
 * GetFormType classifies an element using its connector count and type data, trying a user
 * override from the XML settings first. Most methods log exceptions and return null, false, an
 * empty list or a fallback value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Dimensions_Revit;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.XMLSettings;
using ConnectorData = BradeLia.Revit.ElementDistillation.ConnectorData_Revit;

namespace ObroLix.HELPERS
{
	using DrawingAndProductivity;
	using DrawingAndProductivity.DataModel;
	using Elements;
	using BradeLia.Revit.Extensions;
	using BradeLia.Revit.ElementDistillation;
	using BradeLia.Logging.Analytics;
	using BradeLia.Net.Extensions.Primitives;
	using BradeLia.Revit.Application;

	internal static class ElementUtils_4_4_2_2
	{
		/// <summary>
		/// True only when the connector is still valid, has one of the origin-bearing connector
		/// types accepted by ConnectorHasOrigin, and its domain is neither piping nor undefined.
		/// Any exception is logged and yields false.
		/// </summary>
		public static bool ConnectorHasOriginAndSize(Connector connector)
		{
			if (!connector.IsValidObject)
				return false;
			
			try
			{
				return ConnectorHasOrigin(connector) && connector.Domain != Domain.DomainPiping && connector.Domain != Domain.DomainUndefined;
			}
			catch (Exception ex) { Log.Instance.Error(ex); }
			return false;
		}

		/// <summary>
		/// Rejects master surface, invalid, logical, reference and blank end connector types. Every
		/// other type is accepted, such as End or Curve.
		/// </summary>
		public static bool ConnectorHasOrigin(Connector connector)
		{
			if (!connector.IsValidObject)
				return false;
			
			try
			{
				return connector.ConnectorType != ConnectorType.MasterSurface && connector.ConnectorType != ConnectorType.Invalid
					&& connector.ConnectorType != ConnectorType.Logical && connector.ConnectorType != ConnectorType.Reference
					&& connector.ConnectorType != ConnectorType.BlankEnd;
			}
			catch (Exception ex) { Log.Instance.Error(ex); }
			return false;

		}

		/// <summary>
		/// Returns null when the element has no connector manager, for example a plain element that
		/// is not an MEP curve, fabrication part, MEP system or MEP family instance.
		/// </summary>
		public static Connector GetClosestConnector(XYZ coordinate, Element element)
		{
			ConnectorManager mgr = GetConnectorManager(element);
			if (mgr == null)
				return null;

			return GetClosestConnector(coordinate, mgr);
		}

		/// <summary>
		/// Within each element, connectors are visited in ascending Id order. The comparison is
		/// strict, so on equal distances the first connector found wins: the lowest Id of the
		/// earliest element.
		/// </summary>
		public static Connector GetClosestConnector(XYZ coordinate, IEnumerable<Element> elements)
		{
			Connector connectorClosest = null;

			foreach (Element element in elements)
			{
				List<Connector> connectors = GetConnectorsSortedById(element, true);
				if (connectors == null) continue;
				foreach (Connector connector in connectors)
				{
					if (!ConnectorHasOriginAndSize(connector))
						continue;
					if (connectorClosest == null)
						connectorClosest = connector;

					else if (coordinate.DistanceTo(connector.Origin) < coordinate.DistanceTo(connectorClosest.Origin))
						connectorClosest = connector;
				}
			}

			return connectorClosest;
		}

		/// <summary>
		/// A null isConnected means any state. Otherwise only connectors whose IsConnected equals
		/// it are candidates. The first candidate seeds the result and later candidates replace it
		/// only when strictly closer. The result is null when nothing qualifies.
		/// </summary>
		public static Connector GetClosestConnector(XYZ coordinate, IEnumerable<Element> elements, bool? isConnected)
		{
			Connector connectorClosest = null;

			foreach (Element element in elements)
			{
				List<Connector> connectors = GetConnectorsSortedById(element, true);
				if (connectors == null) continue;
				foreach (Connector connector in connectors)
				{
					if (!ConnectorHasOriginAndSize(connector))
						continue;

					if (connectorClosest == null)
					{
						if (isConnected == null) connectorClosest = connector;
						else if (connector.IsConnected == isConnected) connectorClosest = connector;
					}
					else if (isConnected == null)
					{
						if (coordinate.DistanceTo(connector.Origin) < coordinate.DistanceTo(connectorClosest.Origin))
							connectorClosest = connector;
					}
					else if (connectorClosest == null && connector.IsConnected == isConnected)
						connectorClosest = connector;
					else if (coordinate.DistanceTo(connector.Origin) < coordinate.DistanceTo(connectorClosest.Origin)
						&& connector.IsConnected == isConnected)
						connectorClosest = connector;
				}
			}

			return connectorClosest;
		}

		/// <summary>
		/// The list is already filtered by ConnectorHasOrigin here, and the list overload then also
		/// applies ConnectorHasOriginAndSize to each connector.
		/// </summary>
		public static Connector GetClosestConnector(XYZ coordinate, ConnectorManager connectorManager)
		{
			List<Connector> connectors = GetConnectorsSortedById(connectorManager, true);
			return GetClosestConnector(coordinate, connectors);
		}

		public static Connector GetClosestConnector(XYZ coordinate, ConnectorManager connectorManager, bool? isConnected)
		{
			List<Connector> connectors = GetConnectorsSortedById(connectorManager, true);
			return GetClosestConnector(coordinate, connectors, isConnected);
		}

		public static Connector GetClosestConnector(XYZ coordinate, List<Connector> connectors)
		{
			return GetClosestConnector(coordinate, connectors, null);
		}

		/// <summary>
		/// Example with isConnected true: A is unconnected at 1 ft, B is connected at 3 ft and C is
		/// connected at 2 ft. A is skipped, B seeds the result, and C replaces B, so C is returned.
		/// </summary>
		public static Connector GetClosestConnector(XYZ coordinate, List<Connector> connectors, bool? isConnected)
		{
			Connector connectorClosest = null;

			foreach (Connector connector in connectors)
			{
				if (!ConnectorHasOriginAndSize(connector))
					continue;

				if (connectorClosest == null)
				{
					if (isConnected == null) connectorClosest = connector;
					else if (connector.IsConnected == isConnected) connectorClosest = connector;
				}
				else if (isConnected == null)
				{
					if (coordinate.DistanceTo(connector.Origin) < coordinate.DistanceTo(connectorClosest.Origin))
						connectorClosest = connector;
				}
				else if (connectorClosest == null && connector.IsConnected == isConnected)
					connectorClosest = connector;
				else if (coordinate.DistanceTo(connector.Origin) < coordinate.DistanceTo(connectorClosest.Origin)
					&& connector.IsConnected == isConnected)
					connectorClosest = connector;
			}

			return connectorClosest;
		}

		/// <summary>
		/// Returns the manager only for MEP curves, fabrication parts, MEP systems and family
		/// instances that have an MEPModel. All other element types, null, invalid elements and
		/// exceptions give null.
		/// </summary>
		public static ConnectorManager GetConnectorManager(Element element)
		{
			if (element == null || !element.IsValidObject) return null;
			try
			{
				if (element is MEPCurve) return (element as MEPCurve)?.ConnectorManager;
				else if (element is FabricationPart) return (element as FabricationPart)?.ConnectorManager;
				else if (element is MEPSystem) return (element as MEPSystem)?.ConnectorManager;
				else if (element is FamilyInstance)
				{
					FamilyInstance fabrItem = element as FamilyInstance;
					return fabrItem?.MEPModel?.ConnectorManager;
				}
			}
			catch (Exception ex) { Log.Instance.Error(ex); }

			return null;
		}

		/// <summary>
		/// Fabrication hangers skip the size filter. Other elements go through the manager
		/// overload, which applies both filters. An empty list is returned rather than null when
		/// there is no manager or on error.
		/// </summary>
		internal static List<Connector> GetConnectorsSortedById(Element element, bool mustHaveOrigin)
		{
			try
			{
				ConnectorManager mgr = GetConnectorManager(element);
				if (mgr != null)
				{
					if (element.Category != null && element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationHangers)
					{
						return GetConnectorsSortedById(mgr, mustHaveOrigin, false);
					}
					else
						return GetConnectorsSortedById(mgr, mustHaveOrigin);
				}
				else
				{
					return new List<Connector>();
				}
			}
			catch (Exception ex) { Log.Instance.Error(ex); }
			return new List<Connector>();
		}

		/// <summary>
		/// Lets the caller choose both filters directly, with no hanger special case.
		/// </summary>
		internal static List<Connector> GetConnectorsSortedById(Element element, bool mustHaveOrigin, bool mustHaveSize)
		{
			try
			{
				ConnectorManager mgr = GetConnectorManager(element);
				if (mgr != null)
				{
					return GetConnectorsSortedById(mgr, mustHaveOrigin, mustHaveSize);
				}
				else
				{
					return new List<Connector>();
				}
			}
			catch (Exception ex) { Log.Instance.Error(ex); }
			return new List<Connector>();
		}

		internal static List<Connector> GetConnectorsSortedById(ConnectorManager connectorManager, bool mustHaveOrigin)
		{
			try
			{
				if (connectorManager != null)
				{
					// The hanger check is repeated here on the manager's owner so that callers
					// passing a manager directly get the same hanger rule as the Element overload.
					if (connectorManager.Owner.Category != null && connectorManager.Owner.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationHangers)
					{
						return GetConnectorsSortedById(connectorManager, mustHaveOrigin, false);
					}
					else
						return GetConnectorsSortedById(connectorManager.Connectors, mustHaveOrigin, true);
				}
			}
			catch (Exception ex) { Log.Instance.Error(ex); }
			return new List<Connector>();
		}

		internal static List<Connector> GetConnectorsSortedById(ConnectorManager connectorManager, bool mustHaveOrigin, bool mustHaveSize)
		{

			try
			{
				if (connectorManager != null)
				{
					return GetConnectorsSortedById(connectorManager.Connectors, mustHaveOrigin,mustHaveSize);
				}
			}
			catch (Exception ex) { Log.Instance.Error(ex); }
			return new List<Connector>();
		}

		/// <summary>
		/// The mustHaveSize flag has an effect only together with mustHaveOrigin. With
		/// mustHaveOrigin false, every connector is kept. A null set gives an empty list.
		/// </summary>
		internal static List<Connector> GetConnectorsSortedById(ConnectorSet connectorSet, bool mustHaveOrigin, bool mustHaveSize)
		{
			List<Connector> returnValue = new List<Connector>();
			try
			{
				if (connectorSet == null)
					return returnValue;

				foreach (Connector connector in connectorSet)
				{
					if (mustHaveOrigin && mustHaveSize)
					{
						if (ConnectorHasOriginAndSize(connector))
							returnValue.Add(connector);
					}
					else if (mustHaveOrigin)
					{
						if (ConnectorHasOrigin(connector))
							returnValue.Add(connector);
					}
					else
						returnValue.Add(connector);
				}


				// Sorting by Id makes the order stable for callers that break ties by position. If
				// an exception occurs first, the partly filled list is returned unsorted.
				returnValue = returnValue.OrderBy(conn => conn.Id).ToList();
			}
			catch (Exception ex) { Log.Instance.Error(ex); }

			return returnValue;
		}

		/// <summary>
		/// Unlike GetClosestConnector, this reads the manager's raw connector set in its own order,
		/// with no Id sort. It keeps the first of equally distant connectors because the comparison
		/// is strict.
		/// </summary>
		public static Connector GetFurthestConnector(XYZ coordinate, IEnumerable<Element> elements)
		{
			Connector connectorFurthest = null;

			foreach (Element element in elements)
			{
				ConnectorManager mgr = GetConnectorManager(element);
				ConnectorSet connectors = mgr?.Connectors;
				if (connectors == null) continue;
				foreach (Connector connector in connectors)
				{
					if (!ConnectorHasOriginAndSize(connector))
						continue;
					if (connectorFurthest == null)
						connectorFurthest = connector;

					else if (coordinate.DistanceTo(connector.Origin) > coordinate.DistanceTo(connectorFurthest.Origin))
						connectorFurthest = connector;
				}
			}

			return connectorFurthest;
		}

		/// <summary>
		/// Finds the branch of a tee or wye from the horizontal directions of the planar faces at
		/// each connector's origin. Elements without connector data, marked ignorable or not a tee
		/// or wye give null.
		/// </summary>
		internal static Connector GetTeeOrWyeBranchConnector(BIMProElement_Revit bimProElement)
		{
			Connector branch = null;
			try
			{
				Document doc = bimProElement.Element.Document;
				if (bimProElement.ConnectorDatas == null || bimProElement.ConnectorDatas.Count == 0)
					return null;

				if (bimProElement.IsIgnorable)
					return null;

				if (!bimProElement.IsTeeOrWye) return null;

				// Curve connectors are excluded, so only the fitting's end connectors are
				// compared.
				List<Connector> connsUnheaded = bimProElement.ConnectorDatas.OfType<ConnectorData>().Select(p => p.Connector).Where(p => p.ConnectorType != ConnectorType.Curve).ToList();
				XYZ pfConnDirectionMatch = null;
				foreach (Connector conn in connsUnheaded)
				{
					// A connector is ignored when no planar face is found at its origin, or when
					// that face points straight up or down within the application's angle
					// tolerance. Because of this, a tee whose branch faces vertically cannot have
					// that branch picked.
					PlanarFace pf = GeometryUtils_4_4_2_2.GetFaceByCoord(bimProElement.Geometry.OfType<Solid>(), conn.Origin);

					if (pf == null || pf.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, doc.Application.AngleTolerance)
						|| pf.FaceNormal.IsAlmostEqualTo(-XYZ.BasisZ, doc.Application.AngleTolerance))
						continue;
					// The normal is projected onto the XY plane and normalized, so only its plan
					// direction is compared.
					XYZ pfne = (new XYZ(pf.FaceNormal.X, pf.FaceNormal.Y, 0)).Normalize();
					foreach (Connector other in connsUnheaded)
					{
						if (conn.Id != other.Id)
						{
							PlanarFace pf_other = GeometryUtils_4_4_2_2.GetFaceByCoord(bimProElement.Geometry.OfType<Solid>(), other.Origin);

							if (pf_other == null ||
								pf_other.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, doc.Application.AngleTolerance)
								|| pf_other.FaceNormal.IsAlmostEqualTo(-XYZ.BasisZ, doc.Application.AngleTolerance))
								continue;

							XYZ pfne_other = (new XYZ(pf_other.FaceNormal.X, pf_other.FaceNormal.Y, 0)).Normalize();
							// The run axis is the plan direction of the first connector that has
							// another connector facing the same or the opposite way. The null
							// check keeps the first match, so later pairs never overwrite it.
							if ((pfne.IsAlmostEqualTo(pfne_other) || pfne.IsAlmostEqualTo(-pfne_other)) && pfConnDirectionMatch == null)
							{
								pfConnDirectionMatch = pfne;
								break;
							}
						}
					}
				}

				// Second pass: the branch is the first connector whose plan direction is not along
				// the run axis. Example: run faces at +X and -X and a third face at +Y give a run
				// axis of (1,0,0); the +X and -X connectors match it and are skipped, and the +Y
				// connector is returned.
				XYZ pfConnOpposite = null;
				foreach (Connector conn in connsUnheaded)
				{
					PlanarFace pf = GeometryUtils_4_4_2_2.GetFaceByCoord(bimProElement.Geometry.OfType<Solid>(), conn.Origin);

					if (pf == null || pf.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, doc.Application.AngleTolerance)
						|| pf.FaceNormal.IsAlmostEqualTo(-XYZ.BasisZ, doc.Application.AngleTolerance))
						continue;
					XYZ pfne = (new XYZ(pf.FaceNormal.X, pf.FaceNormal.Y, 0)).Normalize();

					bool notOppositeFound = false;
					foreach (Connector other in connsUnheaded)
					{
						if (conn.Id != other.Id)
						{
							PlanarFace pf_other = GeometryUtils_4_4_2_2.GetFaceByCoord(bimProElement.Geometry.OfType<Solid>(), other.Origin);

							if (pf_other == null ||
								pf_other.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, doc.Application.AngleTolerance)
								|| pf_other.FaceNormal.IsAlmostEqualTo(-XYZ.BasisZ, doc.Application.AngleTolerance))
								continue;

							XYZ pfne_other = (new XYZ(pf_other.FaceNormal.X, pf_other.FaceNormal.Y, 0)).Normalize();
							// Only this connector's own direction is tested against the run axis.
							// The loop over the other connectors just requires at least one of
							// them to have a usable face.
							notOppositeFound = pfne.IsAlmostEqualTo(pfConnDirectionMatch) || pfne.IsAlmostEqualTo(-pfConnDirectionMatch);
							if (notOppositeFound) break;
							if (!notOppositeFound && pfConnOpposite == null)
							{
								pfConnOpposite = pfne;
								branch = conn;
								break;
							}
						}
					}
				}
			}
			catch (Exception ex) { Log.Instance.Error(ex); }

			return branch;
		}

		/// <summary>
		/// Adds the vectors from the first and last connector coordinates to the first
		/// dimensionable reference point and normalizes the sum. Example: a reference point at
		/// (1,1,0) with connectors at (0,1,0) and (1,0,0) gives (1,0,0)+(0,1,0), which normalizes
		/// to about (0.707,0.707,0). Elements that are not elbows return XYZ.Zero.
		/// </summary>
		public static XYZ GetElbowDirection(this BIMProElement_Revit _elbow)
		{
			if (_elbow.FormType != FormType.Elbow) return XYZ.Zero;

			XYZ vector1 = _elbow.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().FirstOrDefault().Coord - _elbow.ConnectorDatas.OfType<ConnectorData>().FirstOrDefault().CoordinateXYZ;
			XYZ vector2 = _elbow.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().FirstOrDefault().Coord - _elbow.ConnectorDatas.OfType<ConnectorData>().LastOrDefault().CoordinateXYZ;
			return (vector1 + vector2).Normalize();
		}

		internal static FormType GetFormType(Element element, RevitElementType revitElementType, bool _ignoreFormTypeOverride = false)
		{
			// The form type mapping settings are loaded from the year-agnostic settings location
			// on every call.
			FormTypeMapperSettings settings = new SettingsXML<FormTypeMapperSettings>(RevitRunTime.SettingsFileLocation_YearAgnostic, null, null, true).XMLSettings;
			FormType ft = FormType.None;
			try
			{
				// Counts connectors that have an origin but ignores the size filter, so piping
				// connectors are included in the count.
				List<Connector> connectors = GetConnectorsSortedById(element, true, false);

				ElementType elementType = element.Document.GetElement(element.GetTypeId()) as ElementType;
				string family = elementType == null ? string.Empty : elementType.FamilyName;
				string type = elementType == null ? string.Empty : elementType.Name;
				// The category becomes INVALID when it is missing, has the invalid Id or has the
				// value -1. Otherwise its integer Id is cast to the built-in category.
				BuiltInCategory bic = element == null ? BuiltInCategory.INVALID : element.Category == null ||
					element.Category.Id == ElementId.InvalidElementId || element.Category.Id.GetValue_Integer() == -1L ? BuiltInCategory.INVALID : (BuiltInCategory)element.Category.Id.GetValue_Integer();

				int itemCustomId = 0;
				if (element is FabricationPart) itemCustomId = (element as FabricationPart).ItemCustomId;

				// Only mechanical fittings supply a part type. All other elements use the
				// out-of-range value -1, which is then passed on as a string.
				PartType partType = (element is FamilyInstance && (element as FamilyInstance).MEPModel != null && (element as FamilyInstance).MEPModel is MechanicalFitting ? ((MechanicalFitting)(element as FamilyInstance).MEPModel).PartType : (PartType)(-1));
				if (!_ignoreFormTypeOverride)
				{
					string category = Category.GetCategory(element.Document, bic)?.Name;
					FormTypeMapperDefinition fvd = new FormTypeMapperDefinition(family, type, category, itemCustomId, connectors.Count);

					// A matching user override is recorded and returned at once. It skips both the
					// calculated lookup and the Accessory fallback.
					IFormTypeOverride fabPartView = settings.GetFormType(fvd, revitElementType);
					if (fabPartView != null)
					{
						trackFormType(element.Id.GetValue_Integer(), fvd, fabPartView);
						return fabPartView.UserSpecifiedFormType;
					}
				}
				ft = FormTypes.GetFormType(bic.ToString(), connectors.Count, element.Id.GetValue_Integer(), itemCustomId, family
				, revitElementType.ToString(), partType.ToString(), type);

				// When the general lookup finds nothing, a category-specific classifier is tried
				// for fabrication pipework, fabrication ductwork, duct fittings and accessories,
				// and pipe fittings and accessories.
				if (ft == FormType.None)
				{
					if (element is FabricationPart && (element as FabricationPart).Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationPipework)
					{
						ft = (element as FabricationPart).GetFormTypePipe();
					}
					else if (element is FabricationPart && (element as FabricationPart).Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationDuctwork)
					{
						ft = (element as FabricationPart).GetFormTypeDuct();
					}
					else if (element is FamilyInstance && ((element as FamilyInstance).Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_DuctFitting ||
						(element as FamilyInstance).Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_DuctAccessory))
					{
						ft = (element as FamilyInstance).GetFormTypeDuctFittingOrAccessory();
					}
					else if (element is FamilyInstance && ((element as FamilyInstance).Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_PipeFitting ||
						(element as FamilyInstance).Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_PipeAccessory))
					{
						ft = (element as FamilyInstance).GetFormTypePipeFittingOrAccessory();
					}
				}
			}
			catch (Exception ex) { Log.Instance.Error(ex); }
			// Anything still unclassified, including the result after a logged exception, is
			// reported as Accessory.
			if (ft == FormType.None) ft = FormType.Accessory;
			return ft;
		}

		/// <summary>
		/// Writes the user-specified and calculated form type descriptions into the definition and
		/// adds it with the element Id to the last command tracker. Nothing is recorded when there
		/// is no tracker or it has no override collection.
		/// </summary>
		private static void trackFormType(int elementId, FormTypeMapperDefinition _formTypeDefintion, IFormTypeOverride _fabPartView)
		{
			_formTypeDefintion.FormType = _fabPartView.UserSpecifiedFormType.GetDescription();
			_formTypeDefintion.CalculatedFormType = _fabPartView.CalculatedFormType.GetDescription();
			CommandStack.LastTracker?.FormTypeOverrides?.Add(_formTypeDefintion, elementId);
		}
	}
}
