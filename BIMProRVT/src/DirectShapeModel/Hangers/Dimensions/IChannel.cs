/*
 * Describes a trapeze channel: its available sizes, its default depth, checks against a tier type,
 * and display text for sizes.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.UI.ViewModel.SelectLists;
using System.Collections.Generic;

namespace DirectShapeModel.Hangers.Dimensions;

public interface IChannel
{
    List<ChannelSize> AvailableChannelSizes { get; }
    ChannelSize DefaultChannelDepth { get; }
    string TierTypeDescription();

    bool IsSameTrapezeHangerTierType(TrapezeHangerTierTypes hangerTierType);

    /// <summary>
    /// The size as the tier size parameter shows it.
    /// </summary>
    string GetDisplayValue(ChannelSize cs);

    /// <summary>
    /// Builds select-list items from the available depths; appendVaries defaults to false.
    /// </summary>
    List<DefaultItem> GetDefaultItemFromAvailableChannelDepths(bool appendVaries = false);
}
