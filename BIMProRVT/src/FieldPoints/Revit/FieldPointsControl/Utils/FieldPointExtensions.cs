using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;

namespace FieldPoints.Revit.FieldPointsControl.Utils
{
    internal static class FieldPointExtensions
    {
        // Used to check both the legacy and current field point instances
        internal static bool IsFieldPoint(this FamilyInstance pointInstance)
        {
            if(pointInstance == null)
            {
                return false;
            }

            // A point is accepted if it matches either the legacy or the current family rules.
            return pointInstance.IsLegacyFieldPoint() || pointInstance.IsTraditionalFieldPoint();
        }

        /// <summary>
        /// Checks the instance's category and family name for the legacy field point family.
        /// </summary>
        ///
        /// The family load will not work with just the Category (-2000151) filter. The out of the box family is in 
        /// conflict with others. 
        ///
        /// <param name="pointInstance"></param>
        /// <returns></returns>
        internal static bool IsLegacyFieldPoint(this FamilyInstance pointInstance)
        {
            if(pointInstance == null)
            {
                return false;
            }

            // The category id and the family name are both required, because another family can
            // share the category.
            return pointInstance.Symbol != null &&
                pointInstance.Category != null &&
                pointInstance.Category.Id.GetValue_Integer() == -2000151 &&//BuiltInCategory.OST_MechanicalEquipment
                pointInstance.Symbol.FamilyName == "FabPro_FieldPoint";
        }

        /// <summary>
        /// Checks the instance's category and family name for the current field point families.
        /// </summary>
        /// <param name="pointInstance"></param>
        /// <returns></returns>
        internal static bool IsTraditionalFieldPoint(this FamilyInstance pointInstance)
        {
            if (pointInstance == null)
            {
                return false;
            }

            // The category id used here differs from the one used for the legacy family, and the
            // family names match the two that read the new status parameter.
            return pointInstance.Symbol != null &&
                pointInstance.Category != null &&
                pointInstance.Category.Id.GetValue_Integer() == -2001260 &&
                (pointInstance.Symbol.FamilyName == "m_FieldPoint" || pointInstance.Symbol.FamilyName == "m_BrateRio_Robotics_Point");
        }
    }
}
