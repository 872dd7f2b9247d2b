using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

[assembly: InternalsVisibleTo("BIMPro.Tests")]

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("PhotoframesRevit")]
[assembly: AssemblyDescription("BradeLia BIM API for Revit viewframes")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("BradeLia")]
[assembly: AssemblyProduct("PhotoframesRevit")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// Revert to Application Default theme for Dialog Boxes
[assembly: ThemeInfo(
    ResourceDictionaryLocation.None, //where theme specific resource dictionaries are located
    //(used if a resource is not found in the page,
    // or application resource dictionaries)
    ResourceDictionaryLocation.SourceAssembly //where the generic resource dictionary is located
    //(used if a resource is not found in the page,
    // app, or any theme specific resource dictionaries)
)]

// Version information for an assembly
[assembly: AssemblyVersion("9.2.2.0")]
[assembly: AssemblyFileVersion("9.2.2.0")]
