/*
 * Holds one lazily created instance that carries the owner application handle. The handle stays
 * IntPtr.Zero until SetOwnerApplicationHandle runs, and the explicit IMSuitePluginApp member
 * returns the same value.
 */
using BradeLia.Common.Interfaces;
using System;

namespace BradeLia.Net.Utilities
{
    internal class PluginRunTime : IMSuitePluginApp
    {
        private static PluginRunTime _instance;

        IntPtr IMSuitePluginApp.OwnerApplicationHandle => OwnerApplicationHandle;


        public static PluginRunTime Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PluginRunTime();
                }

                return _instance;
            }
        }
        internal IntPtr OwnerApplicationHandle { get; set; } = IntPtr.Zero;

        private PluginRunTime()
        {
        }

        internal void SetOwnerApplicationHandle(IntPtr ownerApplicationHandle)
        {
            OwnerApplicationHandle = ownerApplicationHandle;
        }
    }
}
