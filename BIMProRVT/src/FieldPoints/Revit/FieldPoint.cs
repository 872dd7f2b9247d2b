/*
 * Wraps a Revit family instance as an IFieldPoint by copying its location and its shared-parameter
 * values (ID, name, description, type, owner and status) into the interface's properties at
 * construction. One constructor reads a directly placed field point. The other handles a point
 * nested inside a parent family instance: it maps the point's position through the parent's
 * transform and, when the nested point lives in a family document, reads each value from the
 * parent parameter associated with it. The two display properties special-case instances of the
 * "GTP" family, which only the first constructor can trigger because the nested one leaves
 * FieldPointInstance unset.
 */
using Autodesk.Revit.DB;
using FieldPoints.Revit;
using Microsoft.Win32;
using BradeLia.Data;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using System;
using System.Dynamic;
using System.Linq;
using System.Reflection.Emit;
using System.Resources;

namespace FieldPoints.Revit
{
    class FieldPoint : IFieldPoint
    {
        /// <summary>
        /// The Revit instance this point was read from; only the top-level constructor sets it, so
        /// it is null for nested points and the display properties then fall back to the stored
        /// values.
        /// </summary>
        public FamilyInstance FieldPointInstance;

        /// <summary>
        /// Every value comes from the instance's own parameters, looked up by the shared-parameter
        /// GUIDs in KeyDefs; a missing parameter yields null through the ?. chain rather than
        /// throwing.
        /// </summary>
        public FieldPoint(FamilyInstance fieldPointInstance, Autodesk.Revit.DB.Document doc)
        {
            FieldPointInstance = fieldPointInstance;

            // An instance that has no LocationPoint is placed at the origin instead of failing.
            XYZ location = (fieldPointInstance.Location as LocationPoint)?.Point ?? XYZ.Zero;

            string idParameter = fieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointId.GUID)?.AsString();
            string description = fieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointDescription.GUID)?.AsString();
            string name = fieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointName.GUID)?.AsString();
            // The stored type string is parsed by GetEnum, and a missing parameter or a null parse
            // result collapses to FieldPointType.None.
            FieldPointType type = (fieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointType.GUID)?.AsString()).GetEnum<FieldPointType>() ?? FieldPointType.None;
            // Owner ID goes through GetPotentiallyDepricatedFamilyParameter rather than
            // get_Parameter, unlike the other values here.
            string ownerId = ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(KeyDefs.BIMPro.FpOwnerId, fieldPointInstance)?.AsString();


            // Status is stored as description text, so the enum value is found by matching the
            // parameter's string against each FieldPointStatus description rather than by parsing
            // the enum name, as the nested constructor does.
            var descriptionMap = EnumExtensions.GetDescriptionMap<FieldPointStatus>();
            string _statusString = fieldPointInstance.get_Parameter(KeyDefs.BIMPro.m_point_status.GUID)?.AsString();
            FieldPointStatus _status = descriptionMap.Where(x => x.Value == _statusString).FirstOrDefault().Key;


            // 1. Location
            X = new BradeLia.Maths.Units.Length(location.X, false);             
            Y = new BradeLia.Maths.Units.Length(location.Y, false);
            Z = new BradeLia.Maths.Units.Length(location.Z, false);
            // 2. Other Info
            ID = fieldPointInstance.Id.GetValue_Integer();
            IDParameter = idParameter;
            // Double quote characters are stripped from description and name; a null value stays
            // null.
            Description = description?.Replace("\"", string.Empty);
            Name = name?.Replace("\"", string.Empty);
            PointType = type;
            OwnerId = ownerId;
            // 3. Info regarding wherre this point comes from
            Nested = false;
            Host = string.Empty;
            // 4. Status
            Status = _status;
        }


        /// <summary>
        /// Contructor for nested point
        /// </summary>
        /// <param name="parentInstance"></param>
        /// <param name="nestedFieldPointInstance"></param>
        public FieldPoint(FamilyInstance parentInstance, FamilyInstance nestedFieldPointInstance)
        {
            // Both total transforms are taken so the nested point's origin can be carried into the
            // parent's placement; for example, a nested origin at (1,0,0) inside a parent rotated
            // 90° about Z and moved to (10,0,0) lands at (10,1,0).
            Autodesk.Revit.DB.Transform parentTransform = parentInstance.GetTotalTransform();
            Autodesk.Revit.DB.Transform nestedTransform = nestedFieldPointInstance.GetTotalTransform();

            // The nested origin is mapped through the parent's full transform, so the parent's
            // rotation is applied as well as its translation.
            XYZ location = parentTransform.OfPoint(nestedTransform.Origin);

            // First readout individual properties
            string idParameter = string.Empty;
            // These defaults hold when a value cannot be resolved; the family-document path below
            // can still overwrite them with null when the parent lacks the named parameter.
            string description = string.Empty;
            string name = string.Empty;
            FieldPointType type = FieldPointType.None;
            string ownerId = string.Empty;

            // A nested point records the parent's family name as its host.
            Nested = true;                                                  // Tell that it is nested
            Host = parentInstance.Symbol.Family.Name;                       // Get the host name
            FieldPointStatus status = FieldPointStatus.None;

            // In a family document the nested instance's parameters may be driven by parameters of
            // that family, so each value is read from the parent instance under the associated
            // family parameter's name. Each of the six lookups follows the same null-checked
            // chain: nested parameter, then associated family parameter, then the parent parameter
            // with that name.
            if (nestedFieldPointInstance.Document.IsFamilyDocument)
            {
                Parameter idParameter_FLEX = nestedFieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointId.GUID);
                if(idParameter_FLEX != null)
                {
                    // GetAssociatedFamilyParameter returns null when the nested parameter is not
                    // linked to a family parameter, and the default above is then kept.
                    FamilyParameter a_idParameter = nestedFieldPointInstance.Document.FamilyManager.GetAssociatedFamilyParameter(idParameter_FLEX);
                    if(a_idParameter != null)
                    {
                        // The parent lookup is by definition name, not GUID, so it depends on the
                        // parent family exposing a parameter with exactly that name.
                        idParameter = parentInstance.LookupParameter(a_idParameter.Definition.Name)?.AsString();
                    }
                }

                Parameter description_FLEX = nestedFieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointDescription.GUID);
                if(description_FLEX != null)
                {
                    FamilyParameter a_description = nestedFieldPointInstance.Document.FamilyManager.GetAssociatedFamilyParameter(description_FLEX);
                    if (a_description != null)
                    {
                        description = parentInstance.LookupParameter(a_description.Definition.Name)?.AsString();
                    }
                }

                Parameter name_FLEX = nestedFieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointName.GUID);
                if(name_FLEX != null)
                {
                    FamilyParameter a_name = nestedFieldPointInstance.Document.FamilyManager.GetAssociatedFamilyParameter(name_FLEX);
                    if(a_name != null)
                    {
                        name = parentInstance.LookupParameter(a_name.Definition.Name)?.AsString();
                    }
                }

                Parameter pointType_FLEX = nestedFieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointType.GUID);
                if(pointType_FLEX != null)
                {
                    FamilyParameter a_pointType = nestedFieldPointInstance.Document.FamilyManager.GetAssociatedFamilyParameter(pointType_FLEX);
                    if(a_pointType != null)
                    {
                        type = (parentInstance.LookupParameter(a_pointType.Definition.Name)?.AsString()).GetEnum<FieldPointType>() ?? FieldPointType.None;
                    }
                }

                // The owner ID uses the same deprecated-aware lookup as the top-level constructor
                // before following the association.
                Parameter ownerId_FLEX = ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(KeyDefs.BIMPro.FpOwnerId, nestedFieldPointInstance);
                if(ownerId_FLEX != null)
                {
                    FamilyParameter a_ownerId = nestedFieldPointInstance.Document.FamilyManager.GetAssociatedFamilyParameter(ownerId_FLEX);
                    if(a_ownerId != null)
                    {
                        ownerId = parentInstance.LookupParameter(a_ownerId.Definition.Name)?.AsString();
                    }
                }


                Parameter parameter_FLEX_status = nestedFieldPointInstance.get_Parameter(KeyDefs.BIMPro.m_point_status.GUID);
                if (parameter_FLEX_status != null)
                {
                    FamilyParameter familyParameter_status = nestedFieldPointInstance.Document.FamilyManager.GetAssociatedFamilyParameter(parameter_FLEX_status);
                    if (familyParameter_status != null)
                    {

                        // Status here is parsed from the enum name by GetEnum and falls back to
                        // None, unlike the description matching in the top-level constructor.
                        status = (parentInstance.LookupParameter(familyParameter_status.Definition.Name)?.AsString()).GetEnum<FieldPointStatus>() ?? FieldPointStatus.None;

                    }
                }


            }
            else
            {
                // Outside a family document, the nested instance's own parameters are read
                // directly, as in the top-level constructor apart from how status is parsed.
                idParameter = nestedFieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointId.GUID)?.AsString();
                description = nestedFieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointDescription.GUID)?.AsString();
                name = nestedFieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointName.GUID)?.AsString();
                type = (nestedFieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointType.GUID)?.AsString()).GetEnum<FieldPointType>() ?? FieldPointType.None;
                ownerId = ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(KeyDefs.BIMPro.FpOwnerId, nestedFieldPointInstance)?.AsString();


                status = (nestedFieldPointInstance.get_Parameter(KeyDefs.BIMPro.m_point_status.GUID)?.AsString()).GetEnum<FieldPointStatus>() ?? FieldPointStatus.None;


            }
            
            // Only an exact empty string triggers this, so an owner left at its default or read as
            // empty becomes the parent's element ID, for example "12345", while a null from a
            // failed lookup is kept.
            if (ownerId == string.Empty)
            {
                ownerId = parentInstance.Id.ToString(); // Attempt to prevent garbage; 
            }

            X = new BradeLia.Maths.Units.Length(location.X, false);             
            Y = new BradeLia.Maths.Units.Length(location.Y, false);
            Z = new BradeLia.Maths.Units.Length(location.Z, false);
            IDParameter = idParameter;
            // ID is the nested instance's own element ID, not the parent's.
            ID = nestedFieldPointInstance.Id.GetValue_Integer();            
            Description = description?.Replace("\"", string.Empty);
            Name = name?.Replace("\"", string.Empty);
            PointType = type;
            OwnerId = ownerId;
            Status = status;
        }

        /// <summary>
        /// For "GTP" family instances the displayed name is the PointNumber parameter: its string
        /// value, or its formatted value string when that is empty, or an empty string if the
        /// parameter is missing. Every other point shows Name.
        /// </summary>
        public override string NameDisplay
        {
            get
            {
                if (this.FieldPointInstance != null && this.FieldPointInstance.Symbol.FamilyName == "GTP")
                {
                    string Name = string.Empty;
                    Parameter parameter = this.FieldPointInstance.LookupParameter("PointNumber");
                    if (parameter != null)
                    {
                        Name = parameter.AsString();
                    }
                    if (parameter != null && string.IsNullOrEmpty(Name))
                    {
                        Name = parameter.AsValueString();
                    }

                    return Name;
                }
                else
                {
                    return this.Name;
                }
            }
        }

        public override string PointTypeDisplay
        {
            get
            {
                // A "GTP" instance whose type resolved to None is shown as "APL"; otherwise the
                // type's enum name is shown.
                if (this._type.ToString() == "None" && this.FieldPointInstance != null && this.FieldPointInstance.Symbol.FamilyName == "GTP")
                {
                    return "APL";
                }
                else
                {
                    return this._type.ToString();
                }
            }
        }
    }
}
