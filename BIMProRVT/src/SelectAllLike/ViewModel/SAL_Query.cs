/*
 * Carries the searches and the union flag to a searcher. The single-search constructor leaves
 * UnionResults false, and the interface exposes the same list as IEnumerable.
 */
using SelectAllLike.Model;
using System.Collections.Generic;

namespace SelectAllLike.ViewModel
{
    public class SAL_Query : ISAL_SearcherQuery
    {
       public SAL_Query(Search search)
        {
            Searches = new List<Search>() { search };
        }

        public SAL_Query(bool unionResults, List<Search> searches)
        {
            UnionResults = unionResults;
            Searches = searches;
        }

        public bool UnionResults { get; }
        public List<Search> Searches { get; }

        IEnumerable<Search> ISAL_SearcherQuery.Searches => Searches;
    }
}
