/*
 * Fills the upload fields of a fabrication object by calling its setter extensions, with one
 * variant each for cut pieces, hangers, joints and materials. Every field follows the same rule:
 * with overwriteExistingValues true, the default, every setter runs. With false, a setter runs
 * only when its field is missing, meaning blank text or a null or non-positive number. The
 * variants differ in which fields they cover and in what order. Only cuts and duct materials get
 * length and end preps, and joints set spool name and description after material, service and
 * insulation.
 */
using BradeLia.Common.Enumerations;
using Creation;

namespace BradeLia.Data
{
	internal static class FabProUploadableExtensions
	{
		#region Methods
		
		/// <summary>
		/// Cut pieces are the only variant that takes the element pool. It is passed on to the pipe
		/// end-prep setter together with the interpreted-end-prep flag.
		/// </summary>
		internal static void CalculateCutFabProObjectData(this IFabProUploadable fabProUploadable, ObjectPool<ITraversable> elementPool, bool useInterpretedEndPreps, bool overwriteExistingValues = true)
		{
			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Size))
			{
				fabProUploadable.SetSize();
			}

			// Length and Weight are nullable numbers, and null, 0 or a negative value all count as
			// missing. So with overwrite off, a length of 0 is recalculated while 12.5 is kept.
			if (overwriteExistingValues || fabProUploadable.Length == null || fabProUploadable.Length <= 0)
			{
				fabProUploadable.SetLength();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.DrawingName))
			{
				fabProUploadable.SetSpoolName();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Description))
			{
				fabProUploadable.SetDescription();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.MaterialName))
			{
				fabProUploadable.SetMaterial();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.ServiceName))
			{
				fabProUploadable.SetServiceName();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Insulation))
			{
				fabProUploadable.SetInsulation();
			}

			// The two end preps are treated as one unit and are recalculated only when both are
			// blank. With overwrite off, a piece with one end filled keeps its other end blank.
			if (overwriteExistingValues || (string.IsNullOrWhiteSpace(fabProUploadable.EndPrep1) && string.IsNullOrWhiteSpace(fabProUploadable.EndPrep2)))
			{
				fabProUploadable.SetPipeEndPreps(elementPool, useInterpretedEndPreps);
			}

			if (overwriteExistingValues || fabProUploadable.Weight == null || fabProUploadable.Weight <= 0)
			{
				fabProUploadable.SetWeight();
			}
		}

		/// <summary>
		/// Hangers get the descriptive fields and weight but no length or end preps.
		/// </summary>
		internal static void CalculateHangerFabProObjectData(this IFabProUploadable fabProUploadable, bool overwriteExistingValues = true)
		{
			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Size))
			{
				fabProUploadable.SetSize();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.DrawingName))
			{
				fabProUploadable.SetSpoolName();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Description))
			{
				fabProUploadable.SetDescription();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.MaterialName))
			{
				fabProUploadable.SetMaterial();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.ServiceName))
			{
				fabProUploadable.SetServiceName();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Insulation))
			{
				fabProUploadable.SetInsulation();
			}

			if (overwriteExistingValues || fabProUploadable.Weight == null || fabProUploadable.Weight <= 0)
			{
				fabProUploadable.SetWeight();
			}
		}

		/// <summary>
		/// Joints get no length or end preps either, and set spool name and description last apart
		/// from weight.
		/// </summary>
		internal static void CalculateJointFabProObjectData(this IFabProUploadable fabProUploadable, bool overwriteExistingValues = true)
		{
			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Size))
			{
				fabProUploadable.SetSize();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.MaterialName))
			{
				fabProUploadable.SetMaterial();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.ServiceName))
			{
				fabProUploadable.SetServiceName();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Insulation))
			{
				fabProUploadable.SetInsulation();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.DrawingName))
			{
				fabProUploadable.SetSpoolName();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Description))
			{
				fabProUploadable.SetDescription();
			}

			if (overwriteExistingValues || fabProUploadable.Weight == null || fabProUploadable.Weight <= 0)
			{
				fabProUploadable.SetWeight();
			}
		}

		internal static void CalculateMaterialFabProObjectData(this IFabProUploadable fabProUploadable, bool overwriteExistingValues = true)
		{
			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Size))
			{
				fabProUploadable.SetSize();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.DrawingName))
			{
				fabProUploadable.SetSpoolName();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Description))
			{
				fabProUploadable.SetDescription();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.MaterialName))
			{
				fabProUploadable.SetMaterial();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.ServiceName))
			{
				fabProUploadable.SetServiceName();
			}

			if (overwriteExistingValues || string.IsNullOrWhiteSpace(fabProUploadable.Insulation))
			{
				fabProUploadable.SetInsulation();
			}

			if (overwriteExistingValues || fabProUploadable.Weight == null || fabProUploadable.Weight <= 0)
			{
				fabProUploadable.SetWeight();
			}

			// Length and end preps are set only for ducts; any other material keeps whatever
			// length and end preps it already has.
			if (fabProUploadable.MepType == MepType.Duct)
			{
				// With overwrite off, all four duct end preps must be blank before any of them is
				// recalculated.
				if (overwriteExistingValues || (string.IsNullOrWhiteSpace(fabProUploadable.EndPrep1) && string.IsNullOrWhiteSpace(fabProUploadable.EndPrep2) && string.IsNullOrWhiteSpace(fabProUploadable.EndPrep3) && string.IsNullOrWhiteSpace(fabProUploadable.EndPrep4)))
				{
					fabProUploadable.SetDuctEndPreps();
				}

				if (overwriteExistingValues || fabProUploadable.Length == null || fabProUploadable.Length <= 0)
				{
					fabProUploadable.SetLength();
				}
			}
		}
		#endregion
	}
}
