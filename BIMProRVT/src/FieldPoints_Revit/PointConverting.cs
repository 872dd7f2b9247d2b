/*
 * Converts field point family instances in the open Revit model between the FabPro_FieldPoint
 * family and the GTP point family, in either direction. RunPointConverting gathers points from the
 * selection, including FabPro_FieldPoint instances nested inside selected families, or else from
 * the active view. It wraps each point as a FieldPoint after setting FieldPoint's static
 * coordinate settings, and lets RunPointConvertingDlg pick the points and the direction. One
 * transaction then changes each chosen instance's type and copies number, id, description, role,
 * type and owner between the two families' parameters. The BIMPro direction takes apart the
 * "number|id" values and "_type" description suffixes that the APL direction writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.FieldPoints.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;
using BradeLia.Common.Enumerations;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;

namespace FieldPoints_Revit
{
	internal class PointConverting
	{
		internal UIDocument ActiveUIDoc
		{
			get
			{
                return Command.ActiveUIDoc;
			}
		}
		internal Autodesk.Revit.DB.View ActiveView
		{
			get
			{
                return Command.ActiveView;
			}
		}
		internal Document Doc
		{
			get
			{
                return Command.Doc;
			}
		}
		internal string SettingsFolderPath
		{
			get
			{
                return Command.SettingsFolderPath;
			}
		}
		internal bool HasUI
		{
			get
			{
                return Command.HasUI;
			}
		}
        /// <summary>
        /// Built lazily from Doc on first use and cached in _elementPool for the life of this
        /// object; while Doc is null it returns null and builds nothing, so a later call can still
        /// create it.
        /// </summary>
        internal BIMProElementPool ElementPool
        {
            get
            {
                if (this._elementPool == null && Doc != null)
                {
                    this._elementPool = new BIMProElementPool(Doc);
                }
                return this._elementPool;
            }
        }
        public PointConverting(IBradeliaCommand_Revit command)
		{
			this.Command = command;
		}
		internal Result RunPointConverting()
		{
			Log.Instance.Info("RunPointConverting start");
			Log.Instance.Info(ParameterNames.GetLogRevitModel(this.ActiveUIDoc));
			Log.Instance.Info(ParameterNames.GetLogCommandView(this.ActiveUIDoc));
			// Every FamilySymbol in the document is loaded once here; the APL branch later filters
			// this same list for GTP types, so types loaded after this point are not seen.
			List<FamilySymbol> availableFamilySymbols = new FilteredElementCollector(this.ActiveUIDoc.Document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList<FamilySymbol>();
			// A loaded GTP type is required before either direction can run; the variable is
			// reused later in the APL branch to hold the target type for each point.
			FamilySymbol gtpFamily = availableFamilySymbols.FirstOrDefault((FamilySymbol p) => p.FamilyName == "GTP");
			if (gtpFamily == null)
            {
                TaskDialog.Show("Error", "No Autodesk Point Layout Family is Loaded.  Please load the correct family and try again.");
				Log.Instance.Info("runPointConverting failed");
				return Result.Succeeded;
			}
			List<FamilyInstance> selectedPointsUnfiltered = this.ActiveUIDoc.GetSelectedElements(false).Where((Element p) => p is FamilyInstance).Cast<FamilyInstance>().ToList<FamilyInstance>();
			List<FamilyInstance> selectedPoints = selectedPointsUnfiltered.Where((FamilyInstance p) => p.Symbol != null && p.Category != null && p.Category.Id.GetValue_Integer() == -2000151 && p.Symbol.FamilyName == "FabPro_FieldPoint" || p.Symbol.FamilyName == "GTP").ToList<FamilyInstance>();
            List<Tuple<FamilyInstance, FamilyInstance>> nestedPoints = new List<Tuple<FamilyInstance, FamilyInstance>>();
			// Selected instances that are not field points themselves are opened as family
			// documents with EditFamily, and each FabPro_FieldPoint instance nested inside is
			// paired with its host instance (Item1 host, Item2 nested).
			foreach (FamilyInstance selectedPoint in selectedPointsUnfiltered.Except(selectedPoints))
			{
				Family family = selectedPoint.Symbol.Family;
				if (family != null)
				{
					Document familyDoc = this.ActiveUIDoc.Document.EditFamily(family);
					List<FamilyInstance> nestedFamilyInstances = FieldPoints.Revit.NestedFamilyUtils.GetFilteredNestedFamilyInstances("FabPro_FieldPoint", "FabPro_FieldPoint", familyDoc, false);
					if (nestedFamilyInstances.Count > 0)
					{
						foreach (FamilyInstance nested in nestedFamilyInstances)
						{
							nestedPoints.Add(new Tuple<FamilyInstance, FamilyInstance>(selectedPoint, nested));
						}
					}
				}
			}
			// When the selection yields nothing, the collector falls back to all matching
			// instances visible in the active view; nested points are not searched in this
			// fallback.
			if (selectedPoints.Count == 0 && nestedPoints.Count == 0)
			{
				selectedPoints = new FilteredElementCollector(this.ActiveUIDoc.Document, this.ActiveUIDoc.ActiveView.Id).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList<FamilyInstance>().Where((FamilyInstance p) => p.Symbol != null && p.Category != null && p.Category.Id.GetValue_Integer() == -2000151 && p.Symbol.FamilyName == "FabPro_FieldPoint" || p.Symbol.FamilyName == "GTP").ToList<FamilyInstance>();
			}
            // Coordinate system, coordinate getter, precision and units are set on the FieldPoint
            // type itself rather than on an instance, so they are shared by every FieldPoint and
            // stay in effect after this command returns.
            List<ObroLix.FieldPoints.FieldPoint> points = new List<ObroLix.FieldPoints.FieldPoint>();
            ObroLix.FieldPoints.PointReportCoordinateSystem_Revit pointReportCoordinateSystem_Revit = new ObroLix.FieldPoints.PointReportCoordinateSystem_Revit(this.Doc);
			ObroLix.FieldPoints.FieldPoint.CoordinateSystem = "ProjectBasePoint";
            ObroLix.FieldPoints.FieldPoint.SetCoordGetter(new Func<XYZ, string, bool, XYZ>(pointReportCoordinateSystem_Revit.CoordGetter));
            ObroLix.FieldPoints.FieldPoint.SetPrecision(9);
			ObroLix.FieldPoints.FieldPoint.SetConversionFactor(ObroLix.FieldPoints.PointReportUnits.DecimalFeet);
			// FieldPoint.Create can return null, and such instances are left out; every point kept
			// is flagged with Selection set to true before the dialog opens.
			foreach (FamilyInstance pt in selectedPoints)
            {
                ObroLix.FieldPoints.FieldPoint fieldPoint = ObroLix.FieldPoints.FieldPoint.Create(pt);
				if (fieldPoint != null)
				{
					fieldPoint.Selection = true;
					points.Add(fieldPoint);
				}
			}
            // Nested points are created from the host and nested instance together, through the
            // two-argument Create overload.
            foreach (Tuple<FamilyInstance, FamilyInstance> nestedPoint in nestedPoints)
            {
                ObroLix.FieldPoints.FieldPoint fieldPoint = ObroLix.FieldPoints.FieldPoint.Create(nestedPoint.Item1, nestedPoint.Item2);
				if (fieldPoint != null)
				{
					fieldPoint.Selection = true;
					points.Add(fieldPoint);
				}
			}
			// Reached when nothing was selected or visible, or when every Create call returned
			// null.
			if (points.Count == 0)
			{
                TaskDialog.Show("Error - No Field Points", "Please select or input some field points into the model.");
				return Result.Succeeded;
			}
            RunPointConvertingDlg convertDlg = new RunPointConvertingDlg(this.ActiveUIDoc.Document, points);
			convertDlg.ShowDialog();
			// DialogResult is a nullable bool, so a dialog closed without an explicit true (null
			// or false) ends the command with no changes.
			if (!convertDlg.DialogResult.GetValueOrDefault())
			{
				return Result.Succeeded;
			}
			List<ObroLix.FieldPoints.FieldPoint> convertPts = convertDlg.SelectedPoints;
			ObroLix.FieldPoints.ConversionType convertType = convertDlg.ConversionType;
			if (convertPts == null || convertPts.Count == 0 || convertType == ObroLix.FieldPoints.ConversionType.None)
			{
				Log.Instance.Info("runPointConverting failed");
				return Result.Succeeded;
			}
			// All type changes and parameter writes share this single transaction, so a failure
			// part way through rolls back every point, not only the current one.
			using (Transaction t = new Transaction(this.ActiveUIDoc.Document, "Field Points Conversion"))
			{
				t.Start();
				try
				{
					// The FabPro type is looked up before the branch so both directions see it;
					// Activate changes the document and therefore has to run inside the started
					// transaction.
					FamilySymbol bimproFieldPoint = FamilyUtils.GetFamilySymbol(this.ActiveUIDoc.Document, "FabPro_FieldPoint.rfa", "FabPro_FieldPoint");
					if (bimproFieldPoint != null && !bimproFieldPoint.IsActive)
					{
						bimproFieldPoint.Activate();
					}
					switch (convertType)
					{
					case ObroLix.FieldPoints.ConversionType.BIMPro:
						// Without the product family no point can take its type, so the user is told
						// and nothing is converted.
						if (bimproFieldPoint == null)
						{
							TaskDialog.Show("Error", "The BIMPro Field Point Family could not be loaded.  Please load the correct family and try again.");
							break;
						}
						foreach (ObroLix.FieldPoints.FieldPoint convertPt in convertPts)
						{
							FamilyInstance fi = convertPt.GetFamilyInstance();
							// Instances already of the FabPro_FieldPoint family are skipped, so
							// running the conversion twice leaves them untouched.
							if (!fi.Symbol.FamilyName.Equals("FabPro_FieldPoint"))
							{
								string pointStatus = string.Empty;
								string pointNumber = string.Empty;
								string uniqueId = string.Empty;
								string description = string.Empty;
								string pointTypeName = string.Empty;
								string ownerId = string.Empty;
                                // Each value is read with AsString first and, when that gives null
                                // or empty, with AsValueString, which covers parameters stored as
                                // numbers or ids; a missing parameter leaves the value as
                                // string.Empty.
                                Parameter pointRoleParameter = fi.LookupParameter("PointRole");
								if (pointRoleParameter != null)
								{
									pointStatus = pointRoleParameter.AsString();
								}
								if (pointRoleParameter != null && string.IsNullOrEmpty(pointStatus))
								{
									pointStatus = (pointRoleParameter.AsValueString() ?? string.Empty);
								}
                                Parameter pointNumberParameter = fi.LookupParameter("PointNumber");
								if (pointNumberParameter != null)
								{
									pointNumber = pointNumberParameter.AsString();
								}
								if (pointNumberParameter != null && string.IsNullOrEmpty(pointNumber))
								{
									pointNumber = (pointNumberParameter.AsValueString() ?? string.Empty);
								}
								// Splits at the first "|", the reverse of the APL join below:
								// "A12|abc" gives pointNumber "A12" and uniqueId "abc"; a number
								// with no "|" keeps uniqueId empty.
								if (!string.IsNullOrEmpty(pointNumber) && pointNumber.Contains("|"))
								{
									int idx = pointNumber.IndexOf("|");
									uniqueId = pointNumber.Substring((idx + 1));
									pointNumber = pointNumber.Substring(0, idx);
								}
                                Parameter pointMaterialParameter = fi.LookupParameter("PointElement");
								if (pointMaterialParameter != null)
								{
									ownerId = pointMaterialParameter.AsString();
								}
								if (pointMaterialParameter != null && string.IsNullOrEmpty(ownerId))
								{
									ownerId = (pointMaterialParameter.AsValueString() ?? string.Empty);
								}
                                Parameter pointDescriptionParameter = fi.LookupParameter("PointDescription");
								if (pointDescriptionParameter != null)
								{
									description = pointDescriptionParameter.AsString();
								}
								if (pointDescriptionParameter != null && string.IsNullOrEmpty(description))
								{
									description = (pointDescriptionParameter.AsValueString() ?? string.Empty);
								}
								// The point type is recovered from fi.Name together with a "_"
								// plus type-description suffix that the APL direction appends;
								// when the suffix matches, everything from the last "_" is cut, so
								// "Riser_" plus the Hanger description becomes "Riser".
								if (fi.Name == "Generic Pt")
								{
                                    if (description.EndsWith("_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Hanger)))
                                    {
                                        description = description.Substring(0, description.LastIndexOf("_"));
                                        pointTypeName = EnumExtensions.GetDescription(FieldPoints.FieldPointType.Hanger);
                                    }
                                    else if (description.EndsWith("_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Slab)))
                                    {
                                        description = description.Substring(0, description.LastIndexOf("_"));
                                        pointTypeName = EnumExtensions.GetDescription(FieldPoints.FieldPointType.Slab);
                                    }
                                    else if (description.EndsWith("_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Survey)))
                                    {
                                        description = description.Substring(0, description.LastIndexOf("_"));
                                        pointTypeName = EnumExtensions.GetDescription(FieldPoints.FieldPointType.Survey);
                                    }
                                    else
                                    {
                                        // A Generic Pt with no recognised suffix keeps its whole
                                        // description and takes its type from the FieldPoint,
                                        // which matches the APL None case writing the description
                                        // without a suffix.
                                        pointTypeName = EnumExtensions.GetDescription(convertPt.PointType);
                                    }
                                }
								else if (fi.Name == "Hanger Pt" || fi.Name == "BRATERIO Hanger Pt")
								{
                                    if (description.EndsWith("_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Hanger)))
                                    {
                                        description = description.Substring(0, description.LastIndexOf("_"));
                                        pointTypeName = EnumExtensions.GetDescription(FieldPoints.FieldPointType.Hanger);
                                    }
                                }
								else if (fi.Name == "Control Pt")
								{
                                    if (description.EndsWith("_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Control)))
                                    {
                                        description = description.Substring(0, description.LastIndexOf("_"));
                                    }
                                    // Control Pt is always given the Control type, whether or not
                                    // the suffix was present.
                                    pointTypeName = EnumExtensions.GetDescription(FieldPoints.FieldPointType.Control);
                                }
								else if (fi.Name == "Sleeve Pt")
								{
                                    if (description.EndsWith("_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Penetration)))
                                    {
                                        description = description.Substring(0, description.LastIndexOf("_"));
                                        pointTypeName = EnumExtensions.GetDescription(FieldPoints.FieldPointType.Penetration);
                                    }
                                    else if (description.EndsWith("_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Sleeve)))
                                    {
                                        description = description.Substring(0, description.LastIndexOf("_"));
                                        pointTypeName = EnumExtensions.GetDescription(FieldPoints.FieldPointType.Sleeve);
                                    }
                                }
								// Pipe, Duct and Electrical types all map back to the Layout type,
								// matching the APL Layout case that picks one of these three by
								// the owner's MEP kind.
								if (fi.Name == "Pipe Pt" || fi.Name == "Duct Pt" || fi.Name == "Electrical Pt")
								{
                                    if (description.EndsWith("_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Layout)))
                                    {
                                        description = description.Substring(0, description.LastIndexOf("_"));
                                    }
									pointTypeName = EnumExtensions.GetDescription(FieldPoints.FieldPointType.Layout);
								}
								// Every value was read above, before the type change, so it comes
								// from the parameters of the instance's old family; the new values
								// are then written through shared-parameter GUIDs, and the
								// null-conditional skips any parameter the FabPro type lacks.
								fi.ChangeTypeId(bimproFieldPoint.Id);
                                fi.get_Parameter(FpPointType.GUID)?.Set(pointTypeName);
                                fi.get_Parameter(FpPointName.GUID)?.Set(pointNumber);
                                fi.get_Parameter(FpPointId.GUID)?.Set(uniqueId);
                                fi.get_Parameter(FpPointDescription.GUID)?.Set(description);
                                fi.get_Parameter(m_point_status.GUID)?.Set(pointStatus);
                                // The owner id goes through
                                // GetPotentiallyDepricatedFamilyParameter with FpOwnerId instead
                                // of a direct GUID lookup; a null result skips the write.
                                ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(FpOwnerId, fi)?.Set(ownerId);
							}
						}
                        break;
					case ObroLix.FieldPoints.ConversionType.APL:
                        // Only GTP types from the list gathered at the start are candidates; each
                        // case below picks one of them by type name.
                        List<FamilySymbol> allFieldPointTypes = availableFamilySymbols.Where((FamilySymbol p) => p.FamilyName == "GTP").ToList<FamilySymbol>();
                        foreach (ObroLix.FieldPoints.FieldPoint convertPt in convertPts)
						{
							FamilyInstance fi = convertPt.GetFamilyInstance();
							// Instances that are already GTP are skipped.
							if (fi.Symbol.FamilyName.Equals("GTP"))
							{
								continue;
							}
							string ownerId = convertPt.OwnerId;
							string name = convertPt.Name;
							// Name and ID are packed into a single PointNumber value, e.g. Name
							// "A12" with ID "abc" becomes "A12|abc"; a blank ID leaves the name
							// alone.
							if (!string.IsNullOrWhiteSpace(convertPt.ID))
							{
								name = name + "|" + convertPt.ID;
							}
							string description = string.Empty;
							string pointRole = convertPt.Status;
							string pointType = convertPt.PointType.GetDescription();
							switch (convertPt.PointType)
							{
							case FieldPoints.FieldPointType.None:
                                gtpFamily = allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "Generic Pt");
								description = convertPt.Description;
								break;
							case FieldPoints.FieldPointType.Control:
                                gtpFamily = allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "Control Pt");
								description = convertPt.Description + "_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Control);
								break;
							case FieldPoints.FieldPointType.Hanger:
                                // Hanger points prefer the Generic Pt type, then Hanger Pt, then
                                // BRATERIO Hanger Pt, using the first of these that is loaded.
                                FamilySymbol hangerPointFamily = allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "Generic Pt");
								if (hangerPointFamily == null)
								{
									FamilySymbol hangerPtFamily = allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "Hanger Pt");
									hangerPointFamily = (hangerPtFamily ?? allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "BRATERIO Hanger Pt"));
								}
								gtpFamily = hangerPointFamily;
								description = convertPt.Description + "_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Hanger);
								break;
							case FieldPoints.FieldPointType.Layout:
                                // OwnerId is parsed as an integer element id; a value
                                // Convert.ToInt32 cannot parse throws, and the catch below then
                                // rolls back the whole conversion.
                                ElementId mepId = ElementIdUtils.New(Convert.ToInt32(convertPt.OwnerId));
                                BIMProElement_Revit element = BIMProElement_Revit.Create(this.ActiveUIDoc.Document.GetElement(mepId), this.ElementPool);
								// An owner that cannot be resolved into a BIMProElement_Revit
								// skips only this point and leaves its type unchanged.
								if (element == null)
								{
									continue;
								}
								// A point whose owner is of another kind matches no type and is left as it is.
								gtpFamily = null;
								if (element.MepType == MepType.Pipe)
								{
                                    gtpFamily = allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "Pipe Pt");
								}
								else if (element.MepType == MepType.Duct)
								{
                                    gtpFamily = allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "Duct Pt");
								}
								else if (element.MepType == MepType.Conduit || element.MepType == MepType.CableTray)
								{
                                    gtpFamily = allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "Electrical Pt");
								}
								description = convertPt.Description + "_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Layout);
								break;
							case FieldPoints.FieldPointType.Penetration:
                                gtpFamily = allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "Sleeve Pt");
								description = convertPt.Description + "_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Penetration);
								break;
							case FieldPoints.FieldPointType.Slab:
                                gtpFamily = allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "Generic Pt");
								description = convertPt.Description + "_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Slab);
								break;
							case FieldPoints.FieldPointType.Sleeve:
                                gtpFamily = allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "Sleeve Pt");
								description = convertPt.Description + "_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Sleeve);
								break;
							case FieldPoints.FieldPointType.Survey:
                                gtpFamily = allFieldPointTypes.FirstOrDefault((FamilySymbol p) => p.Name == "Generic Pt");
								description = convertPt.Description + "_" + EnumExtensions.GetDescription(FieldPoints.FieldPointType.Survey);
								break;
							}
							// When no matching type is loaded the point is left as it is.
							if (gtpFamily != null)
							{
								if (!gtpFamily.IsActive)
								{
									gtpFamily.Activate();
								}
								fi.ChangeTypeId(gtpFamily.Id);
                                fi.get_Parameter(FpPointType.GUID)?.Set(pointType);
                                fi.LookupParameter("PointNumber")?.Set(name);
                                fi.LookupParameter("PointDescription")?.Set(description);
                                fi.LookupParameter("PointRole")?.Set(pointRole);
                                fi.LookupParameter("PointElement")?.Set(ownerId);
							}
                        }
						break;
					}
					// Committed once, after every chosen point has been handled, including when
					// the BIMPro branch stopped because its type could not be found.
					t.Commit();
				}
				catch (Exception ex)
				{
					// Nothing was converted: the user is told, and the command reports the failure.
					Log.Instance.Error(ex);
					TaskDialog.Show("Error", string.Concat("Field Points Failed to Convert; no point was changed.\n", ex.Message));
					return Result.Failed;
				}
                // Succeeded is returned after a commit even if some points were skipped because no
                // matching type or owner was found.
                return Result.Succeeded;
			}
		}
		/// <summary>
		/// The source of the document, view, UI flag and settings folder returned by the properties
		/// above.
		/// </summary>
		private readonly IBradeliaCommand_Revit Command;
        private BIMProElementPool _elementPool;
	}
}
