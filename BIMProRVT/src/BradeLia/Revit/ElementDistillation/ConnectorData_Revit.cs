/*
 * Wraps a Revit MEP connector as a ConnectorData record. The Create factories reject connectors
 * without an origin, then Initialize copies the name, coordinate, shape, sizes, area, group,
 * direction, primary flag, connector type and end type from the Revit connector. The partner
 * connector is found by scanning AllRefs for the first connector on another element whose category
 * is not in DisallowedTraversalCategoryIds. That search goes through either an object pool or a
 * plain element list. CreateForMissingElement builds a record from stored values alone, with no
 * Revit connector behind it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using Creation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.ElementDistillation
{
	// Inside the namespace, so that it wins over the namespace BradeLia.Revit.Constants.
	using Constants = BradeLia.Common.Constants;

	public class ConnectorData_Revit : ConnectorData
	{
		// Starting to make some accomodations for MEP System work.  Revit API does not connect to MEPSystems.  Leave this in for now
		internal static HashSet<int> DisallowedTraversalCategoryIds = new HashSet<int>
		{
			-2008123,
			-2008122,
			-2008198,
			-2008221,
			-2008063,
			-2008070,
			-2008067,
			-2008073,
			-2008015,
			-2008043,
			-2008124,
			-2008220,
			-2008064,
			-2008068,
		};

		/// <summary>
		/// Returns the connector's local Z axis, or zero when the owner's category is disallowed.
		/// It is recomputed on every read. Any exception, such as an owner with no category, yields
		/// zero and is logged with the owner id when a connector exists.
		/// </summary>
		internal XYZ Direction
		{
			get
			{
				XYZ direction = XYZ.Zero;
				try
				{
					// Revit fills all disallowed/excluded connector directions returned as 0,0,0; we will do the same
					direction = DisallowedTraversalCategoryIds.Contains(Connector.Owner.Category.Id.GetValue_Integer())
						? XYZ.Zero
						: Connector.CoordinateSystem.BasisZ;
				}
				catch (Exception e)
				{
					if (Connector != null)
					{
						Log.Instance.Error($"{Connector.Owner.Id}: {e}");
					}
				}
				return direction;
			}
		}

		/// <summary>
		/// Set only when the owning element belongs to an assembly; otherwise it stays null.
		/// </summary>
		internal AssemblyInstance Assembly { get; private set; }

		/// <summary>
		/// After Initialize, ConnectedElement holds the owner of the last entry in AllRefs, whether
		/// or not that entry qualified. ConnectedAssembly keeps the assembly of the last qualifying
		/// entry that sits in an assembly.
		/// </summary>
		internal AssemblyInstance ConnectedAssembly { get; private set; }
		internal Element ConnectedElement { get; private set; }
		internal Autodesk.Revit.DB.Connector Connector { get; private set; }
		internal Element Element { get; private set; }
		/// <summary>
		/// Null when the connector lacks an origin or size; see setCoordinate.
		/// </summary>
		internal XYZ CoordinateXYZ { get; private set; }

		/// <summary>
		/// Pool-based partner lookup. It returns null when the connector is no longer valid or no
		/// partner qualifies. The pool must also implement IObjectPoolPublicGetter, or the cast
		/// throws. The partner's owner is fetched by Revit element id, and its unique id is
		/// recorded in ConnectedConnectorOwnerId.
		/// </summary>
		private protected override ConnectorData getConnectedConnector(IObjectPool<ITraversable> elementPool, ITraversable owner)
		{
			ConnectorData_Revit connectedConnectorData = null;

			// Refs on the same owner are skipped, so the connector's own element never counts as
			// its partner.
			Connector _otherConnector = Connector.IsValidObject
				? Connector?.AllRefs.OfType<Connector>().Where(x => x.Owner.Id != Connector.Owner.Id).FirstOrDefault(p => p.Owner.Category is not null && !DisallowedTraversalCategoryIds.Contains(p.Owner.Category.Id.GetValue_Integer()))
				: null;

			if (_otherConnector is not null)
			{
				ITraversable connectedOwner
								= ((IObjectPoolPublicGetter<ITraversable>)elementPool).Get(_otherConnector.Owner.Id);
				connectedConnectorData = new ConnectorData_Revit(elementPool, connectedOwner, _otherConnector);
				ConnectedConnectorOwnerId = connectedConnectorData.OwnerUniqueId;
			}

			return connectedConnectorData;
		}

		/// <summary>
		/// Element-list variant of the same search. The partner record is built with this side's
		/// formType, so its end type is derived from this element's form, not its own.
		/// </summary>
		private protected ConnectorData getConnectedConnector(IEnumerable<Element> elements, FormType formType)
		{
			ConnectorData_Revit connectedConnectorData = null;

			Connector _otherConnector = Connector.IsValidObject
				? Connector?.AllRefs.OfType<Connector>().Where(x => x.Owner.Id != Connector.Owner.Id).FirstOrDefault(p => p.Owner.Category is not null && !DisallowedTraversalCategoryIds.Contains(p.Owner.Category.Id.GetValue_Integer()))
				: null;

			if (_otherConnector is not null)
			{
				Element el = elements.FirstOrDefault(el => el.Id == _otherConnector.Owner.Id);

				connectedConnectorData = new ConnectorData_Revit(elements, formType, _otherConnector);
				ConnectedConnectorOwnerId = connectedConnectorData.OwnerUniqueId;
			}

			return connectedConnectorData;
		}

		/// <summary>
		/// Partner resolution is wrapped in a Lazy, so a chain of connected connectors is only
		/// walked as far as callers actually read it.
		/// </summary>
		private ConnectorData_Revit(IEnumerable<Element> elements, FormType formType, Connector connector)
		{
			Initialize(formType, connector);
			_connectedConnector = new Lazy<ConnectorData>(() => getConnectedConnector(elements, formType));
		}

		/// <summary>
		/// Pool path: the end type comes from the owner's FormType, and partner lookup goes through
		/// the override above.
		/// </summary>
		private ConnectorData_Revit(IObjectPool<ITraversable> traversablePool, ITraversable owner, Connector connector)
			: base(traversablePool, owner) => Initialize(owner.FormType, connector);

		/// <summary>
		/// Order matters here. Connector must be assigned before Direction is read. Both Connector
		/// and Element must be set before the set* helpers run, because each of them returns early
		/// when either is null.
		/// </summary>
		private void Initialize(FormType elementFormType, Connector connector)
		{
			Element element = connector.Owner;
			Document document = element.Document;

			Connector = connector;
			VectorDirection = Direction.AsVector3();
			Element = element;
			OwnerUniqueId = element.UniqueId;

			if (Element is not null && Element.IsValidObject && Element.AssemblyInstanceId != ElementId.InvalidElementId)
			{
				Assembly = document.GetElement(Element.AssemblyInstanceId) as AssemblyInstance;
			}

			// Each ref overwrites ConnectedElement. An assembly is taken only from refs whose
			// owner has an allowed category and belongs to an assembly.
			foreach (Connector connRef in connector.AllRefs)
			{
				ConnectedElement = connRef.Owner;
				if (ConnectedElement.Category is not null && !DisallowedTraversalCategoryIds.Contains(ConnectedElement.Category.Id.GetValue_Integer()) && ConnectedElement is Element && ConnectedElement.AssemblyInstanceId != ElementId.InvalidElementId)
				{
					ConnectedAssembly = document.GetElement(ConnectedElement.AssemblyInstanceId) as AssemblyInstance;
				}
			}

			setName(Connector, Element);
			setCoordinate();
			setShape();
			setSizes();
			setArea();
			setGroup();
			Id = connector.Id;
			Direction_X = Direction?.X;
			Direction_Y = Direction?.Y;
			Direction_Z = Direction?.Z;

			GeometryModel = new GeometryModel
			{
				CoordinateDescription = "Connector",
				Description = $"{Shape} - {Connector.Domain}",
				GeometryType = "Coordinate"
			};

			// False when the connector has no MEP connector info.
			IsPrimary = connector.GetMEPConnectorInfo()?.IsPrimary ?? false;

			// Mapped by enum member name; a Revit type with no matching RevitConnectorType name
			// leaves the property unchanged.
			if (Enum.TryParse(connector.ConnectorType.ToString(), out RevitConnectorType connectorTypeResult))
			{
				RevitConnectorType = connectorTypeResult;
			}

			IsConnector = true;
			// Outcomes in order: straight form with a non-curve connector gives End; any
			// multi-direction form gives End; straight form with a curve connector, such as a tap
			// on a pipe, gives Center; flange gives Face; everything else gives End.
			EndTypeId = FormTypes.IsStraight(elementFormType)
						&& connector.ConnectorType != ConnectorType.Curve
						? Constants.EndTypeIds.End
						: FormTypes.IsMultiDirection(elementFormType)
						&& connector is not null
							? Constants.EndTypeIds.End
							: FormTypes.IsStraight(elementFormType)
							&& connector.ConnectorType == ConnectorType.Curve
								? Constants.EndTypeIds.Center
								: FormTypes.IsMultiDirection(elementFormType)
								&& connector is null
									? Constants.EndTypeIds.Center
									: FormTypes.IsFlange(elementFormType)
									? Constants.EndTypeIds.Face
									: FormTypes.IsJoint(elementFormType)
									? Constants.EndTypeIds.End
									: Constants.EndTypeIds.End;
		}

		// this was added per requirements of newtonsoft.JSON when it attempts to serialize/de- this
		[JsonConstructor]
		private ConnectorData_Revit() : base()
		{
		}

		/// <summary>
		/// Stored-value path: only Element is set here. Connector stays null, so Direction returns
		/// zero and GetConnector returns null.
		/// </summary>
		private ConnectorData_Revit(Element element, int id, List<double> sizes, XYZ coordinate, string name, string shape, string domain, bool isPrimary, RevitConnectorType revitConnectorType)
			: base(id, element.UniqueId, sizes, coordinate.X, coordinate.Y, coordinate.Z, name, shape, domain, isPrimary, revitConnectorType)
		{
			Element = element;
		}


		/// <summary>
		/// Returns null for a null connector or one whose origin cannot be read.
		/// </summary>
		internal static ConnectorData_Revit Create(IEnumerable<Element> elements, FormType formType, Connector connector)
		{
			if (connector == null || !connector.ConnectorHasOrigin())
			{
				return null;
			}

			return new ConnectorData_Revit(elements, formType, connector);
		}

		/// <summary>
		/// Also returns null when there is no owner, since the pool constructor reads
		/// owner.FormType.
		/// </summary>
		internal static ConnectorData_Revit Create(IObjectPool<ITraversable> elementPool, ITraversable owner, Connector connector)
		{
			if (owner == null || connector == null || !connector.ConnectorHasOrigin())
			{
				return null;
			}

			return new ConnectorData_Revit(elementPool, owner, connector);
		}

		/// <summary>
		/// Any exception thrown during construction, such as one caused by a null element or
		/// coordinate, is logged and the method returns null.
		/// </summary>
		internal static ConnectorData_Revit CreateForMissingElement(Element element, int id, List<double> sizes, XYZ coordinate, string name, string shape, string domain,
			bool isPrimary, RevitConnectorType revitConnectorType)
		{
			ConnectorData_Revit connector = null;

			try
			{
				connector = new ConnectorData_Revit(element, id, sizes, coordinate, name, shape, domain, isPrimary, revitConnectorType);
			}
			catch (Exception caughtException)
			{
				Log.Instance.Error(caughtException);
			}

			return connector;
		}

		internal Connector GetConnector()
		{
			return Connector;
		}

		/// <summary>
		/// Fabrication parts' non-curve connectors get their group from the document's fabrication
		/// configuration, keyed by body connector id. All others get an empty string.
		/// </summary>
		private void setGroup()
		{
			if (Connector == null || Element == null)
			{
				return;
			}

			if (Element is FabricationPart && Connector.ConnectorType != ConnectorType.Curve)
			{
				FabricationConfiguration config = FabricationConfiguration.GetFabricationConfiguration(Element.Document);
				FabricationConnectorInfo connInfo = Connector.GetFabricationConnectorInfo();
				Group = config.GetFabricationConnectorGroup(connInfo.BodyConnectorId);
			}
			else
			{
				Group = string.Empty;
			}
		}

		/// <summary>
		/// Origin is in Revit internal feet; an origin of (1,2,3) gives Coordinate "(1,2,3)". The
		/// else branch clears Coordinate but leaves X, Y and Z at their earlier values.
		/// </summary>
		private void setCoordinate()
		{
			if (Connector == null || Element == null)
			{
				return;
			}

			if (Connector.ConnectorHasOriginAndSize())
			{
				CoordinateXYZ = Connector.Origin;
				Coordinate = $"({CoordinateXYZ.X},{CoordinateXYZ.Y},{CoordinateXYZ.Z})";

				X = CoordinateXYZ.X;
				Y = CoordinateXYZ.Y;
				Z = CoordinateXYZ.Z;
			}
			else
			{
				Coordinate = string.Empty;
				CoordinateXYZ = null;
			}
		}

		private void setShape()
		{
			if (Connector == null || Element == null)
			{
				return;
			}

			Shape = Connector.Shape.ToString();
		}

		private void setSizes()
		{
			if (Connector == null || Element == null)
			{
				return;
			}

			// A curve connector takes its size from the first connected fabrication part, duct,
			// pipe, conduit or cable tray connector, and falls back to itself when none is found.
			Connector connector = Connector.ConnectorType == ConnectorType.Curve
						? Connector.AllRefs.OfType<Connector>().FirstOrDefault(p => p.Owner is FabricationPart || p.Owner is Autodesk.Revit.DB.Mechanical.Duct || p.Owner is Pipe || p.Owner is Autodesk.Revit.DB.Electrical.Conduit || p.Owner is Autodesk.Revit.DB.Electrical.CableTray)
						: Connector;
			connector ??= Connector;
			(Length width, Length length, Length diameter) = connector.GetConnectorSizes();
			List<double> sizes = [];
			// Round gives one size, the diameter. Oval and rectangular give width and length
			// sorted largest first, while Width and Length keep their own order. For example,
			// width 0.5 and length 1.0 give Sizes [1, 0.5] and "1 x 0.5". Any other shape gives an
			// empty list and a null SizesDisplay.
			if (connector.Shape == ConnectorProfileType.Round)
			{
				double diameterDbl = diameter[LengthUnits.DecimalFeet];
				Diameter = diameterDbl;
				sizes.Add(diameterDbl);
			}
			else if (connector.Shape == ConnectorProfileType.Oval || connector.Shape == ConnectorProfileType.Rectangular)
			{
				double widthDbl = width[LengthUnits.DecimalFeet];
				double lengthDbl = length[LengthUnits.DecimalFeet];

				Width = widthDbl;
				Length = lengthDbl;

				sizes.Add(widthDbl);
				sizes.Add(lengthDbl);
				sizes = sizes.OrderByDescending(p => p).ToList();
			}

			Sizes = sizes;
			if (Sizes == null || Sizes.Count == 0)
			{
				SizesDisplay = null;
			}
			else
			{
				SizesDisplay = string.Join(" x ", Sizes);
			}
		}


		internal bool IsConnectedToAssembly() => ConnectedAssembly != null;
		/// <summary>
		/// True only when a connected assembly exists and its id differs from the given one. The
		/// argument is only dereferenced in that case.
		/// </summary>
		internal bool IsConnectedToOtherAssembly(AssemblyInstance assembly)
		{
			return IsConnectedToAssembly() && ConnectedAssembly.Id != assembly.Id;
		}

		/// <summary>
		/// Arguments of the wrong type leave Name unchanged. Fabrication non-curve connectors take
		/// their name from the fabrication configuration; all others use the connector's
		/// Description.
		/// </summary>
		public override void setName(object connector, object element)
		{
			if (connector is not Connector conn || element is not Element el)
			{
				return;
			}

			if (el is FabricationPart && conn.ConnectorType != ConnectorType.Curve)
			{
				FabricationConfiguration config = FabricationConfiguration.GetFabricationConfiguration(el.Document);
				FabricationConnectorInfo connInfo = conn.GetFabricationConnectorInfo();
				Name = config.GetFabricationConnectorName(connInfo.BodyConnectorId);
			}
			else
			{
				Name = conn.Description;
			}
		}
	}
}
