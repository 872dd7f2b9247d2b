/*
 * Collects the ducts in the command's document and turns each into a message with its id as text,
 * name, category name, width and height. GetElements builds a collector, narrows it with the
 * filter from GetDuctsFilter, stops with an error when nothing matches, and passes the matches to
 * GetDuctsData to build the list. The overrides at the top declare that the command needs a
 * network and a job but not a package.
 */
namespace BIMPro.Commands.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using BradeLia.Revit.Ribbon;
    using IxviDex.Entities;
    using SolmeRia.Revit.Commands;

    /// <summary>
    /// Export the duct data
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class RunDuctsExport : INamedPipeCommand<DuctDataMessage>
    {
        internal override bool RequireNetwork => true;

        internal override bool RequireJob => true;

        internal override bool RequirePackage => false;

        internal override BradeLiaButton Button { get; }

        protected override ICollection<DuctDataMessage> GetElements()
        {
            var collector = new FilteredElementCollector(this.Doc);
            var ducts = collector.WherePasses(this.GetDuctsFilter());

            // Any() runs the filtered query; with no match the command throws instead of returning
            // an empty list.
            if (!ducts.Any())
            {
                throw new InvalidOperationException("There are no ducts in this document.");
            }

            return this.GetDuctsData(ducts);
        }

        private LogicalAndFilter GetDuctsFilter()
        {
            var classFilter = new ElementClassFilter(typeof(Duct));
            var categoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves);
            // The two filters are joined with AND, so an element passes only if it is a Duct and
            // also in the duct curve category.
            return new LogicalAndFilter(classFilter, categoryFilter);
        }

        private ICollection<DuctDataMessage> GetDuctsData(IEnumerable<Element> elements)
        {
            var list = new List<DuctDataMessage>();
            foreach (var element in elements)
            {
                try
                {
                    // Elements with a null or empty name are left out, and an exception while
                    // reading one element skips only that element.
                    if (element is Duct duct && !string.IsNullOrEmpty(element.Name))
                    {
                        var data = new DuctDataMessage
                        {
                            Id = element.Id.ToString(),
                            Name = element.Name,
                            CategoryName = element.Category?.Name,
                            Width = duct.Width,
                            Height = duct.Height
                        };

                        list.Add(data);
                    }
                }
                catch (Exception)
                {
                }
            }

            return list;
        }
    }
}
