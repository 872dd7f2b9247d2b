/*
 * Marker attribute with no data, allowed once per property and not inherited by overriding
 * properties.
 */
using System;

namespace Brimeto.Library.Data.Core
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false)]
    public sealed class NavigationEntityKey : Attribute
    {
        public NavigationEntityKey()
        {
        }
    }
}
