/*
 * Lists of service and material names offered as filter criteria.
 */
using System.Collections.Generic;

namespace HangerWorksPro.FormData
{
    public interface IFilterCriteriaFormData
    {
        List<string> Services { get; }
        List<string> Materials { get; }
    }
}
