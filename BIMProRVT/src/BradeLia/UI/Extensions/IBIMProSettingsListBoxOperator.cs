/*
 * A single operation for settings list boxes: add one settings item.
 */
using System.Windows.Controls;

namespace BradeLia.UI.Extensions
{
    public interface IBIMProSettingsListBoxOperator
    {
        void AddSettingsItem();
    }
}
