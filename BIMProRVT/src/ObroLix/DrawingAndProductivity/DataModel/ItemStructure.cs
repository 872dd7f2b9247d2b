using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// A node of the item numbering tree (category, service, then item kind). Leaves hold the ids
    /// of their items, parents the ids of all their leaves. Checking a node checks its children;
    /// a null Selection shows children that differ.
    /// </summary>
    public class ItemStructure : IViewModel
    {
        private bool? _selection;

        public string Id { get; }

        public string Name { get; }

        public int Count { get; }

        public List<ItemStructure> Children { get; }

        public ItemStructure Parent { get; }

        public List<string> Ids { get; set; } = new List<string>();

        public bool? Selection
        {
            get => _selection;
            set
            {
                SetSelectionWithoutEvent(value);
                if (value.HasValue && Children != null)
                {
                    foreach (var child in Children)
                        child.Selection = value;
                }
            }
        }

        public ItemStructure(string id, string name, int count, List<ItemStructure> children, ItemStructure parent, bool? selection)
        {
            Id = id;
            Name = name;
            Count = count;
            Children = children;
            Parent = parent;
            _selection = selection;
        }

        public void AddNewId(List<string> ids)
        {
            Ids.AddRange(ids.Where(id => !Ids.Contains(id)));
        }

        /// <summary>
        /// Sets this node's mark only, leaving its children as they are.
        /// </summary>
        public void SetSelectionWithoutEvent(bool? selection)
        {
            _selection = selection;
            NotifyPropertyChanged(nameof(Selection));
        }
    }
}
