/*
 * Base for the view controllers: reset, clear or show the selection, and raise PropertyChanged so
 * bound buttons and toggles can update.
 */
using System.ComponentModel;
using System.Windows;

namespace BradeLia.UI.Extensions
{
    public interface IViewController : INotifyPropertyChanged
    {
        void Reset();

        void ClearSelection();

        void SelectInView();

        Visibility SelectButtonVisibility { get; }

        bool IsSelectToggleable { get; }

        bool IsHighlighted { get; set; }
    }
}
