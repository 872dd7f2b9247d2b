/*
 * Top-level clash view model that keeps one document view model per integer key and marks which
 * one is active. It also carries a flag for a document switch in progress and a feature-enabled
 * flag. The feature starts enabled with an empty map.
 */
using BradeLia.ViewModels;
using System.Collections.Generic;

namespace ClashDetection.UI.ViewModels
{
    public abstract class ClashDetectionViewModel : IViewModel
    {
        #region Properties

        public Dictionary<int, ClashDetectionDocumentViewModel> DocumentClashModels { get; protected set; }

        public ClashDetectionDocumentViewModel ActiveDocumentClashModel
        {
            get { return Get<ClashDetectionDocumentViewModel>(); }
            set { SetNotify(value); }
        }

        public bool IsDocumentChanging
        {
            get { return Get<bool>(); }
            set { SetNotify(value); }
        }

        public bool IsFeatureEnabled
        {
            get { return Get<bool>(); }
            set { SetNotify(value); }
        }

        #endregion

        public ClashDetectionViewModel()
        {
            DocumentClashModels = new Dictionary<int, ClashDetectionDocumentViewModel>();
            IsFeatureEnabled = true;
        }
    }
}
