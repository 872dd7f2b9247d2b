/*
 * Resolves a family type and derives its footprint from the type's bounding box, holding each side
 * at a minimum size. A size is built either directly from a FamilySymbol, or empty with its name
 * and id setters filled and then resolved through GetSymbol against candidate types. Width and
 * Height are scaled on request.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;
using System.Collections.Generic;

namespace ObroLix.HELPERS.Families
{
    public class FamilySymbolSize
    {
        #region FIELDS
        private string _familyName;
        private string _symbolName;
        private int _symbolId;
        #endregion
        #region PROPERTIES
        internal BoundingBoxXYZ Bounds { get; private set; }

        internal double Height { get; private set; }

        internal FamilySymbol Symbol { get; private set; }
        #endregion
        #region PUBLIC PROPERTIES
        /// <summary>
        /// Each setter stores a value that only GetSymbol reads, while each getter reports the
        /// resolved Symbol. A name set before GetSymbol therefore reads back as empty, and SymbolId
        /// reads the value of InvalidElementId.
        /// </summary>
        public string FamilyName { get { return Symbol == null ? string.Empty : Symbol.FamilyName; } set { _familyName = value; } }

        internal string SymbolName { get { return Symbol == null ? string.Empty : Symbol.Name; } set { _symbolName = value; } }

        internal int SymbolId { get { return Symbol == null ? ElementId.InvalidElementId.GetValue_Integer() : Symbol.Id.GetValue_Integer(); } set { _symbolId = value; } }

        internal double Width { get; private set; }
        #endregion
        #region CONSTRUCTORS
        internal FamilySymbolSize(FamilySymbol symbol)
        {
            Symbol = symbol;
            setGeometry();
        }
        internal FamilySymbolSize()
        {
        }


        #endregion
        #region METHODS
        /// <summary>
        /// For example, Height 0.5 at scale 2 gives 1.0; the result is not clamped after scaling.
        /// </summary>
        internal double GetScaledHeight(double scale)
        {
            return Height * scale;
        }
        internal double GetScaledWidth(double scale)
        {
            return Width * scale;
        }

        /// <summary>
        /// Height is the Y extent and Width the X extent of the model bounding box (no view). With
        /// no box, both keep their earlier values, zero on the first call, and are then raised to
        /// the minimum.
        /// </summary>
        private void setGeometry()
        {
            Bounds = Symbol.get_BoundingBox(null);
            if (Bounds != null)
            {
                Height = Bounds.Max.Y - Bounds.Min.Y;
                Width = Bounds.Max.X - Bounds.Min.X;
            }


            // Very small objects frequently with a height of 0
            // which creates a vertial line in the family panel
            // So, set a reasonable minimum size
            double min = 0.25 / 12;
            // min = 0.25 / 12 ≈ 0.0208, so a box 0 tall and 0.5 wide ends with Height 0.0208 and
            // Width 0.5.
            if (this.Height <= min)
            {
                this.Height = min;
            }
            if (this.Width <= min)
            {
                this.Width = min;
            }
        }
        /// <summary>
        /// Symbol stays null when nothing matches, and then setGeometry is not called, so Height
        /// and Width stay at zero.
        /// </summary>
        internal void GetSymbol(IEnumerable<FamilySymbol> familySymbols)
        {
            Symbol = FamilyUtils.GetSymbol(familySymbols, _familyName, _symbolName, _symbolId);
            if (Symbol != null)
            {
                setGeometry();
            }
        }
        #endregion
    }
}
