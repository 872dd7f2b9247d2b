using System.Reflection;

[assembly: AssemblyVersion("9.2.0.0")]
