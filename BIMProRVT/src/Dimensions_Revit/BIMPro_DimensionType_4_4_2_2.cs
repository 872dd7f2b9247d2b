/*
 * Wraps a Revit dimension type, found by name in a document, and reads its text border offset and
 * text size once, when the object is built. The constructor looks up the type through the document
 * extension first, then initialize copies the two parameter values. Nothing is read again
 * afterwards.
 */
using System;
using Autodesk.Revit.DB;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using ObroLix.HELPERS.Extensions;
using BradeLia.Common.Enumerations;

namespace Dimensions_Revit
{
    class BIMPro_DimensionType_4_4_2_2 : IMSUITE_DimensionType
    {
        public string TypeName { get; }
        public double TextOffset { get; private set; }
        public double TextSize { get; private set; }
        public BRADELIA_DimensionLineType LineType { get => throw new NotImplementedException(); }
        public DimensionType DimensionType { get; }

        public BIMPro_DimensionType_4_4_2_2(string DimensionTypeName, Document document)
        {
            TypeName = DimensionTypeName;
            // The type has to be resolved before initialize runs, because initialize reads its
            // parameters.
            DimensionType = getDimensionType(TypeName, document);
            initialize();
        }

        private void initialize()
        {
            Parameter textOffset = DimensionType.get_Parameter(BuiltInParameter.DIM_TEXT_BORDER_OFFSET);
            // AsDouble gives the value in Revit internal units. A missing parameter leaves 0
            // rather than failing.
            TextOffset = (textOffset != null) ? textOffset.AsDouble() : 0;

            Parameter textSize = DimensionType.get_Parameter(BuiltInParameter.TEXT_SIZE);
            TextSize = (textSize != null) ? textSize.AsDouble() : 0;
        }
       
        private static DimensionType getDimensionType(string typeName, Document doc)
        {
            return doc.GetDimensionType(typeName);
        }
    }
}
