/*
 * Writes one spool name onto the members of a Revit assembly, either through
 * FabricationPart.SpoolName or through the BIMPro spool-name shared parameter found by GUID.
 * Overloads that take only the assembly resolve its member ids in the assembly's document and pass
 * the resulting list on. Every path therefore ends in one of the two List overloads, which do the
 * writes. Revit needs an open transaction around these calls because they modify the model.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;

namespace Revit_Core.Extensions;

internal static class AssemblyExtensions
{
	internal static void SetAssemblyFabPartSpoolNames(this AssemblyInstance assembly, string assemblyName)
	{
		// OfType drops members that are not fabrication parts, along with any ids the document
		// does not resolve to an element.
		SetAssemblyFabPartSpoolNames(assembly, assemblyName, assembly.GetMemberIds().Select((ElementId p) => ((Element)assembly).Document.GetElement(p)).OfType<FabricationPart>().ToList());
	}

	internal static void SetAssemblyFabPartSpoolNames(this AssemblyInstance assembly, string assemblyName, IEnumerable<FabricationPart> assemblyFabParts = null)
	{
		SetAssemblyFabPartSpoolNames(assembly, assemblyName, assemblyFabParts.ToList());
	}

	internal static void SetAssemblyFabPartSpoolNames(this AssemblyInstance assembly, string assemblyName, List<FabricationPart> assemblyFabParts = null)
	{
		assemblyFabParts.SetAssemblyFabPartSpoolNames(assemblyName);
	}

	internal static void SetAssemblyFabPartSpoolNames(this List<FabricationPart> fabParts, string assemblyName)
	{
		fabParts.ForEach(delegate(FabricationPart p)
		{
			p.SpoolName = assemblyName;
		});
	}

	internal static void SetAssemblyMemberSpoolNameParameters(this AssemblyInstance assembly, string assemblyName)
	{
		SetAssemblyMemberSpoolNameParameters(assembly, assemblyName, assembly.GetMemberIds().Select((ElementId p) => ((Element)assembly).Document.GetElement(p)).ToList());
	}

	internal static void SetAssemblyMemberSpoolNameParameters(this AssemblyInstance assembly, string assemblyName, List<Element> assemblyMembers = null)
	{
		// The assembly itself joins the member list so that it also receives the parameter, and
		// the caller's list is changed in place.
		assemblyMembers.Add(assembly);
		SetAssemblyMemberSpoolNameParameters(assemblyMembers, assemblyName);
	}

	internal static void SetAssemblyMemberSpoolNameParameters(this List<Element> elements, string assemblyName)
	{
		// Elements in excluded categories are skipped. Elements that lack the parameter or hold it
		// read-only are passed over silently instead of failing.
		elements.Where((Element x) => !CategoryHelpers.InvalidCatsForSpoolName.Contains((BuiltInCategory)x.Category.Id.GetValue_Integer())).Select((Element p) => p.get_Parameter(KeyDefs.BIMPro.FpSpoolName.GUID)).Where((Parameter p) => p != null && !((APIObject)p).IsReadOnly)
			.ToList()
			.ForEach(delegate(Parameter p)
			{
				p.Set(assemblyName);
			});
	}
}
