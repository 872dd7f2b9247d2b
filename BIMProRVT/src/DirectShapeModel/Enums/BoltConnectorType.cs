/*
 * Bolt connector gender; None has no Description attribute, unlike Male and Female.
 */
using System.ComponentModel;

namespace DirectShapeModel.Enums
{
	public enum BoltConnectorType
	{
		None,
		[Description("MALE")]
		Male,
		[Description("FEMALE")]
		Female
	}
}
