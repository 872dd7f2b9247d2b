/*
 * Builds the Revit side of a dimension data model. It collects the document's filtered dimension
 * types and exposes them as distinct model types ordered by name. It also picks lazily, on first
 * use, the first angular type and the first linear type as defaults. Before returning, the
 * constructor walks the settings' dimension rules and checks each rule's named type against the
 * style the rule asks for. A second class decides whether two dimension definitions are the same
 * by projecting their reference coordinates onto one text line and matching them within a length
 * tolerance.
 */
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Dimensions.UI.DataModels;
using ObroLix.HELPERS.Extensions;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using BradeLia.Maths.Vectors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit
{
    internal class DimensionDataModel_Revit_4_4_2_2 : IDimensionDataModel_4_4_2_2
    {
        /// <summary>
        /// Private properties
        /// </summary>
        private List<DimensionType> _dimensionTypes;
        /// <summary>
        /// Created on first read from ModelDimensionTypes, so it follows the name order set in
        /// GetModelDimensionTypes: the alphabetically first angular type becomes the default.
        /// </summary>
        private Lazy<IMSUITE_DimensionType> _angularDimensionType;
        private Lazy<IMSUITE_DimensionType> _linearDimensionType;

        /// <summary>
        /// Overridden properties
        /// </summary>
        private protected override Lazy<List<ModelDimensionType>> _modelDimensionTypes { get; set; }

        public bool PointToPointDimensions { get; set; }

        /// <summary>
        /// Overridden properties
        /// </summary>
        internal override IMSUITE_DimensionType AngularDimensionType => _angularDimensionType.Value;

        /// <summary>
        /// Overridden properties
        /// </summary>
        internal override IMSUITE_DimensionType LinearDimensionType => _linearDimensionType.Value;

        internal DimensionDataModel_Revit_4_4_2_2(Document doc, IDimesnionSettings_4_4_2_2 settings)
            : base(settings)
        {
            // Read once here. Both the lazy model types and the rule loop below work from this one
            // list, so types added to the document later are not seen by this object.
            _dimensionTypes = doc.GetFilteredDimensionTypes();
            _modelDimensionTypes = new Lazy<List<ModelDimensionType>>(GetModelDimensionTypes);
            _angularDimensionType = new Lazy<IMSUITE_DimensionType>(() =>
            {
                // A document with no type of the style gives null, as there is no default to take.
                return ModelDimensionTypes.Where(x => x.DimensionStyleType == BradeliaDimensionStyleType.Angular).Select(x => new BIMPro_DimensionType_4_4_2_2(x.Name, doc)).FirstOrDefault();
            });
            _linearDimensionType = new Lazy<IMSUITE_DimensionType>(() =>
            {
                return ModelDimensionTypes.Where(x => x.DimensionStyleType == BradeliaDimensionStyleType.Linear).Select(x => new BIMPro_DimensionType_4_4_2_2(x.Name, doc)).FirstOrDefault();
            });

            // Rules whose named type has the wrong style are changed in place to the default of
            // the right style, when the document has a type of that style; else the rule keeps its
            // type. Reading AngularDimensionType or LinearDimensionType here forces the lazy value
            // to be created.
            foreach (var rule in settings.DimensionRules)
            {
                // Looks up the rule's named type in the filtered list. For example, an angular
                // rule that names a linear type, in a document that has angular types, gets the
                // name of the alphabetically first angular type.
                DimensionType _dimensionType = _dimensionTypes.GetDimensionType(rule.DimensionType);
                // The Any check matters: with no angular type in the document,
                // AngularDimensionType is null and reading its TypeName would throw.
                if (rule.BradeliaDimensionStyleType == BradeliaDimensionStyleType.Angular && _dimensionTypes.Any(x => x.StyleType == DimensionStyleType.Angular) && _dimensionType.StyleType != DimensionStyleType.Angular)
                {
                    rule.DimensionType = AngularDimensionType.TypeName;
                }
                else if (rule.BradeliaDimensionStyleType == BradeliaDimensionStyleType.Linear && _dimensionTypes.Any(x => x.StyleType == DimensionStyleType.Linear) && _dimensionType.StyleType != DimensionStyleType.Linear)
                {
                    rule.DimensionType = LinearDimensionType.TypeName;
                }
            }
        }

        /// <summary>
        /// Private methods
        /// </summary>
        /// <returns></returns>
        private List<ModelDimensionType> GetModelDimensionTypes()
        {
            // Distinct uses the equality of the converted ModelDimensionType objects. OrderBy on
            // Name gives the alphabetical order that the default angular and linear picks depend
            // on.
            return _dimensionTypes.Select(x => x.AsBradeliaDimensionType()).Distinct().OrderBy(x => x.Name).ToList();
        }
    }

    internal class DimensionDefinition_Compararer : IEqualityComparer<DimensionDefinition_4_4_2_2>
    {
        internal BradeLia.Maths.Units.Length ReferencePointEqualityTolerance { get; set; }

        public DimensionDefinition_Compararer(BradeLia.Maths.Units.Length referencePointEqualityTolerance = null)
        {
            // With no tolerance given, two reference points count as the same when they are within
            // one thirty-second of an inch.
            ReferencePointEqualityTolerance = referencePointEqualityTolerance ?? BradeLia.Maths.Units.Length.OneThirtySecondInch;
        }
        private double tolerance
        {
            get
            {
                // Converted to decimal feet, the unit of Revit XYZ coordinates. The default of
                // 1/32 inch is about 0.0026 ft.
                return ReferencePointEqualityTolerance[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            }
        }
        /// <summary>
        /// Two definitions match only when they have the same number of references and exactly
        /// equal Length, and every reference of y lies within tolerance of some reference of x.
        /// Both sets are projected onto x's text line first, so only positions along the dimension
        /// count and offsets across it are ignored.
        /// </summary>
        public bool Equals(DimensionDefinition_4_4_2_2 x, DimensionDefinition_4_4_2_2 y)
        {
            if (x.LeftToRightReferences.Count != y.LeftToRightReferences.Count || x.Length != y.Length)
            {
                return false;
            }
            Autodesk.Revit.DB.Line _projectionLine = x.TextLine;
            var _projectedCoords_X = x.LeftToRightReferences.Select(p => p.Coord.ProjectOnto(_projectionLine).AsVector3()).ToList();
            return y.LeftToRightReferences.Select(p => p.Coord.ProjectOnto(_projectionLine).AsVector3())
                .All
                (
                    p => _projectedCoords_X.Any(pcx => pcx.IsAlmostEqualTo_Point(p, tolerance))
                );
        }

        /// <summary>
        /// A constant hash puts every definition in one bucket. Hash-based operations such as
        /// Distinct then decide purely through the tolerance-based Equals, for which no
        /// position-derived hash could stay consistent.
        /// </summary>
        public int GetHashCode(DimensionDefinition_4_4_2_2 obj)
        {
            return 0;
        }
    }
}
