namespace BradeLia.UI.Extensions
{
    public interface ISelectable
    {

        /// <summary>
        /// Bool determining if the item is selected.
        /// </summary>
        bool IsSelected { get; set; }
    }
}
