/*
 * Abstract base for dimension boxes, which places a box family instance at a subclass-chosen
 * insertion point, sizes and rotates it, and wraps it as a pool element. A subclass supplies the
 * basis, insertion point and placement element, which must be set before placing because the
 * document is taken from the placement element. The subclass also supplies the length values and
 * may return an existing box to skip placement.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Numerics;

namespace Dimensions_Revit.Families
{
    internal abstract class IBoxBasis
    {
        internal const string LengthXParameter = "LengthX";
        internal const string LengthXParameter_Negated = "LengthX_Negate";
        internal const string LengthYParameter = "LengthY";
        internal const string LengthYParameter_Negated = "LengthY_Negate";
        internal const string LengthZParameter = "LengthZ";
        internal const string LengthZParameter_Negated = "LengthZ_Negate";
        internal const string RotationAboutX = "RotationAboutX";
        internal const string RotationAboutY = "RotationAboutY";
        internal const string RotationAboutZ = "RotationAboutZ";
        internal const string VisibilityParameter = "IsVisible";

        /// <summary>
        /// Its rotation angles are written to the family's three rotation parameters.
        /// </summary>
        internal abstract VectorBasis VectorBasis { get; private protected set; }

        internal abstract Vector3 InsertionPoint { get; private protected set; }

        internal abstract BIMProElement_Revit PlacementElement { get; private protected set; }

        internal abstract bool IsValidToBox { get; private protected set; }

        /// <summary>
        /// Used when wrapping the placed instance as a pool element.
        /// </summary>
        private protected BIMProElementPool _elementPool;

        private protected abstract BIMProElement_Revit GetExistingBox();
        private protected abstract void GetLengthParameters();

        /// <summary>
        /// The six family length parameters, one per signed basis axis.
        /// </summary>
        internal List<string> LengthParameters { get; } = new List<string>()
        {
            LengthXParameter,
            LengthXParameter_Negated,
            LengthYParameter,
            LengthYParameter_Negated,
            LengthZParameter,
            LengthZParameter_Negated
        };

        internal FamilyInstance DimensionBoxFamilyInstance { get; set; }
        internal BIMProElement_Revit DimensionBox_BPElement { get; set; }

        /// <summary>
        /// Throws if PlacementElement is unset, so every member that touches the document depends
        /// on it.
        /// </summary>
        private protected Document doc => PlacementElement.Element.Document;

        internal IBoxBasis(BIMProElementPool elementPool)
        {
            _elementPool = elementPool;
        }

        /// <summary>
        /// Steps run in a fixed order: place, set lengths, set rotation, make visible, then
        /// regenerate, so geometry read afterwards reflects all parameter values. An existing box
        /// returned by the subclass bypasses all of them.
        /// </summary>
        public virtual BIMProElement_Revit PlaceFamilyInstanceAndCreateBPElement()
        {
            var existingBPElement = GetExistingBox();
            if (existingBPElement != null) return existingBPElement;
            
            placeFamilyAsBIMProElement();
            GetLengthParameters();
            setRotationAngles();
            ShowFamily();
            doc.Regenerate();
            return DimensionBox_BPElement;
        }

        private protected virtual BIMProElement_Revit placeFamilyAsBIMProElement()
        {
            var boxFamily = getDimensionBoxFamilySymbol();
            DimensionBoxFamilyInstance = doc.Create.NewFamilyInstance(InsertionPoint.AsXYZ(), boxFamily, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            
            // A box placed for an element inside an assembly joins that assembly so it stays with
            // the element.
            var ownerAssemblyId = PlacementElement.Element.AssemblyInstanceId;
            if (ownerAssemblyId != ElementId.InvalidElementId) addBoxToAssembly(ownerAssemblyId);

            // Regenerates before wrapping so the new instance's geometry is current.
            doc.Regenerate();
            return DimensionBox_BPElement = BIMProElement_Revit.Create(DimensionBoxFamilyInstance, _elementPool);
        }

        private protected void setRotationAngles()
        {
            var rotationAngles = VectorBasis.GetRotationAngles();
            DimensionBoxFamilyInstance.LookupParameter(RotationAboutX).Set(rotationAngles.X);
            DimensionBoxFamilyInstance.LookupParameter(RotationAboutY).Set(rotationAngles.Y);
            DimensionBoxFamilyInstance.LookupParameter(RotationAboutZ).Set(rotationAngles.Z);
        }

        private protected void addBoxToAssembly(ElementId ownerAssemblyId)
        {
            // Does nothing when the id does not resolve to an assembly instance.
            if (!(doc.GetElement(ownerAssemblyId) is AssemblyInstance assembly)) return;
            assembly.AddMemberIds(new List<ElementId>() { DimensionBoxFamilyInstance.Id });
        }

        /// <summary>
        /// Looks up the box family by file and name. The symbol is activated when needed, since
        /// Revit will not place an inactive symbol. It returns null when the lookup finds nothing.
        /// </summary>
        private FamilySymbol getDimensionBoxFamilySymbol()
        {
            string HardcodedFamilyFile = "FabPro_Box.rfa";
            string HardcodedFamilyName = "FabPro_Box"; 
            FamilySymbol retVal = FamilyUtils.GetFamilySymbol(doc, HardcodedFamilyFile, HardcodedFamilyName);
            if (retVal != null && !retVal.IsActive) retVal.Activate();
            return retVal;
        }

        protected internal bool ShowFamily()
        {
            return showFamily(DimensionBoxFamilyInstance);
        }

        private protected bool showFamily(FamilyInstance family)
        {
            // Sets the yes/no visibility parameter to true and returns whether Set succeeded.
            return family.LookupParameter(VisibilityParameter).Set(1);
        }

    }
}
