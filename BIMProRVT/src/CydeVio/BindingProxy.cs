using System.Windows;

namespace CydeVio
{
    /// <summary>
    /// A Freezable subclass lets a resource carry a DataContext into elements outside the visual
    /// tree, such as DataGrid columns.
    /// </summary>
    public class BindingProxy : Freezable
    {
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy));

        /// <summary>
        /// Freezable needs this override to create clones of the proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
    }
}
