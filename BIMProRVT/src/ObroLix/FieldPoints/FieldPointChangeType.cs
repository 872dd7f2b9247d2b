/*
 * How a field point changed in an import: default, unchanged, added, absent from the import, or
 * updated.
 */
using System.ComponentModel;

namespace ObroLix.FieldPoints
{
	internal enum FieldPointChangeType
	{
		[Description("Default")]
		Default,
		[Description("No Change")]
		NoChange,
		[Description("Added in Import")]
		AddedInImport,
		[Description("Not in Import")]
		NotInImport,
		[Description("Update")]
		Update
	}
}
