/*
 * Checks which elements a searcher returns from a three-element model: a pipe on Level 1, a pipe
 * on Level 2 and a duct on Level 1. xUnit builds a new instance of the class for each test, so the
 * constructor rebuilds the document and elements every time. Each test makes criteria, wraps them
 * in a Search or a Query, and asks a fresh searcher over the three ids for matches. It then
 * compares the returned ids with the expected ones, in the order the elements were added.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using SelectAllLike.Model;
using SelectAllLike_Revit;
using Xunit;

namespace BIMPro.Tests.SelectAllLike
{
    // Select All Like selects the elements of the view that match saved searches: by category,
    // level and so on, with all or any criteria of a search, and the searches joined or crossed.
    public class SelectAllLikeMatchingTests
    {
        /// <summary>
        /// The constructor fills this document and Searcher reads from it, so each test starts from
        /// an unchanged model.
        /// </summary>
        private readonly Document doc = new Document("Model.rvt");
        private readonly Element pipeOnLevel1, pipeOnLevel2, ductOnLevel1;

        public SelectAllLikeMatchingTests()
        {
            var level1 = doc.AddElement(new Level { Name = "Level 1", Elevation = 0 });
            var level2 = doc.AddElement(new Level { Name = "Level 2", Elevation = 12 });
            // Adds a bare element and sets only its category and level id, the two attributes that
            // the ByCategory and ByLevel criteria below are compared against.
            Element Placed(BuiltInCategory category, Level level)
            {
                var element = doc.AddElement(new Element());
                element.Category = doc.GetCategory(new ElementId(category));
                element.LevelId = level.Id;
                return element;
            }
            // pipeOnLevel1 differs from pipeOnLevel2 only in level and from ductOnLevel1 only in
            // category, so each assertion shows which criterion decided the result.
            pipeOnLevel1 = Placed(BuiltInCategory.OST_PipeCurves, level1);
            pipeOnLevel2 = Placed(BuiltInCategory.OST_PipeCurves, level2);
            ductOnLevel1 = Placed(BuiltInCategory.OST_DuctCurves, level1);
        }

        /// <summary>
        /// The ids are given in creation order, and the expected arrays in the tests list ids in
        /// that same order.
        /// </summary>
        private SAL_Searcher Searcher() =>
            new SAL_Searcher(new ModelSearchData(doc, new[] { pipeOnLevel1.Id, pipeOnLevel2.Id, ductOnLevel1.Id }));

        /// <summary>
        /// Each value is wrapped as a SearchCriteriaValue with only DisplayValue set, and cast to
        /// object to fill BindableValues; matching is against text such as "PipeCurves" or "Level
        /// 1".
        /// </summary>
        private static SearchCriteria Criterion(SelectionFilterType filterType, EvaluationType evaluation, params string[] values) =>
            new SearchCriteria
            {
                FilterType = filterType,
                EvaluationType = evaluation,
                BindableValues = values.Select(v => (object)new SearchCriteriaValue { DisplayValue = v }).ToList(),
            };

        private static Search Find(bool matchesAll, params SearchCriteria[] criteria) =>
            new Search { MatchesAllCriteria = matchesAll, SearchCriteria = criteria.ToList() };

        private class Query : ISAL_SearcherQuery
        {
            public IEnumerable<Search> Searches { get; set; }
            public bool UnionResults { get; set; }
        }

        [Fact]
        public void ASearchFindsTheElementsMeetingAllOrAnyOfItsCriteria()
        {
            var pipes = Criterion(SelectionFilterType.ByCategory, EvaluationType.EqualTo, "PipeCurves");
            var onLevel1 = Criterion(SelectionFilterType.ByLevel, EvaluationType.EqualTo, "Level 1");

            // With all criteria required, only pipeOnLevel1 is both a pipe and on Level 1; with
            // any, pipeOnLevel2 passes as a pipe and ductOnLevel1 passes by its level, so all
            // three match.
            Assert.Equal(new[] { pipeOnLevel1.Id }, Searcher().GetSearchCriteriaElementIds(Find(true, pipes, onLevel1)));
            Assert.Equal(new[] { pipeOnLevel1.Id, pipeOnLevel2.Id, ductOnLevel1.Id }, Searcher().GetSearchCriteriaElementIds(Find(false, pipes, onLevel1)));
        }

        [Fact]
        public void ACriterionWithSeveralValuesNeedsOneOfThemOrForANegationNoneOfThem()
        {
            var pipesOrDucts = Criterion(SelectionFilterType.ByCategory, EvaluationType.EqualTo, "PipeCurves", "DuctCurves");
            var notOnLevel2Or3 = Criterion(SelectionFilterType.ByLevel, EvaluationType.NotEqualTo, "Level 2", "Level 3");

            // Every element is a pipe or a duct, so one matching value is enough for all 3. For
            // NotEqualTo, an element drops out if its level equals either value; "Level 3" matches
            // no level, so only pipeOnLevel2 is removed.
            Assert.Equal(3, Searcher().GetSearchCriteriaElementIds(Find(true, pipesOrDucts)).Count);
            Assert.Equal(new[] { pipeOnLevel1.Id, ductOnLevel1.Id }, Searcher().GetSearchCriteriaElementIds(Find(true, notOnLevel2Or3)));
        }

        [Fact]
        public void SeveralSearchesAreJoinedOrCrossed()
        {
            var pipes = Find(true, Criterion(SelectionFilterType.ByCategory, EvaluationType.EqualTo, "PipeCurves"));
            var level1 = Find(true, Criterion(SelectionFilterType.ByLevel, EvaluationType.EqualTo, "Level 1"));

            var joined = Searcher().GetSearchCriteriaElementIds(new Query { Searches = new List<Search> { pipes, level1 }, UnionResults = true });
            var crossed = Searcher().GetSearchCriteriaElementIds(new Query { Searches = new List<Search> { pipes, level1 }, UnionResults = false });

            // The union of {pipe 1, pipe 2} and {pipe 1, duct} has 3 ids, and their intersection
            // is pipe 1 alone.
            Assert.Equal(3, joined.Count);
            Assert.Equal(new[] { pipeOnLevel1.Id }, crossed);
            // With no searches the result is empty; UnionResults is left false here.
            Assert.Empty(Searcher().GetSearchCriteriaElementIds(new Query { Searches = new List<Search>() }));
        }
    }
}
