/*
 * Adapts a Revit MEP element for hanger spacing. The constructor fixes Start and End: from the
 * element's outer connectors along its location line, from its first two connectors when it has no
 * line but a valid length, and otherwise both zero. The offset form type and the straight-spacing
 * flag are lazy. On the first read, the XML settings for the element's document are loaded, a
 * matching content key can override the classification, and otherwise the form type decides it.
 * ReverseDirection swaps the ends, which flips Direction.
 */
using Autodesk.Revit.ApplicationServices;
using Elements;
using BradeLia.Common;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using BradeLia.XMLSettings;
using HangerWorksPro.Settings;
using HangerWorksPro.Spacing;
using Galrinix;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace HangerWorksPro_Revit.Spacing
{
    public class HangerSpaceable_Revit : IHangerSpaceable
    {
        /// <summary>
        /// The lazies defer the settings-file read until first use. isFormTypeStraightSpacing reads
        /// OffsetFormType, so reading either property triggers that read.
        /// </summary>
        private System.Lazy<OffsetFormType> _offsetFromType;
        private System.Lazy<bool> _isFormTypeStraightSpacing;

        public OffsetFormType OffsetFormType => _offsetFromType.Value;

        public bool IsFormTypeStraightSpacing => _isFormTypeStraightSpacing.Value;

        public IElement_MEP Element_MEP { get; }
        public Vector3 Direction => Start.DirectionTo(End);

        public Vector3 Start { get; private set; }

        public Vector3 End { get; private set; }

        /// <summary>
        /// Solder and Thread form types classify as OffsetFormType.None.
        /// </summary>
        private List<FormType> IgnorableFormTypes { get; } = new List<FormType>
        {
            FormType.Solder, FormType.Thread,
        };

        internal HangerSpaceable_Revit(Element_MEP_Revit mep_element) : base()
        {
            Element_MEP = mep_element;
            _offsetFromType = new System.Lazy<OffsetFormType>(() =>
                getHangerSpacingFormType(Element_MEP as Element_MEP_Revit));
            _isFormTypeStraightSpacing = new System.Lazy<bool>(() =>
                isFormTypeStraightSpacing(Element_MEP as Element_MEP_Revit));
            // Runs after Element_MEP is assigned because getStartEndOfMep reads it.
            var (Start, End) = getStartEndOfMep();
            this.Start = Start;
            this.End = End;
        }

        internal bool isFormTypeStraightSpacing(Element_MEP_Revit ElemMep_Revit)
        {
            // Other and Equipment count as straight spacing, whatever the fitting check would
            // return.
            if (OffsetFormType == OffsetFormType.Other || OffsetFormType == OffsetFormType.Equipment)
            {
                return true; // Leave it to be hung as straight as possible.
            }
            return FormTypes.IsStraightFittingsSpacing(ElemMep_Revit.FormType);
        }

        internal OffsetFormType getHangerSpacingFormType(Element_MEP_Revit ElemMep_Revit)
        {
            // The settings are read again from the file on each call, keyed by the document title.
            var mepContentSettings = new SettingsXML<HWPSettings>(RevitRunTime.SettingsFileLocation, ElemMep_Revit.Element.Document.Title)
                .XMLSettings.MEPContentSettings;
            var contentKey = ElemMep_Revit.GetMEPContent_Key();
            // A content entry with a matching key takes precedence over every form-type check
            // below, including the Solder and Thread case.
            if (!string.IsNullOrWhiteSpace(contentKey))
            {
                var mepContent = mepContentSettings.FirstOrDefault(x => x.Key == contentKey);
                if (mepContent != null)
                {
                    return mepContent.OffsetFormType;
                }
            }

            // The checks run in order and the first match wins, so a form type accepted by several
            // checks gets the earliest category. A form type that matches none falls through to
            // Other.
            if (IgnorableFormTypes.Contains(ElemMep_Revit.FormType))
            {
                return OffsetFormType.None;
            }
            else if (FormTypes.IsTeeWyeCrossSpacing(ElemMep_Revit.FormType))
            {
                return OffsetFormType.TeeWyeCross;
            }
            else if (FormTypes.IsTapSpacing(ElemMep_Revit.FormType))
            {
                return OffsetFormType.Tap;
            }
            else if (FormTypes.IsElbowSpacing(ElemMep_Revit.FormType))
            {
                return OffsetFormType.Elbow;
            }
            else if (FormTypes.IsCapSpacing(ElemMep_Revit.FormType))
            {
                return OffsetFormType.Cap;
            }
            else if (FormTypes.IsStraight(ElemMep_Revit.FormType))
            {
                return OffsetFormType.Straight;
            }
            else if (FormTypes.IsTransitionReducerSpacing(ElemMep_Revit.FormType))
            {
                return OffsetFormType.TransitionReducer;
            }
            else if (FormTypes.IsUnionWeldCouplingSpacing(ElemMep_Revit.FormType))
            {
                return OffsetFormType.UnionWeldCoupling;
            }
            else if (FormTypes.IsEquipmentSpacing(ElemMep_Revit.FormType))
            {
                return OffsetFormType.Equipment;
            }
            else if (FormTypes.IsBendSpacing(ElemMep_Revit.FormType))
            {
                return OffsetFormType.Bend;
            }
            return OffsetFormType.Other;
        }

        /// <summary>
        /// Direction is computed from Start to End on each read, so swapping the two ends reverses
        /// it.
        /// </summary>
        public void ReverseDirection()
        {
            Vector3 tempStart = Start;
            Start = End;
            End = tempStart;
        }

        internal bool HasOppositeDirection(HangerSpaceable_Revit hangerSpaceable)
        {
            // True when the two Starts match or the two Ends match, compared as points; a Start
            // that matches the other's End does not count.
            return Start.IsAlmostEqualTo_Point(hangerSpaceable.Start) || End.IsAlmostEqualTo_Point(hangerSpaceable.End);
        }

        private (Vector3, Vector3) getStartEndOfMep()
        {
            // The constructor accepts only Element_MEP_Revit, so this cast holds.
            var mepCurve = (Element_MEP as Element_MEP_Revit).Element.GetLocationCurveLine();
            var direction = mepCurve?.Direction.AsVector3() ?? Vector3.Zero;
            if (!direction.Equals(Vector3.Zero))
            {
                var connectors = (Element_MEP).GetOuterConnectorsInDirection(direction);
                // With fewer than two outer connectors, both ends are returned as zero.
                if (connectors.Count < 2)
                {
                    return (Vector3.Zero, Vector3.Zero);
                }
                return (connectors[0].Origin, connectors[1].Origin);
            }
            else if (Element_MEP.HasValidLength())
            {
                // A MEP without a location line but with a valid length uses its first two
                // connectors in list order.
                return (Element_MEP.Connectors[0].Origin, Element_MEP.Connectors[1].Origin);
            }

            return (Vector3.Zero, Vector3.Zero);
        }
    }
}
