/*
 * Sorts a Revit element into one of four kinds (cut, material, hanger or joint) and builds
 * dimension models for fabrication parts. GetObjectType finds the element's form type and MEP
 * type, then tries the four kinds in a fixed order, and the first test that passes wins. When
 * UseCalculatedValues is set, the tests work from the form type, the bought-out flag and the
 * settings flags. Otherwise they check which groups of shared parameters on the element hold
 * values. In both modes, a non-duct element that qualifies as a cut is kept out of the material
 * test.
 */
using BradeLia.Common.Enumerations;
using Creation;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using Rev = Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Revit_Core.Data
{
    public static class FabProObjectUtilities
    {
        #region Extension Methods        
        /// <summary>
        /// Returns an empty list for any element that is not a FabricationPart. For a fabrication
        /// part it creates one model per dimension definition and leaves out any definition for
        /// which Create returns null.
        /// </summary>
        public static List<Elements.DimensionModel> GetDimensionModels(this Rev.Element element)
        {
            element.ThrowIfNull(nameof(element));

            List<Elements.DimensionModel> dimensionModels = new List<Elements.DimensionModel>();

            if (element is Rev.FabricationPart fabElement)
            {
                Rev.FabricationConfiguration fabConfig = Rev.FabricationConfiguration.GetFabricationConfiguration(element.Document);
                IList<Rev.FabricationDimensionDefinition> fabDimensions = fabElement.GetDimensions();

                foreach (Rev.FabricationDimensionDefinition dimDefinition in fabDimensions)
                {
                    Dimensions_Revit.DimensionModel_Revit dimensionModel = Dimensions_Revit.DimensionModel_Revit.Create(fabElement, dimDefinition);

                    if (dimensionModel != null)
                    {
                        dimensionModels.Add(dimensionModel);
                    }
                }
            }

            return dimensionModels;
        }

        /// <summary>
        /// The tests run in the order cut, material, hanger, joint, so an element that passes more
        /// than one gets the earliest kind. Because &amp;&amp; binds tighter than ||, each
        /// condition reads as (calculated and create test) or (not calculated and read test).
        /// </summary>
        public static ObjectType GetObjectType(this Rev.Element element, FabProObjectSettings settings)
        {
            FormType formType = element.GetFormType();
            // Passing the form type in means GetElementMepType looks it up again only when it is
            // FormType.None.
            MepType mepType = element.GetElementMepType(formType);

            if (settings.UseCalculatedValues && CanCreateCut(element, mepType, formType, settings) ||
                !settings.UseCalculatedValues && CanReadCut(element, mepType))
            {
                return ObjectType.Cut;
            }
            else if (settings.UseCalculatedValues && CanCreateMaterial(element, mepType, formType, settings) ||
                    !settings.UseCalculatedValues && CanReadMaterial(element, mepType))
            {
                return ObjectType.Material;
            }
            else if (settings.UseCalculatedValues && CanCreateHanger(formType) || !settings.UseCalculatedValues && CanReadHanger(element))
            {
                return ObjectType.Hanger;
            }
            else if (settings.UseCalculatedValues && CanCreateJoint(formType) || !settings.UseCalculatedValues && CanReadJoint(element))
            {
                return ObjectType.Joint;
            }
            else
            {
                return ObjectType.None;
            }
        }

        /// <summary>
        /// Straight forms are cuts whether or not they are bought out. Caps, olets or taps, and
        /// nipples count as cuts only when they are not bought out and their own settings flag is
        /// on. For example, a bought-out cap returns false even with TreatNonBoughtOutCapsAsCuts
        /// set.
        /// </summary>
        public static bool IsFabProCut(this Rev.Element element, FormType formType, FabProObjectSettings settings)
        {
            if (Elements.FormTypes.IsStraight(formType))
            {
                return true;
            }

            bool boughtOut = element.GetBoughtOut();

            if (!boughtOut && (
                (Elements.FormTypes.IsCap(formType) && settings.TreatNonBoughtOutCapsAsCuts) ||
                (Elements.FormTypes.IsOLetOrTap(formType) && settings.TreatNonBoughtOutOLetsAsCuts) ||
                (formType == FormType.Nipple && settings.TreatNonBoughtOutNipplesAsCuts)
                ))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// FormType.None and a null or empty category name both mean "derive from the element", so
        /// callers can pass either value to save a lookup.
        /// </summary>
        public static MepType GetElementMepType(this Rev.Element element, FormType formType = FormType.None, string categoryName = null)
        {
            formType = formType != FormType.None ? formType : element.GetFormType();

            categoryName = !string.IsNullOrEmpty(categoryName) ? categoryName : element.GetElementCategoryName();

            return Elements.BIMProElement.GetMepType(formType, categoryName);
        }

        /// <summary>
        /// An empty string is returned when CategoryIsInvalid is true, and that also covers a null
        /// element. A category id that is not a named BuiltInCategory member prints as its number,
        /// because that is what enum ToString does.
        /// </summary>
        public static string GetElementCategoryName(this Rev.Element element)
        {
            if (!element.CategoryIsInvalid())
            {
                return ((Rev.BuiltInCategory)element.Category.Id.GetValue_Integer()).ToString();
            }

            return string.Empty;
        }

        public static bool CategoryIsInvalid(this Rev.Element element)
        {
            return element == null ||
                   element.Category == null ||
                   element.Category.Id == Rev.ElementId.InvalidElementId ||
                   element.Category.Id.GetValue_Integer() == -1;
        }

        /// <summary>
        /// Each Has*Parameters check is true only when every listed shared parameter exists and has
        /// a value. A parameter that exists but is empty counts as missing.
        /// </summary>
        public static bool HasCutParameters(this Rev.Element element)
        {
            return element.ParameterExist(PropDefs.BIMPro.m_length) &&
                   element.ParameterExist(PropDefs.BIMPro.m_end_prep_1) &&                  
                   element.ParameterExist(PropDefs.BIMPro.m_end_prep_2);
        }

        public static bool HasMaterialParameters(this Rev.Element element)
        {
            return element.ParameterExist(PropDefs.BIMPro.m_description) &&                
                   element.ParameterExist(PropDefs.BIMPro.m_material_name) &&
                   element.ParameterExist(PropDefs.BIMPro.m_size);
        }

        public static bool HasHangerParameters(this Rev.Element element)
        {
            return element.ParameterExist(PropDefs.BIMPro.m_hanger_rod_1_length) && 
                   element.ParameterExist(PropDefs.BIMPro.m_hanger_rod_2_length) && 
                   element.ParameterExist(PropDefs.BIMPro.m_hanger_rod_size) &&
                   element.ParameterExist(PropDefs.BIMPro.m_hanger_name); 
        }

        public static bool HasJointParameters(this Rev.Element element)
        {
            return element.ParameterExist(PropDefs.BIMPro.m_joint_globally_unique_id) && 
                   element.ParameterExist(PropDefs.BIMPro.m_joint_size); 
        }
        #endregion

        #region Methods        
        /// <summary>
        /// Ducts never read as cuts, so a duct that carries cut parameters moves on to the material
        /// test.
        /// </summary>
        private static bool CanReadCut(Rev.Element element, MepType mepType)
        {
            return element.HasCutParameters() && 
                   mepType != MepType.Duct; 
        }

        private static bool CanReadMaterial(Rev.Element element, MepType mepType)
        {
            // For a non-duct element, having cut parameters rules out material, which matches the
            // cut test that runs first. A duct needs only the material parameters.
            return element.HasMaterialParameters() && 
                  (mepType == MepType.Duct || !element.HasCutParameters());
        }

        private static bool CanReadHanger(Rev.Element element)
        {
            return element.HasHangerParameters();
        }

        private static bool CanReadJoint(Rev.Element element)
        {
            return element.HasJointParameters();
        }

        /// <summary>
        /// Works like CanReadCut, but uses the derived form type and settings instead of stored
        /// parameters.
        /// </summary>
        private static bool CanCreateCut(Rev.Element element, MepType mepType, FormType formType, FabProObjectSettings settings)
        {
            return mepType != MepType.Duct && 
                   element.IsFabProCut(formType, settings);
        }

        private static bool CanCreateMaterial(Rev.Element element, MepType mepType, FormType formType, FabProObjectSettings settings)
        {
            // For example, a pipe nipple that is not bought out and has
            // TreatNonBoughtOutNipplesAsCuts on is a cut, not a material. With that flag off, it
            // is a material provided IsFabProMaterial holds.
            return IsFabProMaterial(formType) && 
                  (mepType == MepType.Duct || !element.IsFabProCut(formType, settings));
        }

        private static bool CanCreateHanger(FormType formType)
        {
            return Elements.FormTypes.IsHanger(formType);
        }

        private static bool CanCreateJoint(FormType formType)
        {
            // In calculated mode, couplings count as joints along with joint forms.
            return Elements.FormTypes.IsJoint(formType) || Elements.FormTypes.IsCoupling(formType);
        }

        private static bool IsFabProMaterial(FormType formType)
        {
            return !Elements.FormTypes.IsJoint(formType) && 
                   !Elements.FormTypes.IsIgnorable(formType) && 
                   !Elements.FormTypes.IsHanger(formType);
        }

        /// <summary>
        /// A fabrication part reports its bought-out state directly. Any other element reads an
        /// integer shared parameter from its element type, found by GUID, and a nonzero value means
        /// bought out.
        /// </summary>
        private static bool GetBoughtOut(this Rev.Element element)
        {
            if (element is Rev.FabricationPart fabPart)
            {
                return fabPart.IsBoughtOut;
            }

            // The null-conditional chain gives null when the type is missing, is not an
            // ElementType, or lacks the parameter. The element is then treated as not bought out.
            int? value = (element.Document.GetElement(element.GetTypeId()) as Rev.ElementType)?
                          .get_Parameter(new Guid("a8e2172b-f1bc-46ba-825a-8818341dcda1"))?.AsInteger();

            return value != null && value.HasValue && Convert.ToBoolean(value.Value);
        }        

        private static bool ParameterExist(this Rev.Element element, SharedParameterDefinition definition)
        {
            // Looks the parameter up by the definition's GUID, so a parameter with the same name
            // but a different GUID is not matched.
            Rev.Parameter param = element.get_Parameter(definition.Guid);

            if (param == null || !param.HasValue)
            {
                return false; 
            }

            return true; 
        }
        #endregion
    }
}
