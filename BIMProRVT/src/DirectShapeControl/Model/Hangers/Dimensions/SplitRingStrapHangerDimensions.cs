/*
 * Builds the dimensions of a split ring strap hanger carried on two rods from one JSON catalog
 * entry. A parameterless instance is created first and stays empty until Initialize is called.
 * Initialize reads the pipe size and side part size in decimal inches. It derives the overall size
 * and the rod offset from them and sets the remaining values to constants.
 */
using System;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Hangers.Dimensions.HangerDimensions.JsonModels;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeControl.Model.Hangers.Dimensions
{
    class SplitRingStrapHangerDimensions : TwoRodsSinglePipeHangerDimensions, ICatalogDimension
    {
        public Length SidePartSize { get; set; }
        public Length FullSize { get; set; }

        public SplitRingStrapHangerDimensions() { }

        public void Initialize(string jsonRepresentation)
        {
            var deserialized = JsonConvert.DeserializeObject<SplitRingStrapHangerDimensionJson>(jsonRepresentation);
            // A JSON literal null deserializes to null, so this stops before any property is
            // touched.
            if (deserialized == null)
                throw new InvalidOperationException(
                    "Unable to deserialize catalog entry for Threaded Stud. Json representation: " +
                    jsonRepresentation);

            Name = "Split Ring strap";
            MepSize = new Length(deserialized.MepSize, LengthUnits.DecimalInches);
            SidePartSize = new Length(deserialized.SidePartSize, LengthUnits.DecimalInches);
            // Must follow the MepSize and SidePartSize assignments, since both are read here.
            FullSize = GetFullSize(MepSize, SidePartSize);
            MaterialThickness = new Length("0' 0 1/16\"");
            MaterialWidth = new Length("0' 3\"");
            LeftRodDiameter = new Length("0' 0 5/8\"");
            RightRodDiameter = new Length("0' 0 5/8\"");
            // For a 2" pipe with 1" side parts, each rod sits 1.5" from the center and FullSize is
            // 6".
            SideRodOffset = GetSideOffset(MepSize, SidePartSize);
            BottomOffset = new Length("0' 2\"");
        }

        private Length GetFullSize(Length mepSize, Length sidePartSize)
        {
            // Four side parts are added to the pipe size.
            return mepSize + 4 * sidePartSize;
        }

        private Length GetSideOffset(Length mepSize, Length sidePartSize)
        {
            return mepSize / 2 + sidePartSize / 2;
        }
    }
}
