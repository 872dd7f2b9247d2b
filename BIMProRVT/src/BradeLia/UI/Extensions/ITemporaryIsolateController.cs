/*
 * View controller for isolating the selection, resetting it, and tracking the isolated state.
 */
using System.Windows;

namespace BradeLia.UI.Extensions
{
    public interface ITemporaryIsolateController : IViewController
    {
        void IsolateReset();

        void IsolateSelection();

        bool IsIsolated { get; set; }
    }
}
