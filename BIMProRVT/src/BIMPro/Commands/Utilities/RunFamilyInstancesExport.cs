/*
 * Reads every FamilyInstance in the command's document into a message holding its id as text, its
 * name and its level id as an integer. Unlike the duct export, a document with no instances gives
 * an empty list rather than an error.
 */
namespace BIMPro.Commands.Utilities
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using BradeLia.Revit.Extensions;
    using BradeLia.Revit.Ribbon;
    using IxviDex.Entities;
    using SolmeRia.Revit.Commands;

    /// <summary>
    /// Export the family instance data
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class RunFamilyInstancesExport : INamedPipeCommand<FamilyInstanceDataMessage>
    {
        internal override bool RequireNetwork => true;

        internal override bool RequireJob => true;

        internal override bool RequirePackage => false;

        internal override BradeLiaButton Button { get; }

        protected override ICollection<FamilyInstanceDataMessage> GetElements()
        {
            var collector = new FilteredElementCollector(this.Doc);
            // OfClass filters by class alone, so instances of any category are included; ToList
            // runs the query once here.
            return collector
                .OfClass(typeof(FamilyInstance))
                .Select(a => new FamilyInstanceDataMessage
                                 {
                                     Id = a.Id.ToString(),
                                     Name = a.Name,
                                     LevelId = a.LevelId.GetValue_Integer()
                                 })
                .ToList();
        }
    }
}
