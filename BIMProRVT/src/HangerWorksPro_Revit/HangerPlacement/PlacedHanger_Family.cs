/*
 * Holds a placed family-instance hanger with its placement point and the content it was created
 * from. Hanger returns the same FamilyInstance typed as an Element, and no argument is checked for
 * null.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Families;

namespace HangerWorksPro_Revit.HangerPlacement
{
    internal class PlacedHanger_Family : IPlacedHanger
    {
        public Element Hanger => FamilyInstance;

        public XYZ HangerPosition { get; }

        internal RevitContent_Base BradeLiaContent { get; }
        internal FamilyInstance FamilyInstance { get; }

        public PlacedHanger_Family(FamilyInstance hanger, XYZ hangerPosition, RevitContent_Base bradeLiaContent)
        {
            FamilyInstance = hanger;
            HangerPosition = hangerPosition;
            BradeLiaContent = bradeLiaContent;
        }
    }
}
