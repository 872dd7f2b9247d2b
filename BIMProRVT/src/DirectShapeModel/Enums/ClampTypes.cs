/*
 * Clamp profile numbers 1 and 2, with INVALID at -1; no member is 0, so default(ClampTypes)
 * matches none.
 */
namespace DirectShapeModel.Enums
{
	public enum ClampTypes
	{
		INVALID = -1,
        Profile_1 = 1,
        Profile_2 = 2,
	}
}
