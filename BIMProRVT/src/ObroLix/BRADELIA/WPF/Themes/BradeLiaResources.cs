using System.Windows;
using BradeLia.UI.Extensions;

namespace ObroLix.BRADELIA.WPF.Themes
{
    /// <summary>
    /// The BradeLia styles and brushes as a dictionary a view can hold among its resources.
    /// </summary>
    public class BradeLiaResources : ResourceDictionary
    {
        public BradeLiaResources()
        {
            MergedDictionaries.Add(WPFExtensions.GetBradeLiaResourceDictionary());
        }
    }
}
