using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.SelectLists;

namespace DirectShapeModel.Hangers.Dimensions.Channels
{
    /// <summary>
    /// A tier profile with its catalog of sizes; the size at the default index is the one a new
    /// tier of this type gets.
    /// </summary>
    public abstract class TrapezeChannel : IChannel
    {
        private readonly int _defaultIndex;

        protected TrapezeChannel(List<ChannelSize> availableChannelSizes, int defaultIndex)
        {
            AvailableChannelSizes = availableChannelSizes;
            _defaultIndex = defaultIndex;
        }

        public List<ChannelSize> AvailableChannelSizes { get; }

        public ChannelSize DefaultChannelDepth => AvailableChannelSizes.ElementAtOrDefault(_defaultIndex);

        public abstract string TierTypeDescription();

        public abstract bool IsSameTrapezeHangerTierType(TrapezeHangerTierTypes hangerTierType);

        /// <summary>
        /// The size as "depth x width x thickness".
        /// </summary>
        public virtual string GetDisplayValue(ChannelSize cs)
        {
            return cs.DisplayValue;
        }

        /// <summary>
        /// One pick item a size, shown by its display value. appendVaries adds the "&lt;varies&gt;"
        /// item, whose size is the one that stands for a mixed selection.
        /// </summary>
        public List<DefaultItem> GetDefaultItemFromAvailableChannelDepths(bool appendVaries = false)
        {
            var items = AvailableChannelSizes.Select(size => new DefaultItem(GetDisplayValue(size), size)).ToList();
            if (appendVaries)
            {
                items.Add(new DefaultItem(Constants.DIFFERENT_VALUES, new ChannelSize(0.25, 0.25, 0.03)));
            }

            return items;
        }
    }
}
