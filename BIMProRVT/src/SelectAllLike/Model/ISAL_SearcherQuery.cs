using System.Collections.Generic;

namespace SelectAllLike.Model
{
    /// <summary>
    /// The searches to run together, and whether their results are joined (union) or narrowed
    /// to the elements all of them find (intersection).
    /// </summary>
    public interface ISAL_SearcherQuery
    {
        bool UnionResults { get; }
        IEnumerable<Search> Searches { get; }
    }
}
