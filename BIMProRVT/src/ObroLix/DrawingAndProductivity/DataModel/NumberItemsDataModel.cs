using BradeLia.ViewModels;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// The item numbering dialog's model: the tree of items to number (from the selection or from
    /// the active view), the text parameters the numbers can go into, and the tags that can show
    /// them. Every change of the tree's marks recounts the checked items and rebuilds the
    /// parameter and tag lists from them.
    /// </summary>
    public abstract class NumberItemsDataModel : IViewModel
    {
        protected bool selectionActiveViewFlag;
        private List<FilterFieldWithSource> _allItemsParameters = new List<FilterFieldWithSource>();
        private readonly HashSet<string> _selectedSources = new HashSet<string>();

        /// <summary>
        /// True numbers the selection, false the active view.
        /// </summary>
        public abstract bool SelectionActiveViewFlag { get; set; }

        public ItemNumberingSettings Settings { get => Get<ItemNumberingSettings>(); set => SetNotify(value); }

        public List<FilterFieldWithSource> FilterFields { get; set; }

        public Dictionary<string, ItemTagPropInfo> LocalStorage { get; set; }

        public List<ItemStructure> ItemsListStructure
        {
            get => Get<List<ItemStructure>>();
            set { SetNotify(value); OnTreeViewCheckChange(); }
        }

        public List<ItemStructure> SelectionViewStructure { get; set; }

        public List<ItemStructure> ActiveViewStructure { get; set; }

        public List<string> ParametersSources { get => Get<List<string>>(); set => SetNotify(value); }

        /// <summary>
        /// The writable text parameters of the checked items, narrowed to the sources picked with
        /// ChangeSelectedTargetFilters.
        /// </summary>
        public List<FilterFieldWithSource> ItemsParametersList
        {
            get => Get<List<FilterFieldWithSource>>();
            set
            {
                _allItemsParameters = value ?? new List<FilterFieldWithSource>();
                SetNotify(_allItemsParameters.Where(p => _selectedSources.Count == 0 || _selectedSources.Contains(p.Source)).ToList());
            }
        }

        public FilterFieldWithSource TargetParameter { get => Get<FilterFieldWithSource>(); set => SetNotify(value); }

        /// <summary>
        /// The tag family names that can annotate the checked items.
        /// </summary>
        public List<string> AnnotateTags { get => Get<List<string>>(); set { SetNotify(value); NotifyPropertyChanged(nameof(AnnotateTags_Bool)); } }

        public bool AnnotateTags_Bool => AnnotateTags?.Any() ?? false;

        /// <summary>
        /// Place a tag on each numbered item.
        /// </summary>
        public bool AnnotateTagsFlag { get => Get<bool>(); set => SetNotify(value); }

        public string TargetAnnotationTag { get => Get<string>(); set => SetNotify(value); }

        public bool TargetAnnotationTagState { get => Get<bool>(); set => SetNotify(value); }

        /// <summary>
        /// Use each category's default tag instead of TargetAnnotationTag.
        /// </summary>
        public bool DefaultTag { get => Get<bool>(); set => SetNotify(value); }

        public int NumberOfSelectedItems_Number { get => Get<int>(); set { SetNotify(value); NotifyPropertyChanged(nameof(NumberOfSelectedItems_Bool)); } }

        public bool NumberOfSelectedItems_Bool => NumberOfSelectedItems_Number > 0;

        /// <summary>
        /// [0] the sources, [1] the fields, [2] the fabrication dimension names of the listed items.
        /// </summary>
        public abstract ArrayList GetParamsObject();

        protected abstract void GetParametersAndTagList(List<string> selectedIds, Dictionary<string, ItemTagPropInfo> localStorage);

        public abstract void OnClose();

        /// <summary>
        /// The ids of the checked leaves, in tree order.
        /// </summary>
        public List<string> GetIds(List<ItemStructure> structure)
        {
            var ids = new List<string>();
            foreach (var node in structure ?? new List<ItemStructure>())
            {
                if (node.Children == null || node.Children.Count == 0)
                {
                    if (node.Selection == true)
                        ids.AddRange(node.Ids.Where(id => !ids.Contains(id)));
                }
                else
                {
                    ids.AddRange(GetIds(node.Children).Where(id => !ids.Contains(id)));
                }
            }
            return ids;
        }

        public void SelectDeSelectAll(bool selection)
        {
            foreach (var node in ItemsListStructure ?? new List<ItemStructure>())
                node.Selection = selection;
            OnTreeViewCheckChange();
        }

        /// <summary>
        /// Checks the node with this id and unchecks everything else.
        /// </summary>
        public void SelectOnly(string id)
        {
            foreach (var node in ItemsListStructure ?? new List<ItemStructure>())
                node.Selection = false;
            var selected = find(ItemsListStructure, id);
            if (selected != null)
                selected.Selection = true;
            OnTreeViewCheckChange();
        }

        /// <summary>
        /// Marks each parent from its children, then recounts the checked items and rebuilds the
        /// parameter and tag lists.
        /// </summary>
        public void OnTreeViewCheckChange()
        {
            foreach (var node in ItemsListStructure ?? new List<ItemStructure>())
                recalculate(node);

            var ids = GetIds(ItemsListStructure);
            NumberOfSelectedItems_Number = ids.Count;
            if (LocalStorage != null)
                GetParametersAndTagList(ids, LocalStorage);
        }

        /// <summary>
        /// Picks a source in or out of the parameter list; with none picked every source shows.
        /// </summary>
        public void ChangeSelectedTargetFilters(string source)
        {
            if (!_selectedSources.Remove(source))
                _selectedSources.Add(source);
            ItemsParametersList = _allItemsParameters;
        }

        private static ItemStructure find(List<ItemStructure> structure, string id)
        {
            foreach (var node in structure ?? new List<ItemStructure>())
            {
                if (node.Id == id)
                    return node;
                var found = find(node.Children, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static void recalculate(ItemStructure node)
        {
            if (node.Children == null || node.Children.Count == 0)
                return;
            node.Children.ForEach(recalculate);
            var first = node.Children.First().Selection;
            node.SetSelectionWithoutEvent(node.Children.All(x => x.Selection == first) ? first : null);
        }
    }
}
