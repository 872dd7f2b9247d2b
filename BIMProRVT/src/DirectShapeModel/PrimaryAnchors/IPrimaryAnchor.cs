/*
 * Primary anchor contract: its hardware kind, catalog name, full name and sized description, and
 * parsing a description back into a nullable hardware kind.
 */
using System;
using DirectShapeModel.Enums;

namespace DirectShapeModel.PrimaryAnchors
{
	public interface IPrimaryAnchor
	{
		RodTopHardware RodTopHardware { get; }
		string NameCatalog { get; }
		string GetFullDescription(double diameter);
		string GetFullName();
		bool TryGetRodTopHardware(string description, out Nullable<RodTopHardware> rodTopHardware);
	}
}
