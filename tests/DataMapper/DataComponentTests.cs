/*
 * Builds small Revit documents in memory and runs each component definition's
 * ComponentFilterPasses predicate on wrapped elements. This shows which part of a data map each
 * element lands in. Assemblies, assembly members and field points are each checked against
 * elements that must not match.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Data;
using DataMapper_Revit.DataComponentDefinitions;
using Xunit;

namespace BIMPro.Tests.DataMapper
{
    // A data map copies values between the parts of a component (an assembly and its members,
    // field points, ...); each part's definition picks the model items that belong to it.
    public class DataComponentTests
    {
        /// <summary>
        /// Wraps an element together with its UniqueId; the first argument is left null.
        /// </summary>
        private static ItemDataSet Item(Element element) => new ItemDataSet(null, element, element.UniqueId);

        [Fact]
        public void AnAssemblyMapReadsTheAssemblyAndWritesItsMembers()
        {
            var doc = new Document("Model.rvt");
            var member = doc.AddElement(new Element());
            var loose = doc.AddElement(new Element());
            // Only member joins the assembly; loose stays outside it.
            var assembly = AssemblyInstance.Create(doc, new List<ElementId> { member.Id }, ElementId.InvalidElementId);

            var assemblies = new DataComponentDefinition_Assembly_Revit().ComponentFilterPasses;
            var members = new DataComponentDefinition_AssemblyElements_Revit().ComponentFilterPasses;

            Assert.True(assemblies(Item(assembly)));
            Assert.False(assemblies(Item(member)));

            Assert.True(members(Item(member)));
            Assert.False(members(Item(loose)));
            // The assembly itself is not one of its own members.
            Assert.False(members(Item(assembly)));
        }

        [Fact]
        public void OnlyInstancesOfTheFieldPointFamilyAreFieldPoints()
        {
            var doc = new Document("Model.rvt");
            // Builds the family, symbol and instance chain through which the filter reads the
            // family name.
            FamilyInstance PlacedFrom(string familyName)
            {
                var family = doc.AddElement(new Family { Name = familyName });
                var symbol = doc.AddElement(new FamilySymbol { Family = family });
                var instance = doc.AddElement(new FamilyInstance());
                instance.Symbol = symbol;
                return instance;
            }

            var fieldPoints = new DataComponentDefinition_FieldPoints_Revit().ComponentFilterPasses;

            Assert.True(fieldPoints(Item(PlacedFrom("FabPro_FieldPoint"))));
            // The family name match is case-sensitive.
            Assert.False(fieldPoints(Item(PlacedFrom("fabpro_fieldpoint"))));
            Assert.False(fieldPoints(Item(PlacedFrom("Pipe Hanger"))));
            // An element that is not a family instance is refused.
            Assert.False(fieldPoints(Item(doc.AddElement(new Element()))));
        }
    }
}
