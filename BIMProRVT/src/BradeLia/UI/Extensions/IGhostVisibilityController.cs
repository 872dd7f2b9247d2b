/*
 * View controller for ghosting: reset it, ghost the selection, and track whether ghosting is on.
 */
using System.Windows;

namespace BradeLia.UI.Extensions
{
    public interface IGhostVisibilityController : IViewController
    {
        void GhostReset();

        void GhostSelection();

        bool IsGhosted { get; set; }
    }
}
