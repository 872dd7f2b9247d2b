/*
 * Content items together with parameter sets, which are wrapped as ParameterSet_VM view models
 * over ParameterSet.
 */
using System.Collections.Generic;
using ContentManager.Settings;
using ContentManager.UI.ViewModels;
using BradeLia.ViewModels;

namespace ContentManager.UI.FormData;

public interface IContentItemData
{
    List<IContentItem> ContentData { get; }
    ViewModelCollection<ParameterSet_VM, ParameterSet> ParameterSets { get; set; }
}
