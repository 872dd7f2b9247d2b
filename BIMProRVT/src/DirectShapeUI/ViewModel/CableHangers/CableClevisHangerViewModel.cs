using DirectShapeControl.UI.ViewModel.SelectLists;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DirectShapeUI.ViewModel.CableHangers
{
    public partial class CableClevisHangerViewModel
    {
        /// <summary>
        /// The secondary anchors that fit a primary anchor and wire size, with the warning texts
        /// shown when none fits (both empty otherwise).
        /// </summary>
        public class SecondaryAnchorValidationResult
        {
            public ObservableCollection<DefaultItem> SecondaryAnchor { get; }

            public string WarningMessage { get; }

            public string WarningDetails { get; }

            /// <summary>
            /// A null list gives an empty collection, so callers can add to it.
            /// </summary>
            public SecondaryAnchorValidationResult(IEnumerable<DefaultItem> secondaryAnchors, string warningMessage, string warningDetails)
            {
                SecondaryAnchor = new ObservableCollection<DefaultItem>(secondaryAnchors ?? new List<DefaultItem>());
                WarningMessage = warningMessage;
                WarningDetails = warningDetails;
            }
        }
    }
}
