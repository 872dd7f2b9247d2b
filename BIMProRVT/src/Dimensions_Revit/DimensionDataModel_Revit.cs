using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.UI.DataModels;
using Dimensions_Revit.UI;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;

namespace Dimensions_Revit
{
    // DataModel is basically a static instance of all the stuff to key Dimension creation
    internal class DimensionDataModel_Revit : IDimensionDataModel
    {
        private List<DimensionType> _dimensionTypes;

        private protected override System.Lazy<List<ModelDimensionType>> _modelDimensionTypes { get; set; }

        public bool PointToPointDimensions { get; set; }

        System.Lazy<IMSUITE_DimensionType> _angularDimensionType;
        internal override IMSUITE_DimensionType AngularDimensionType => _angularDimensionType.Value;

        System.Lazy<IMSUITE_DimensionType> _linearDimensionType;

        internal override IMSUITE_DimensionType LinearDimensionType => _linearDimensionType.Value;

        internal DimensionDataModel_Revit(Document doc, IDimesnionSettings settings)
            : base(settings)
        {
            // Read once here; the lazy values below build on this list.
            _dimensionTypes = doc.GetFilteredDimensionTypes();
            _modelDimensionTypes = new System.Lazy<List<ModelDimensionType>>(GetModelDimensionTypes);

            // Built on first use; null when the document has no type of the style.
            _angularDimensionType = new System.Lazy<IMSUITE_DimensionType>(() =>
                ModelDimensionTypes.Where(x => x.DimensionStyleType == BradeliaDimensionStyleType.Angular).Select(x => new BIMPro_DimensionType(x.Name, doc)).FirstOrDefault());

            _linearDimensionType = new System.Lazy<IMSUITE_DimensionType>(() =>
                ModelDimensionTypes.Where(x => x.DimensionStyleType == BradeliaDimensionStyleType.Linear).Select(x => new BIMPro_DimensionType(x.Name, doc)).FirstOrDefault());

            // Set Default Revit DimensionStyles IF matching selected name isn't found on Document
            // and the Document has a type of the rule's style; else the rule keeps its type
            foreach (var dr in settings.DimensionRules)
            {
                var revitDimType = _dimensionTypes.GetDimensionType(dr.DimensionType);
                if (dr.BradeliaDimensionStyleType == BradeliaDimensionStyleType.Angular)
                {
                    if (_dimensionTypes.Any(x => x.StyleType == DimensionStyleType.Angular) && revitDimType.StyleType != DimensionStyleType.Angular)
                    {
                        dr.DimensionType = AngularDimensionType.TypeName;
                    }
                }
                else if (dr.BradeliaDimensionStyleType == BradeliaDimensionStyleType.Linear)
                {
                    if (_dimensionTypes.Any(x => x.StyleType == DimensionStyleType.Linear) && revitDimType.StyleType != DimensionStyleType.Linear)
                    {
                        dr.DimensionType = LinearDimensionType.TypeName;
                    }
                }
            }
        }

        /// <summary>
        /// As Lazy it is only executed on calling Value
        /// </summary>
        private List<ModelDimensionType> GetModelDimensionTypes() =>
                _dimensionTypes.Select(x => x.AsBradeliaDimensionType())
                    .Distinct()
                    .OrderBy(x => x.Name)
                    .ToList();
    }
}
