/*
 * Answers shape questions about a Revit element. It first classifies the element into a FormType
 * through its detected Revit element type, then hands that FormType to the matching FormTypes
 * predicate. Nothing is cached, and each call classifies the element from scratch. Code that asks
 * several questions about one element can call GetFormType once and query FormTypes directly.
 */
using Autodesk.Revit.DB;
using Elements;
using BradeLia.Common.Enumerations;


namespace BradeLia.Revit.ElementDistillation
{
    internal static class FormTypeExtensions_Revit
    {
        /// <summary>
        /// The Revit element type is resolved first and passed in with the element, so
        /// classification can use both the element and its detected kind.
        /// </summary>
        internal static FormType GetFormType(this Element element)
        {
            RevitElementType revitElementType = ElementIdentification.GetRevitElementType(element);
            return ElementIdentification.GetFormType(element, revitElementType);
        }

        internal static bool IsAccessory(this Element element)
        {
            // Every predicate here repeats the full classification. For example, calling IsBend
            // and then IsElbow on one element runs GetFormType twice.
            return FormTypes.IsAccessory(element.GetFormType());
        }

        internal static bool IsBend(this Element element)
        {
            return FormTypes.IsBend(element.GetFormType());
        }

        internal static bool IsCap(this Element element)
        {
            return FormTypes.IsCap(element.GetFormType());
        }

        internal static bool IsCoupling(this Element element)
        {
            return FormTypes.IsCoupling(element.GetFormType());
        }

        internal static bool IsEquipment(this Element element)
        {
            return FormTypes.IsEquipment(element.GetFormType());
        }

        internal static bool IsFlange(this Element element)
        {
            return FormTypes.IsFlange(element.GetFormType());
        }

        internal static bool IsHanger(this Element element)
        {
            return FormTypes.IsHanger(element.GetFormType());
        }

        internal static bool IsJoint(this Element element)
        {
            return FormTypes.IsJoint(element.GetFormType());
        }

        /// <summary>
        /// The meaning of each category, such as multi-direction, is decided entirely by FormTypes.
        /// These wrappers add no rules of their own.
        /// </summary>
        internal static bool IsMultiDirection(this Element element)
        {
            return FormTypes.IsMultiDirection(element.GetFormType());
        }

        internal static bool IsIgnorable(this Element element)
        {
            return FormTypes.IsIgnorable(element.GetFormType());
        }

        internal static bool IsOffset(this Element element)
        {
            return FormTypes.IsOffset(element.GetFormType());
        }

        internal static bool IsOLet(this Element element)
        {
            return FormTypes.IsOLet(element.GetFormType());
        }

        internal static bool IsTap(this Element element)
        {
            return FormTypes.IsTap(element.GetFormType());
        }

        internal static bool IsOLetOrTap(this Element element)
        {
            // Tests both forms with a single classification, where calling IsOLet and then IsTap
            // would classify the element twice.
            return FormTypes.IsOLetOrTap(element.GetFormType());
        }

        internal static bool IsReducerConcentric(this Element element)
        {
            return FormTypes.IsReducerConcentric(element.GetFormType());
        }

        /// <summary>
        /// Element_RevitExtensions.GetStraightLength applies its own equality check against
        /// FormType.Straight rather than this predicate.
        /// </summary>
        internal static bool IsStraight(this Element element)
        {
            return FormTypes.IsStraight(element.GetFormType());
        }

        internal static bool IsSupport(this Element element)
        {
            return FormTypes.IsSupport(element.GetFormType());
        }

        internal static bool IsTeeOrWye(this Element element)
        {
            return FormTypes.IsTeeOrWye(element.GetFormType());
        }

        internal static bool IsWeld(this Element element)
        {
            return FormTypes.IsWeld(element.GetFormType());
        }

        internal static bool IsElbow(this Element element)
        {
            return FormTypes.IsElbow(element.GetFormType());
        }

        internal static bool IsPTrap(this Element element)
        {
            return FormTypes.IsPTrap(element.GetFormType());
        }
    }
}
