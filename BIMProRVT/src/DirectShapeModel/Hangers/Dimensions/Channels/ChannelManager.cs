/*
 * Finds channel dimension sets among every IChannel export in the composition container.
 * GetInstance builds one shared instance on its first call. Its constructor replaces the static
 * Channels list, so lookups see only the empty initial list until GetInstance has run. Callers get
 * channels by tier type or by description string, taking the first match or null.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Static;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using BradeLia.Net.Extensions.System_Classes;

namespace DirectShapeModel.Hangers.Dimensions.Channels
{
    public class ChannelManager
    {
        private static ChannelManager _instance;
        private static List<IChannel> Channels = new List<IChannel>();

        protected ChannelManager(List<IChannel> channels)
        {
            // Each construction overwrites the static list, which every instance reads.
            Channels = channels;
        }

        public static ChannelManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ChannelManager(Composition.CompositionContainer.GetExportedValues<IChannel>().ToList());
            }
            return _instance;
        }

        public IChannel GetChannelDimensionsByTierType(TrapezeHangerTierTypes hangerTierType)
        {
            var dimensionChannels = Channels.Where(c => c.IsSameTrapezeHangerTierType(hangerTierType));
            // An empty filter result gives null, the same value FirstOrDefault would give.
            if (dimensionChannels.IsNullOrEmpty())
            {
                return null;
            }
            else
            {
                return dimensionChannels.FirstOrDefault();
            }
        }

        public IChannel GetChannelDimensionsByTypeString(string hangerTypeName)
        {
            // The match is an exact, case-sensitive string comparison against each channel's
            // TierTypeDescription.
            IChannel channelDimension = Channels.Where(c => { return c.TierTypeDescription() == hangerTypeName; }).FirstOrDefault();

            if (channelDimension == null)
            {
                return null;
            }
            else
            {
                return channelDimension;
            }
        }
    }
}
