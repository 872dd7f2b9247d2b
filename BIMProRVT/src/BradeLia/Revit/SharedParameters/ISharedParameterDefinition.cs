using Autodesk.Revit.DB;

namespace BradeLia.Revit.SharedParameters
{
    /// <summary>
    /// Describes how a shared parameter is bound: its name, group and instance or type binding.
    /// </summary>
    internal interface ISharedParameterDefinition
    {
        /// <summary>
        /// Name of the parameter
        /// </summary>
        string ParameterName { get; }

        /// <summary>
        /// Name of the property group that the parameter belongs to
        /// </summary>
        string ParameterGroup { get; }

        /// <summary>
        /// Specifies if the parameter is an instance parameter
        /// </summary>
        bool IsInstance { get; }

        /// <summary>
        /// The Revit group in which the parameter shows.
        /// </summary>
        BuiltInParameterGroup RevitParameterGroup { get; }
    }
}
