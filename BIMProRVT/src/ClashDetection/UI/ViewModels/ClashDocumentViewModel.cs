/*
 * A document entry in a selectable list: display name, unique id and whether it is a linked model.
 */
using BradeLia.ViewModels;

namespace ClashDetection.UI.ViewModels
{
    public class ClashDocumentViewModel : IViewModel
    {
        #region Properties

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set { SetNotify(value); }
        }

        public string Name
        {
            get { return Get<string>(); }
            protected set { SetNotify(value); }
        }

        public string UniqueId { get; protected set; }

        public bool IsLinkedModel { get; private set; }

        #endregion

        /// <summary>
        /// A default-constructed entry is not linked. With the other constructor the defaults are
        /// the reverse.
        /// </summary>
        public ClashDocumentViewModel()
        {
            IsLinkedModel = false;
        }

        /// <summary>
        /// this() first sets IsLinkedModel to false, then the argument overwrites it. Callers that
        /// omit both flags get an entry that is linked and selected.
        /// </summary>
        public ClashDocumentViewModel(string name, string uniqueId, bool isLinkedModel = true, bool isSelected = true) : this()
        {
            Name = name;
            UniqueId = uniqueId;
            IsLinkedModel = isLinkedModel;
            IsSelected = isSelected;
        }
    }
}
