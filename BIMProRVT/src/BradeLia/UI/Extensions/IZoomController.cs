/*
 * View controller that zooms to extents or to the selection, tracking IsZoomTo.
 */
using System.Windows;

namespace BradeLia.UI.Extensions
{
    public interface IZoomController : IViewController
    {

        void ZoomExtents();

        void ZoomSelection();

        bool IsZoomTo { get; set; }

    }
}
