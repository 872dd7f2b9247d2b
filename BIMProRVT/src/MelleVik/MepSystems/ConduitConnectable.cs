/*
 * Wraps one Revit conduit, conduit fitting or flexible pipe element as a connectable node of a
 * system graph. The constructor classifies the element, works out which Revit parameters to read
 * (defaults, optionally overridden by a system mapping), and copies their values into
 * ParameterDict under fixed key names. The property getters then read only that dictionary and
 * return 0 when a key is absent. Connection points are read lazily from the element's end
 * connectors and cached, and UpdateConnections, called with all connectables keyed by unique id,
 * links this node to its connected neighbours and keeps tap or union types consistent on both
 * sides.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using SydeNor.MepSystems.Geometry;
using Point = SydeNor.MepSystems.Geometry.Point;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using System;
using System.Collections.Generic;

namespace MelleVik.MepSystems
{
	/// <summary>
	/// Dimension values are stored exactly as Parameter.AsDouble returns them, in Revit internal
	/// units (feet for lengths, radians for angles); nothing in this class converts them.
	/// </summary>
	public class ConduitConnectable : ConnectableBase
	{
		/// <summary>
		/// Default Revit parameter for a straight conduit's nominal size; its value is stored under
		/// NominalDiameterParameterName, never under this name.
		/// </summary>
		private const string DiameterTradeSizeParameterName = "Diameter(Trade Size)";
		/// <summary>
		/// These public names serve twice: as the Field values matched against parameter mappings
		/// and as the ParameterDict keys the getters read, whichever Revit parameter actually
		/// supplied the value.
		/// </summary>
		public const string AngleParameterName = "Angle";
		public const string BendRadiusParameterName = "Bend Radius";
		public const string ConduitLengthParameterName = "Conduit Length";
		public const string LengthParameterName = "Length";
		public const string NominalDiameterParameterName = "Nominal Diameter";
		public const string OutsideDiameterParameterName = "Outside Diameter";
		/// <summary>
		/// Default source for a fitting's outside diameter; a mapping for the Outside Diameter
		/// field overrides it, and the value is stored under OutsideDiameterParameterName.
		/// </summary>
		private const string FittingOutsideDiameterParameterName = "Fitting Outside Diameter";
		/// <summary>
		/// Filled on the first GetConnectionPoints call; null means not yet computed, an empty list
		/// means computed but no end connectors were found.
		/// </summary>
		private List<Point> connectionPointList;

		/// <summary>
		/// All three collaborators are optional: without a mapping manager the default parameter
		/// names are used, and without a graph collection the instance is neither registered nor
		/// given computed attachments.
		/// </summary>
		public ConduitConnectable(Element element, SystemGraphCollection systemGraphCollection = null,
			ISystemMappingManager systemMappingManager = null, IProjectSettings projectSettings = null)
		{
			// Defaults come first so a null element still yields an object with empty strings,
			// Unknown fitting type and an empty ParameterDict; Attachments is only assigned when
			// the element is non-null.
			this.Description = string.Empty;
			this.DictCollection = systemGraphCollection;
			// Element must be set before the branches below, because GetAngleParameterName and the
			// connector lookups read it from this instance.
			this.Element = element;
			this.FamilyName = string.Empty;
			this.FittingType = FittingType.Unknown;
			this.IsTap = false;
			this.ParameterDict = new Dictionary<string, object>();
			this.UniqueId = string.Empty;

			if (element != null)
			{
				this.Description = element.Name;
				this.UniqueId = element.UniqueId;

				if (element is Conduit)
				{
					this.FamilyName = this.Description;

					string diameterTradeSizeParameterName = DiameterTradeSizeParameterName;
					string lengthParameterName = LengthParameterName;
					string outsideDiameterParameterName = OutsideDiameterParameterName;

					// Each mapping whose Field matches a known name replaces the default parameter
					// name; unmatched fields are ignored, and a later mapping for the same field
					// wins over an earlier one.
					if (systemMappingManager != null)
					{
						SystemMapping systemMapping = systemMappingManager.GetSystemMappingForElement(element);

						if (systemMapping != null)
						{
							foreach (ParameterMapping parameterMapping in systemMapping.ParameterMappings)
							{
								// For straight conduit the Nominal Diameter field redirects the
								// trade-size lookup.
								if (parameterMapping.Field.Equals(NominalDiameterParameterName))
								{
									diameterTradeSizeParameterName = parameterMapping.Parameter;
								}
								else if (parameterMapping.Field.Equals(LengthParameterName))
								{
									lengthParameterName = parameterMapping.Parameter;
								}
								else if (parameterMapping.Field.Equals(OutsideDiameterParameterName))
								{
									outsideDiameterParameterName = parameterMapping.Parameter;
								}
							}
						}
					}

					// Offset is optional and stored only when present; fittings never store it, so
					// Offset reads 0 for them.
					Parameter offsetParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, "Offset", false);

					if (offsetParameter != null)
					{
						this.ParameterDict.Add("Offset", offsetParameter.AsDouble());
					}

					Parameter diameterParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, diameterTradeSizeParameterName, false);
					Parameter lengthParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, lengthParameterName, false);
					Parameter outsideDiameterParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, outsideDiameterParameterName, false);

					// All three parameters are required; if any is missing the element is logged
					// and stays FittingType.Unknown with no dimensions.
					if (diameterParameter != null && lengthParameter != null && outsideDiameterParameter != null)
					{
						this.ParameterDict.Add(NominalDiameterParameterName, diameterParameter.AsDouble());

						double length = lengthParameter.AsDouble();

						// Exact equality is used, so only a Length of exactly 0.0 is replaced by
						// CalculateCenterlineLengthUsingConnectionPoints.
						if (length.Equals(0.0))
						{
							length = CalculateCenterlineLengthUsingConnectionPoints();
						}

						this.ParameterDict.Add(LengthParameterName, length);
						this.ParameterDict.Add(OutsideDiameterParameterName, outsideDiameterParameter.AsDouble());
						this.FittingType = FittingType.Straight;
					}
					else
					{
						Log.Instance.Error(element.Id.ToString() + ": Unknown conduit straight part type.");
					}
				}
				else if (element.Category != null &&
					 	 element.Category.Id.GetValue_Integer().Equals((int)BuiltInCategory.OST_ConduitFitting) &&
						 element is FamilyInstance)
				{
					// Fittings are recognised by conduit fitting category plus FamilyInstance, the
					// same test ConduitFilter applies; the family name is prefixed to the type
					// name, so family "Bend" with type "Standard" gives "Bend : Standard".
					this.FamilyName = (element as FamilyInstance).Symbol.Family.Name + " : " + this.Description;

					// Starts from "Bend Angle" or "Angle" depending on the element; a mapping for
					// the Angle field still overrides it.
					string angleParameterName = this.GetAngleParameterName();
					string bendParameterName = BendRadiusParameterName;
					string conduitLengthParameterName = ConduitLengthParameterName;
					string diameterParameterName = NominalDiameterParameterName;
					string outsideDiameterParameterName = FittingOutsideDiameterParameterName;

					if (systemMappingManager != null)
					{
						SystemMapping systemMapping = systemMappingManager.GetSystemMappingForElement(element);

						if (systemMapping != null)
						{
							foreach (ParameterMapping parameterMapping in systemMapping.ParameterMappings)
							{
								if (parameterMapping.Field.Equals(AngleParameterName))
								{
									angleParameterName = parameterMapping.Parameter;
								}
								else if (parameterMapping.Field.Equals(BendRadiusParameterName))
								{
									bendParameterName = parameterMapping.Parameter;
								}
								else if (parameterMapping.Field.Equals(ConduitLengthParameterName))
								{
									conduitLengthParameterName = parameterMapping.Parameter;
								}
								else if (parameterMapping.Field.Equals(NominalDiameterParameterName))
								{
									diameterParameterName = parameterMapping.Parameter;
								}
								else if (parameterMapping.Field.Equals(OutsideDiameterParameterName))
								{
									outsideDiameterParameterName = parameterMapping.Parameter;
								}
							}
						}
					}

					Parameter angleParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, angleParameterName, false);
					Parameter bendRadiusParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, bendParameterName, false);
					Parameter conduitLengthParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, conduitLengthParameterName, false);
					Parameter diameterParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, diameterParameterName, false);
					Parameter outsideDiameterParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, outsideDiameterParameterName, false);

					// A bend needs angle, bend radius, nominal and outside diameter; Conduit
					// Length is optional and defaults to 0.
					if (angleParameter != null && bendRadiusParameter != null && diameterParameter != null && outsideDiameterParameter != null)
					{
						double angle = angleParameter != null ? angleParameter.AsDouble() : 0.0;

						double bendRadius = bendRadiusParameter.AsDouble();

						double conduitLength = 0.0;

						if (conduitLengthParameter != null)
						{
							conduitLength = conduitLengthParameter.AsDouble();
						}

						this.ParameterDict.Add(ConduitConnectable.AngleParameterName, angle);
						this.ParameterDict.Add(ConduitConnectable.BendRadiusParameterName, bendRadius);
						this.ParameterDict.Add(ConduitConnectable.ConduitLengthParameterName, conduitLength);
						this.ParameterDict.Add(ConduitConnectable.NominalDiameterParameterName, diameterParameter.AsDouble());
						this.ParameterDict.Add(ConduitConnectable.OutsideDiameterParameterName, outsideDiameterParameter.AsDouble());

						// Centerline length is the arc (angle in radians times radius) plus the
						// straight conduit length at each end: angle 1.5708, radius 0.5 and
						// conduit length 0.1 give 0.7854 + 0.2 = 0.9854.
						double length = (angle * bendRadius) + (2.0 * conduitLength);

						// A zero result, for example zero angle with no conduit length, falls back
						// to the connection-point length.
						if (length.Equals(0.0))
						{
							length = CalculateCenterlineLengthUsingConnectionPoints();
						}

						this.ParameterDict.Add(LengthParameterName, length);
						this.FittingType = FittingType.Bend;
					}
					else if (diameterParameter != null && outsideDiameterParameter != null)
					{
						this.ParameterDict.Add(ConduitConnectable.NominalDiameterParameterName, diameterParameter.AsDouble());
						this.ParameterDict.Add(ConduitConnectable.OutsideDiameterParameterName, outsideDiameterParameter.AsDouble());
						this.ParameterDict.Add(LengthParameterName, this.CalculateCenterlineLengthUsingConnectionPoints());
						this.FittingType = FittingType.Union;
					}
				}
				else if (element is FlexPipe &&
					 	 element.Category != null &&
						 element.Category.Id.GetValue_Integer().Equals((int)BuiltInCategory.OST_FlexPipeCurves))
				{
					// Flexible pipes read a single Diameter parameter for both nominal and outside
					// diameter, and no mapping is consulted for them.
					this.FamilyName = this.Description;

					string diameterParameterName = "Diameter";
					string lengthParameterName = LengthParameterName;
					string outsideDiameterParameterName = "Diameter";

					Parameter offsetParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, "Offset", false);

					if (offsetParameter != null)
					{
						this.ParameterDict.Add("Offset", offsetParameter.AsDouble());
					}

					Parameter diameterParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, diameterParameterName, false);
					Parameter lengthParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, lengthParameterName, false);
					Parameter outsideDiameterParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, outsideDiameterParameterName, false);

					if (diameterParameter != null && lengthParameter != null && outsideDiameterParameter != null)
					{
						this.ParameterDict.Add(NominalDiameterParameterName, diameterParameter.AsDouble());

						// Unlike straight conduit, a zero length is stored unchanged here.
						double length = lengthParameter.AsDouble();

						this.ParameterDict.Add(LengthParameterName, length);
						this.ParameterDict.Add(OutsideDiameterParameterName, outsideDiameterParameter.AsDouble());
						this.FittingType = FittingType.Straight;
					}
					else
					{
						Log.Instance.Error(element.Id.ToString() + ": Unknown flex pipe part type.");
					}
				}

				// Applies to every element kind; the material specification is stored only when it
				// has a non-empty string value.
				Parameter materialSpecificationParameter = MelleVik.Common.ParameterHelper.LookupParameter(element, ParameterName.MaterialSpecification, true);

				if (materialSpecificationParameter != null && materialSpecificationParameter.HasValue && !string.IsNullOrEmpty(materialSpecificationParameter.AsString()))
				{
					this.ParameterDict.Add(ParameterName.MaterialSpecification, materialSpecificationParameter.AsString());
				}

				this.Attachments = new List<SydeNor.MepSystems.Model.IAttachment>();

				// The instance registers itself under its unique id before attachments are
				// computed, so CalculateAttachments receives a collection that already holds it;
				// an id already present stays mapped to the earlier instance.
				if (systemGraphCollection != null)
				{
					if (!systemGraphCollection.ConnectableDict.ContainsKey(this.UniqueId))
					{
						systemGraphCollection.ConnectableDict.Add(this.UniqueId, this);
					}

					this.Attachments = CalculateAttachments(element, systemGraphCollection, systemMappingManager, projectSettings);
				}
			}
		}

		/// <summary>
		/// Returns "Bend Angle" when the element has that parameter, otherwise "Angle"; it reads
		/// Element, so it only works once the constructor has set it.
		/// </summary>
		private string GetAngleParameterName()
		{
			string angleParameterName = AngleParameterName;

			if (MelleVik.Common.ParameterHelper.ParameterExists(Element, "Bend Angle"))
			{
				angleParameterName = "Bend Angle";
			}

			return angleParameterName;
		}

		/// <summary>
		/// Computed once per instance, so later model changes are not reflected. Only End
		/// connectors contribute, which leaves out Curve connectors; the factory treats exactly two
		/// points as a run segment and more than two as a branch.
		/// </summary>
		public override List<Point> GetConnectionPoints()
		{
			if (this.connectionPointList == null)
			{
				this.connectionPointList = new List<Point>();

				ConnectorManager connectorManager = this.GetConnectorManager();

				if (connectorManager != null)
				{
					foreach (Connector connector in BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(connectorManager, true))
					{
						if (connector.ConnectorType == ConnectorType.End)
						{
							this.connectionPointList.Add(new Point(connector.Origin.X, connector.Origin.Y, connector.Origin.Z));
						}
					}
				}
			}

			return this.connectionPointList;
		}

		/// <summary>
		/// Tries the element as Conduit, then as a FamilyInstance with an MEP model, then as any
		/// MEPCurve, which also covers FlexPipe; returns null when none applies.
		/// </summary>
		internal override ConnectorManager GetConnectorManager()
		{
			ConnectorManager connectorManager = null;

			Conduit conduit = this.Element as Conduit;

			if (conduit != null)
			{
				connectorManager = conduit.ConnectorManager;
			}
			else
			{
				FamilyInstance famInst = this.Element as FamilyInstance;

				if (famInst != null && famInst.MEPModel != null)
				{
					connectorManager = famInst.MEPModel.ConnectorManager;
				}
				else
				{
					MEPCurve mepCurve = this.Element as MEPCurve;

					if (mepCurve != null)
					{
						connectorManager = mepCurve.ConnectorManager;
					}
				}
			}

			return connectorManager;
		}

		/// <summary>
		/// Stored only for bends, so straights, unions and unknown parts report 0.
		/// </summary>
		public override double BendAngle
		{
			get
			{
				if (this.ParameterDict.ContainsKey(AngleParameterName))
				{
					return (double)this.ParameterDict[AngleParameterName];
				}

				return 0.0;
			}
		}

		public override double BendRadius
		{
			get
			{
				if (this.ParameterDict.ContainsKey(BendRadiusParameterName))
				{
					return (double)this.ParameterDict[BendRadiusParameterName];
				}

				return 0.0;
			}
		}

		/// <summary>
		/// Sections are circular, so height equals the outside diameter returned by Width.
		/// </summary>
		public override double Height
		{
			get
			{
				return this.Width;
			}
		}

		public override double Length
		{
			get
			{
				if (this.ParameterDict.ContainsKey(LengthParameterName))
				{
					return (double)this.ParameterDict[LengthParameterName];
				}

				return 0.0;
			}
		}

		public override SystemType SystemType
		{
			get
			{
				return SystemType.Conduit;
			}
		}

		/// <summary>
		/// Reads the Nominal Diameter key, which for straight conduit was filled from the
		/// trade-size parameter.
		/// </summary>
		public override double TradeSize
		{
			get
			{
				if (this.ParameterDict.ContainsKey(NominalDiameterParameterName))
				{
					return (double)this.ParameterDict[NominalDiameterParameterName];
				}

				return 0.0;
			}
		}

		/// <summary>
		/// Only straight conduit and flex pipes store an offset.
		/// </summary>
		public override double Offset
		{
			get
			{
				if (this.ParameterDict.ContainsKey("Offset"))
				{
					return (double)this.ParameterDict["Offset"];
				}

				return 0.0;
			}
		}

		/// <summary>
		/// Meant to run once every connectable exists in the dictionary. For each connected
		/// connector it appends one Connection per referenced element that is present in
		/// connectables, skipping unknown neighbours; connections are appended, so a second call
		/// adds duplicates.
		/// </summary>
		public override void UpdateConnections(Dictionary<string, ConnectableBase> connectables)
		{
			ConnectorManager connectorManager = this.GetConnectorManager();

			if (connectorManager != null)
			{
                foreach (Connector connector in BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(connectorManager, true))
				{
					if (SystemGraphHelper.IsConnectorConnected(connector))
					{
						foreach (Connector refConnector in connector.AllRefs)
						{
							string refUniqueId = refConnector.Owner.UniqueId;

							// References that point back to this element itself are skipped.
							if (refUniqueId != this.Element.UniqueId && connectables.ContainsKey(refUniqueId))
							{
								ConnectableBase connectable = connectables[refUniqueId];

								if (connectable != null)
								{
									Connection connection = new Connection();
									connection.Connectable1 = this;
									connection.Connectable2 = connectable;
									// A link made through a Curve connector, one attached along
									// the conduit body, is a tap; a link through an end connector
									// is a union.
									connection.ConnectionType = connector.ConnectorType == ConnectorType.Curve ? ConnectionType.Tap : ConnectionType.Union;
									// The connection point is the midpoint of the two connector
									// origins, e.g. (0,0,0) and (0,0,0.02) give (0,0,0.01).
									connection.Point = new Point((connector.Origin.X + refConnector.Origin.X) / 2, (connector.Origin.Y + refConnector.Origin.Y) / 2, (connector.Origin.Z + refConnector.Origin.Z) / 2);
									this.Connections.Add(connection);

									// If the neighbour has already recorded its side of this link,
									// the two sides are made to agree, and a tap on either side
									// makes both taps. Only the first matching back-connection is
									// examined.
									foreach (Connection refConnection in connectable.Connections)
									{
										if (refConnection.Connectable2 != null && refConnection.Connectable2.UniqueId == this.UniqueId)
										{
											if (refConnection.ConnectionType == ConnectionType.Tap)
											{
												connection.ConnectionType = ConnectionType.Tap;
											}
											else if (connection.ConnectionType == ConnectionType.Tap)
											{
												refConnection.ConnectionType = ConnectionType.Tap;
											}

											break;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		public override string GetSectionType()
		{
			return "Circular Pipe";
		}

		/// <summary>
		/// Width is the stored outside diameter, which for fittings comes from Fitting Outside
		/// Diameter by default.
		/// </summary>
		public override double Width
		{
			get
			{
				if (this.ParameterDict.ContainsKey(ConduitConnectable.OutsideDiameterParameterName))
				{
					return (double)this.ParameterDict[ConduitConnectable.OutsideDiameterParameterName];
				}

				return 0.0;
			}
		}

		/// <summary>
		/// Conduit sections here carry no wrap, so this is always 0.
		/// </summary>
		public override double WrapThickness
		{
			get
			{
				return 0.0;
			}
		}
	}
}
