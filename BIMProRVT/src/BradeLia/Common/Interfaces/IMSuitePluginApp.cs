/*
 * Read-only native handle of the owning application, held as an IntPtr.
 */
using System;
namespace BradeLia.Common.Interfaces
{
    internal interface IMSuitePluginApp
    {
        IntPtr OwnerApplicationHandle { get; }
    }
}
