using System.Collections.ObjectModel;

namespace ObroLix.Hangers.DataModel
{
    /// <summary>
    /// Data model used to calculate hanger anchors.
    /// </summary>
    public interface ICalculateAnchorsDataModel
    {
        /// <summary>
        /// Hanger anchor relationships.
        /// </summary>
        ObservableCollection<global::Hangers.AnchorRelationship> HangerAnchors
        {
            // Holds the anchor relationships that CalculateAnchors, ShowInModel and DeleteAnchors
            // operate on; replacing the collection drops existing change subscriptions.
            get;
            set;
        }

        /// <summary>
        /// Shows the anchors in the model.
        /// </summary>
        void ShowInModel();

        /// <summary>
        /// Calculates the anchors.
        /// </summary>
        void CalculateAnchors();

        /// <summary>
        /// Deletes the anchors.
        /// </summary>
        void DeleteAnchors();
    }
}
