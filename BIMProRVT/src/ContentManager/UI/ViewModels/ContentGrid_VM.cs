using ContentManager.Settings;
using ContentManager.UI.FormData;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace ContentManager.UI.ViewModels
{
    /// <summary>
    /// The content of the model, one row per item, with the saved overrides of each item.
    /// </summary>
    public class ContentGrid_VM : IViewModel, IDisposable
    {
        public IContentGridData ContentGridData { get; }

        public ObservableCollection<ContentItem_VM> ContentItems { get; }

        public ListCollectionView ContentView { get; }

        public bool GroupByCategory
        {
            get => Get<bool>();
            set
            {
                SetNotify(value);
                ContentView.GroupDescriptions.Clear();
                if (value)
                {
                    ContentView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ContentItem_VM.Category)));
                }
            }
        }

        /// <summary>
        /// Each content item of the model takes its saved override, found by content key; an item
        /// with none starts on the default parameter set.
        /// </summary>
        public ContentGrid_VM(IContentGridData contentGridData, List<ContentItem> contentOverrides, IContentItemData contentItemData)
        {
            ContentGridData = contentGridData;

            var items = (contentGridData?.ContentData ?? new List<IContentItem>())
                .Select(modelItem => contentOverrides?.FirstOrDefault(x => x.ContentKey == modelItem.ContentKey) ?? new ContentItem(modelItem))
                .Select(settings => new ContentItem_VM(settings, contentItemData));

            ContentItems = new ObservableCollection<ContentItem_VM>(items);
            ContentView = new ListCollectionView(ContentItems);
        }

        public void Dispose()
        {
            ContentView.DetachFromSourceCollection();
        }
    }
}
