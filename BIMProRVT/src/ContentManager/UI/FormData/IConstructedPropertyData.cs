/*
 * Extends property item data with a display string for each Operator choice.
 */
using System.Collections.Generic;
using ContentManager.UI.ViewModels;
using BradeLia.Common.Enumerations;

namespace ContentManager.UI.FormData;

public interface IConstructedPropertyData : IPropertyItemData
{
    Dictionary<Operator, string> OperatorOptions { get; }
}
