/*
 * Abstract base for placing the box family instance that other code dimensions against.
 * PlaceFamilyInstanceAndCreateBPElement fixes the call order. It asks the subclass for an existing
 * box first. Otherwise it places a new instance at InsertionPoint, sets its length parameters
 * through the subclass, writes rotations from the vector basis, makes it visible and regenerates.
 * The document always comes from PlacementElement, so that must be set before any placement or
 * lookup. Visibility is an integer parameter: 0 hides the box and 1 shows it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.VectorMath;

namespace ObroLix.HELPERS.Families
{
    using Autodesk.Revit.DB.Electrical;
    using Autodesk.Revit.DB.Structure;
    using ObroLix.HELPERS.Creation;
    using System.Collections.Generic;
    using System.Numerics;

    abstract class IBoxBasis_4_4_2_2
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
        protected BIMProElementPool _elementPool;
        /// <summary>
        /// Names of the six length parameters that subclasses fill in GetLengthParameters, covering
        /// both positive and negated directions on each axis.
        /// </summary>
        internal List<string> LengthParameters { get; } = new List<string> { LengthXParameter, LengthXParameter_Negated, LengthYParameter, LengthYParameter_Negated, LengthZParameter, LengthZParameter_Negated };

        internal FamilyInstance DimensionBoxFamilyInstance { get; set; }
        internal BIMProElement_Revit DimensionBox_BPElement { get; set; }
        /// <summary>
        /// Derived from the placement element on each access, so it follows whatever element the
        /// subclass assigns.
        /// </summary>
        protected Document doc { get { return PlacementElement.Element.Document; } }
        internal abstract VectorBasis_Revit VectorBasis { get; private protected set; }
        internal abstract XYZ InsertionPoint { get; private protected set; }
        internal abstract BIMProElement_Revit PlacementElement { get; private protected set; }
        internal abstract bool IsValidToBox { get; private protected set; }
        public IBoxBasis_4_4_2_2(BIMProElementPool elementPool) => _elementPool = elementPool;

        /// <summary>
        /// Later steps depend on the instance created by placeFamilyAsValteZoElement. Length,
        /// rotation and visibility all write parameters on DimensionBoxFamilyInstance.
        /// </summary>
        public virtual BIMProElement_Revit PlaceFamilyInstanceAndCreateBPElement()
        {
            var existingBox = GetExistingBox();
            if (existingBox != null)
                return existingBox;  
            
            placeFamilyAsValteZoElement();
            GetLengthParameters();
            setRotationAngles();
            showFamily();
            // Regenerates so the new parameter values take effect before callers read the box
            // geometry.
            doc.Regenerate();
            return DimensionBox_BPElement;
        }

        /// <summary>
        /// Places the family symbol unhosted at the insertion point as a non-structural instance.
        /// It also sets both the family instance and the element wrapper.
        /// </summary>
        protected virtual BIMProElement_Revit placeFamilyAsValteZoElement()
        {
            var familySymbol = getDimensionBoxFamilySymbol();
            DimensionBoxFamilyInstance = doc.Create.NewFamilyInstance(InsertionPoint, familySymbol, StructuralType.NonStructural);
            // A new box joins the placement element's assembly only when that element belongs to
            // one.
            var ownerAssemblyId = PlacementElement.Element.AssemblyInstanceId;
            if (ownerAssemblyId != ElementId.InvalidElementId)
                addBoxToAssembly(ownerAssemblyId);

            // Regenerates after placement and assembly membership, before the wrapper is created
            // from the instance.
            doc.Regenerate();

            return DimensionBox_BPElement = BIMProElement_Revit.Create(DimensionBoxFamilyInstance, _elementPool);
        }

        protected void setRotationAngles()
        {
            // The three rotation angles come from the vector basis and are written to the matching
            // rotation parameters in X, Y, Z order.
            Vector3 rotation = VectorBasis.GetRotationAngles();
            DimensionBoxFamilyInstance.LookupParameter(RotationAboutX).Set(rotation.X);
            DimensionBoxFamilyInstance.LookupParameter(RotationAboutY).Set(rotation.Y);
            DimensionBoxFamilyInstance.LookupParameter(RotationAboutZ).Set(rotation.Z);
        }

        protected void addBoxToAssembly(ElementId ownerAssemblyId)
        {
            // The assembly add is skipped when the id does not resolve to an AssemblyInstance.
            if (!(doc.GetElement(ownerAssemblyId) is AssemblyInstance ownerAssembly))
                return;

            ownerAssembly.AddMemberIds(new List<ElementId> { DimensionBoxFamilyInstance.Id });
        }

        private FamilySymbol getDimensionBoxFamilySymbol()
        {
            // The symbol is activated if needed, because Revit requires an active symbol before an
            // instance of it can be placed.
            var familySymbol = FamilyUtils.GetFamilySymbol(doc, "RalriNo_Box.rfa", "RalriNo_Box");
            if (familySymbol != null && !familySymbol.IsActive)
                familySymbol.Activate();
            return familySymbol;
        }

        protected void hideFamily() => hideFamily(DimensionBoxFamilyInstance);
        protected void hideFamily(FamilyInstance family) => family.LookupParameter(VisibilityParameter).Set(0);
        protected bool showFamily() => showFamily(DimensionBoxFamilyInstance);
        protected bool showFamily(FamilyInstance family) => family.LookupParameter(VisibilityParameter).Set(1);
        /// <summary>
        /// Subclasses decide how an existing box is found and which lengths it gets.
        /// </summary>
        private protected abstract BIMProElement_Revit GetExistingBox();
        private protected abstract void GetLengthParameters();
    }
}
