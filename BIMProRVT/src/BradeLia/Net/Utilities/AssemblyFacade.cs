/*
 * Lazily creates one shared instance that looks up and caches the location and name of the
 * assembly containing this code, and that name with every "_dev" removed.
 */
using System;
using System.Reflection;

namespace BradeLia.Net.Utilities {
    class AssemblyFacade {
        private static AssemblyFacade _instance;
        private string _assemblyLocation;
        private string _assemblyName;
        private string _assemblyName_NonDev;

        public static AssemblyFacade Instance {
            get {
                if (_instance == null) {
                    _instance = new AssemblyFacade();
                }
                return _instance;
            }
        }

        private AssemblyFacade() { }

        internal string AssemblyLocation {
            get {
                // A null or whitespace result is not cached, so the lookup runs again on the next
                // access.
                if (string.IsNullOrWhiteSpace(_assemblyLocation)) {
                    _assemblyLocation = Assembly.GetExecutingAssembly()?.Location;
                }
                return _assemblyLocation;
            }
        }

        internal string AssemblyName {
            get {
                if (string.IsNullOrWhiteSpace(_assemblyName)) {
                    _assemblyName = Assembly.GetExecutingAssembly()?.GetName()?.Name;
                }
                return _assemblyName;
            }
        }

        internal string AssemblyName_NonDev {
            get {
                if (string.IsNullOrWhiteSpace(_assemblyName_NonDev)) {
                    // Built from AssemblyName; for example, "Tools_dev" becomes "Tools".
                    _assemblyName_NonDev = AssemblyName.Replace("_dev", string.Empty);
                }
                return _assemblyName_NonDev;
            }
        }
    }
}
