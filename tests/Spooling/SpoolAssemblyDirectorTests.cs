/*
 * Runs the spool director on hand-built runs of pipe fittings, without reading connectors from a
 * model. Part adds a FamilyInstance to the test document and gives it two round end connectors of
 * one size. run links the parts in order into a graph. spools creates a director without calling
 * its constructor, sets the three private fields it needs by reflection, and asks it for spools.
 * members turns each spool into its sorted member ids so they can be compared with the expected
 * parts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Traversal;
using Creation;
using ObroLix.Spools;
using Xunit;
using static BradeLia.Revit.Traversal.Selections;

namespace BIMPro.Tests.Spooling
{
    // Auto spool: a connected run of parts is cut into spools by the spool settings' rules and break rules.
    public class SpoolAssemblyDirectorTests
    {
        // A pipe part of the run: a model element with one size, joined to the parts next to it.
        private class Part : ITraversable_Revit, ZalraVel.Data.ISizeComputable
        {
            /// <summary>
            /// Both connectors get the same size in feet, so a part has exactly one size for the
            /// size rules to check.
            /// </summary>
            public Part(Document document, FormType formType, double sizeInFeet)
            {
                Element = document.AddElement(new FamilyInstance());
                Element.Category = document.GetCategory(new ElementId(BuiltInCategory.OST_PipeFitting));
                Id = Element.Id.ToString();
                UniqueId = Element.UniqueId;
                FormType = formType;
                // The connector ids 1 and 2 only tell the two ends apart; which parts are
                // neighbours comes from the graph edges built by run.
                ConnectorDatas = new List<ConnectorData> { new End(1, sizeInFeet), new End(2, sizeInFeet) };
            }
            public Element Element { get; }
            public string Id { get; set; }
            public string UniqueId { get; set; }
            public string AssemblyInstanceId { get; set; } = "-1";
            public string CategoryName { get; set; } = "OST_PipeFitting";
            public FormType FormType { get; }
            public List<ConnectorData> ConnectorDatas { get; set; }
            public MepType MepType => MepType.Pipe;
            public RevitElementType RevitElementType => RevitElementType.CustomFamily;
            public ItemDataSet ElementData => null;
        }

        private class End : ConnectorData
        {
            /// <summary>
            /// The single entry in the size list is the connector size. The shape is "Round", the
            /// system is "Piping" and the connector type is End; the remaining arguments are empty
            /// strings, zeros or false.
            /// </summary>
            public End(int id, double sizeInFeet)
                : base(id, string.Empty, new List<double> { sizeInFeet }, 0, 0, 0, string.Empty, "Round", "Piping", false, RevitConnectorType.End) { }

            /// <summary>
            /// Returning null means no neighbour is ever found through the connector, so the graph
            /// passed to the director is the only source of connections.
            /// </summary>
            private protected override ConnectorData getConnectedConnector(IObjectPool<ITraversable> elementPool, ITraversable owner) => null;
            public override void setName(object connector, object element) { }
        }

        // The parts in run order, each joined to the next.
        private static Graph<ITraversable> run(params Part[] parts) =>
            new Graph<ITraversable>(parts, parts.Zip(parts.Skip(1), (a, b) => System.Tuple.Create<ITraversable, ITraversable>(a, b)));

        // The director's spools of the run. Its constructor reads the run from the model's connectors, which
        // the test builds itself; so the test gives the director the fields that constructor sets and this
        // uses: the document, the settings and the connected run.
        private static List<SpoolAssembly> spools(Document document, SpoolAssemblySetting setting, Graph<ITraversable> graph)
        {
            // GetUninitializedObject skips the constructor, so every field starts at its default;
            // only the three fields set below hold values when GetSpoolAssemblies runs.
            var director = (SpoolAssemblyDirector)RuntimeHelpers.GetUninitializedObject(typeof(SpoolAssemblyDirector));
            // GetField looks up a private instance field by name. If a field is renamed, it
            // returns null and SetValue throws NullReferenceException, so these names must match
            // the director's fields.
            void set(string field, object value) =>
                typeof(SpoolAssemblyDirector).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(director, value);
            set("_doc", document);
            set("_setting", setting);
            set("_splitBIMProElementGraphs", new List<Graph<ITraversable>> { graph });
            return director.GetSpoolAssemblies(null);
        }

        /// <summary>
        /// Member ids are sorted by IntegerValue, so the expected arrays must list parts in
        /// ascending id order whatever order the assembly returns its members in.
        /// </summary>
        private static List<ElementId[]> members(IEnumerable<SpoolAssembly> spools) =>
            spools.Select(s => s.Assembly.GetMemberIds().OrderBy(id => id.IntegerValue).ToArray()).ToList();

        [Fact]
        public void ARunWhoseEndPartHasAnUnlistedSizeStillSpoolsTheRest()
        {
            var document = new Document("Auto spool model.rvt");
            // 0.5 ft is 6 inches, and 2.0 / 12 ft below is 2 inches.
            var sixInchCoupling = new Part(document, FormType.Coupling, 0.5);
            var elbow = new Part(document, FormType.Elbow, 2.0 / 12);
            var coupling = new Part(document, FormType.Coupling, 2.0 / 12);
            var setting = new SpoolAssemblySetting();
            // Only the size parts computed from the elbow (the 2-inch size) are supported, so the
            // 6-inch coupling at the start of the run has a size that is not listed.
            setting.SupportedSizes.AddRange(ZalraVel.Data.SizeComputableExtensions.GetSizeParts(elbow, "-"));

            var result = spools(document, setting, run(sixInchCoupling, elbow, coupling));

            // The test expects exactly one spool, made of the elbow and coupling, with the
            // unlisted coupling left out instead of stopping the whole run.
            var spool = Assert.Single(members(result));
            Assert.Equal(new[] { elbow.Element.Id, coupling.Element.Id }, spool);
        }

        [Fact]
        public void AFlangeThatABreakRuleKeepsEndsItsSpool()
        {
            var document = new Document("Auto spool model.rvt");
            var elbow = new Part(document, FormType.Elbow, 0.5);
            var coupling = new Part(document, FormType.Coupling, 0.5);
            var flange = new Part(document, FormType.Flange, 0.5);
            var nextElbow = new Part(document, FormType.Elbow, 0.5);
            var setting = new SpoolAssemblySetting();
            // SupportedSizes is left empty here, yet every part is still expected in a spool. The
            // rule allows 1 flange per spool and keeps that flange as the spool's last element.
            setting.SpoolAssemblyBreakSettings.Add(new BreakByFormTypeSetting { FormType = FormType.Flange, MaxCount = 1, KeepLastElement = true });

            var result = spools(document, setting, run(elbow, coupling, flange, nextElbow));

            // Trace: elbow, coupling and flange fill the first spool, which ends at the flange;
            // nextElbow then starts a second spool of its own.
            Assert.Equal(2, result.Count);
            Assert.Equal(new[] { elbow.Element.Id, coupling.Element.Id, flange.Element.Id }, members(result)[0]);
            Assert.Equal(new[] { nextElbow.Element.Id }, members(result)[1]);
        }
    }
}
