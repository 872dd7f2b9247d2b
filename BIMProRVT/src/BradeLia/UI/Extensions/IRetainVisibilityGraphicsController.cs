/*
 * View controller flag for retaining visibility graphics, plus the visibility of its button.
 */
using System.Windows;

namespace BradeLia.UI.Extensions
{
    public interface IRetainVisibilityGraphicsController : IViewController
    {
        bool RetainVisibilityGraphics { get; set; }
        Visibility RetainButtonVisibility { get; }
    }
}
