using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Revit.PropertyData;

namespace ObroLix.ProjectManagement.Views
{
    /// <summary>
    /// A spool view read from a spool assembly: its name, area, files and package as the model
    /// holds them.
    /// </summary>
    public class SpoolView_Revit : SpoolView
    {
        private readonly AssemblyInstance _assembly;

        public SpoolView_Revit(AssemblyInstance assembly)
        {
            _assembly = assembly;
            SpoolName = assembly.AssemblyTypeName;
            OriginalName = assembly.AssemblyTypeName;
            Area = PropDefs.BIMPro.m_area.GetProperty(assembly)?.Value as string;
            PdfPath = PropDefs.BIMPro.m_pdf_file.GetProperty(assembly)?.Value as string;
            MajPath = PropDefs.BIMPro.m_maj_path.GetProperty(assembly)?.Value as string;
            PackageName = assembly.get_Parameter(KeyDefs.BIMPro.FpElementPackageName.GUID)?.AsString();
            // A package id that is not a number counts as no package.
            PackageId = int.TryParse(assembly.get_Parameter(KeyDefs.BIMPro.FpElementPackageId.GUID)?.AsString(), out var packageId) ? packageId : (int?)null;
        }

        public AssemblyInstance GetAssembly() => _assembly;
    }
}
