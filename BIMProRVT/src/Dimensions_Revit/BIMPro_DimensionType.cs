/*
 * Wraps a dimension type that is looked up by name in a Revit document, and caches the type's text
 * border offset and text size. The constructor resolves the type before it calls initialize,
 * because initialize reads both parameters from DimensionType.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Constants;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;

namespace Dimensions_Revit
{
    internal class BIMPro_DimensionType : IMSUITE_DimensionType
    {
        #region Properties

        public string TypeName { get; }
        public DimensionType DimensionType { get; }
        public double TextOffset { get; private set; }
        public double TextSize { get; private set; }
        /// <summary>
        /// Not read for these types; LineType throws if read, as for BIMPro_DimensionType_4_4_2_2.
        /// </summary>
        public BRADELIA_DimensionLineType LineType { get => throw new System.NotImplementedException(); }

        #endregion Properties

        #region Constructor

        public BIMPro_DimensionType(string DimensionTypeName, Document document)
        {
            TypeName = DimensionTypeName;
            DimensionType = getDimensionType(TypeName, document);
            initialize();
        }

        #endregion Constructor

        #region Methods

        private void initialize()
        {
            var offsetParam = DimensionType.get_Parameter(BuiltInParameter.DIM_TEXT_BORDER_OFFSET);
            // A missing parameter gives 0.0 instead of an exception. Both values are read only
            // once, so later edits to the type in the document do not show here.
            TextOffset = offsetParam?.AsDouble() ?? 0.0;

            var textSizeParam = DimensionType.get_Parameter(BuiltInParameter.TEXT_SIZE);
            TextSize = textSizeParam?.AsDouble() ?? 0.0;
        }


        private static DimensionType getDimensionType(string typeName, Document doc)
        {
            return doc.GetDimensionType(typeName);
        }

        #endregion Methods
    }
}
