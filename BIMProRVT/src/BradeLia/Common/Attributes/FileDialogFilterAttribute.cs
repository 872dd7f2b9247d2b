/*
 * Internal attribute holding a file dialog filter string for a field or property, set once by the
 * constructor.
 */
using System;

namespace BradeLia.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property
                    | AttributeTargets.Field)]
    internal class FileDialogFilterAttribute : Attribute
    {
        public string Filter { get; }

        public FileDialogFilterAttribute(string filter)
        {
            Filter = filter;
        }
    }
}
