#region supress warnings
// Warning CS1591 Missing XML comment for publicly visible type or member
#pragma warning disable CS1591
#endregion

namespace DirectShapeModel.Enums
{
	/// <summary>
	/// Whether a settings condition applies to fabrication parts or to systems.
	/// </summary>
	public enum SettingsConditionType
	{
		Fabrication,
		System
	}
}
