/*
 * Pairs one hanger rod with the anchor family instance placed for it; either can be reassigned
 * later.
 */
namespace HangerWorksPro_Revit.FabPartHangerUpdating;

internal class FabPartSupportSystem
{
    public FabPartSupportSystem(FabPartRod rod, Autodesk.Revit.DB.FamilyInstance anchor)
    {
        Rod = rod;
        Anchor = anchor;
    }

    internal FabPartRod Rod { get; set; }
    internal Autodesk.Revit.DB.FamilyInstance Anchor { get; set; }
}
