/*
 * Combines constructed property data with parameter sets, default property overrides, and a check
 * of whether a property is valid for a given content item.
 */
using System.Collections.Generic;
using ContentManager.Settings;
using ContentManager.UI.ViewModels;
using BradeLia.ViewModels;

namespace ContentManager.UI.FormData;

public interface IContentOverrideData : IConstructedPropertyData
{ 
    ViewModelCollection<ParameterSet_VM, ParameterSet> ParameterSets { get; set; }
    List<ConstructedProperty> DefaultPropertyOverrides { get; }
    bool IsValidForContent(ConstructedProperty property, IContentItem contentItem);
}
