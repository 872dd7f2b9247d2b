/*
 * Wraps one persisted content setting together with the matching item found in the model, for
 * display and editing in a grid. The constructor looks up the model item by content key, copies
 * its values into bindable properties, and snapshots the editable ones. After that, each tracked
 * setter calls checkIfEditsMade, which compares current values to the snapshot and raises
 * EditsMade. ContentKey, ContentName and ParameterSetKey read and write the Settings record
 * directly. The other values are held only by the view model.
 */
using System;
using System.Linq;
using System.Windows.Media;
using ContentManager.UI.FormData;
using ContentManager.Settings;
using BradeLia.ViewModels;
using ContentManager.UI.ViewModels;

namespace ContentManager.UI.ViewModels
{
    public class ContentItem_VM : IViewModel, ViewModel<ContentItem>, IContentItem, IContentKey
    {
        #region ContentItem_VM
        /// <summary>
        /// Never null: the constructor replaces a null settings argument with a new ContentItem, so
        /// the Settings-backed setters always have a target.
        /// </summary>
        public ContentItem Settings { get; }

        public ContentItem Model { get => Settings; }

        public IContentItemData ContentItemData { get; }

        internal IContentItem ModelContentItem { get; }

        public bool IsSelected { get => Get<bool>(); set => SetNotify(value); }
        public bool ContentAbsentFromModel { get; }
        public bool SettingsOverriden { get => Get<bool>(); set => SetNotify(value); }

        public ImageSource Image { get => Get<ImageSource>(); set => SetNotify(value); }
        public string Category { get => Get<string>(); set => SetNotify(value); }
        public string ID { get => Get<string>(); set => SetNotify(value); }
        
        public string Manufacturer { get => Get<string>(); set => SetNotify(value); }

        public string FabProId
        {
            get => Get<string>();
            set
            {
                SetNotify(value);
                checkIfEditsMade();
            }
        }
        /// <summary>
        /// Unlike ContentName, this setter does not call checkIfEditsMade, so a key change never
        /// counts as an edit.
        /// </summary>
        public string ContentKey { get => Settings.ContentKey; set => NotifyPropertyChanged(() => Settings.ContentKey = value); }
        public string ContentName
        {
            get => Settings.ContentName;
            set
            {
                NotifyPropertyChanged(() => Settings.ContentName = value);
                checkIfEditsMade();
            }
        }

        public bool Ignore
        {
            get => Get<bool>();
            set
            {
                SetNotify(value);
                checkIfEditsMade();
            }
        }
        public bool BOM 
        { 
            get => Get<bool>();
            set
            {
                SetNotify(value);
                checkIfEditsMade();
            }
        }
        public bool Cut
        {
            get => Get<bool>();
            set
            {
                SetNotify(value);
                checkIfEditsMade();
            }
        }
        public bool Joint
        {
            get => Get<bool>();
            set
            {
                SetNotify(value);
                checkIfEditsMade();
            }
        }
        /// <summary>
        /// The constructor does not copy this from the model item; it keeps whatever value the
        /// settings record already holds.
        /// </summary>
        public Guid ParameterSetKey { 
            get=>Settings.ParameterSetKey;
            set
            {
                NotifyPropertyChanged(() => Settings.ParameterSetKey = value);
                checkIfEditsMade();
            }
        }

        public bool EditsMade { get => Get<bool>(); set => SetNotify(value); }
        /// <summary>
        /// Each flag compares the live value with the snapshot taken in the constructor, so setting
        /// a value back to its original clears that flag.
        /// </summary>
        internal bool Ignore_Edited { get => original_Ignore != Ignore; }
        internal bool FabProId_Edited { get => original_FabProId != FabProId; }
        internal bool BOM_Edited { get => original_BOM != BOM; }
        internal bool Cut_Edited { get => original_Cut != Cut; }
        internal bool Joint_Edited { get => original_Joint != Joint; }
        internal bool ContentName_Edited { get => original_ContentName != ContentName; }
        internal bool ParamSetKey_Edited { get => original_ParameterSetKey != ParameterSetKey; }

        bool original_Ignore { get; }
        string original_FabProId { get; }
        bool original_BOM { get; }
        bool original_Cut { get; }
        bool original_Joint { get; }
        string original_ContentName { get; }

        Guid original_ParameterSetKey { get; }

        #endregion

        #region Constructor 
        /// <summary>
        /// Convert Data to Model
        /// </summary>
        public ContentItem_VM(ContentItem settings, IContentItemData contentItemData)
        {
            Settings = settings ?? new ContentItem();
            ContentItemData = contentItemData;
            // FirstOrDefault means that with duplicate keys the first model item wins. A null
            // ContentItemData or ContentData also yields null here.
            ModelContentItem = ContentItemData?.ContentData?.FirstOrDefault(x => x.ContentKey == Settings.ContentKey);

            //This check is for if the content in the settings is no longer in the model.
            if (ModelContentItem == null)
            {
                // Returning early leaves every copied property and snapshot at its default and
                // leaves checkForEdits false, so later edits on this item never set EditsMade.
                ContentAbsentFromModel = true;
                return;
            }

            Image = ModelContentItem.Image;
            Category = ModelContentItem.Category;
            ID = ModelContentItem.ID;
            Manufacturer = ModelContentItem.Manufacturer;
            // The match was found by this key, so this writes the same value back into Settings.
            ContentKey = ModelContentItem.ContentKey;
            // This overwrites the stored name with the model's name. The snapshot below takes the
            // same value, so the item starts out unedited.
            ContentName = ModelContentItem.ContentName;
            Ignore = ModelContentItem.Ignore;
            FabProId = ModelContentItem.FabProId;
            BOM = ModelContentItem.BOM;
            Cut = ModelContentItem.Cut;
            Joint = ModelContentItem.Joint;

            original_Ignore = ModelContentItem.Ignore;
            original_FabProId = ModelContentItem.FabProId;
            original_BOM = ModelContentItem.BOM;
            original_Cut = ModelContentItem.Cut;
            original_Joint = ModelContentItem.Joint;
            original_ContentName= ModelContentItem.ContentName;
            original_ParameterSetKey = settings.ParameterSetKey;
            // Enabled only after the snapshot is taken. Otherwise the setters above would compare
            // against default originals and could flag edits during construction.
            checkForEdits = true;

            SettingsOverriden = settings != null;
        }
        #endregion
        bool checkForEdits;
        void checkIfEditsMade()
        {
            if (!checkForEdits)
                return;
            // Example: Cut starts false; setting it true makes EditsMade true, and setting it
            // false again makes it false, provided no other flag differs.
            EditsMade = Ignore_Edited
                        || FabProId_Edited
                        || BOM_Edited
                        || Cut_Edited
                        || Joint_Edited
                        || ContentName_Edited
                        || ParamSetKey_Edited;

        }
    }
}
