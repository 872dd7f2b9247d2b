/*
 * Holds one mapping from a system and fitting type to a family, a material and a list of parameter
 * mappings, and reports whether the mapping is complete. The auto-properties raise no change
 * events, so callers change a mapping and then call RaiseIsValidNotification to make bound
 * listeners read IsValid again. Materials are looked up through the mapping manager for the
 * current element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using BradeLia.Logging;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;

namespace MelleVik.MepSystems {
    // Base class for mapping data
    public class SystemMapping : INotifyPropertyChanged {
        // Properties
        public SystemType System { get; set; }
        public FittingType Fitting { get; set; }
        public string Family { get; set; }
        public string Material { get; set; }
        public List<ParameterMapping> ParameterMappings { get; private set; }

        /// <summary>
        /// Valid only when every parameter mapping names a parameter. Conduit with no fitting is
        /// the one exception: its "Conduit Length" field may stay empty. Example: {Conduit Length:
        /// "", Size: "A"} is valid for conduit with no fitting and invalid for any other system.
        /// </summary>
        public bool IsValid {
            get {
                if (System == SystemType.Conduit && Fitting == FittingType.None) {
                    if(ParameterMappings.Where(x => !x.Field.Equals("Conduit Length")).Any(m => string.IsNullOrEmpty(m.Parameter))) {
                        return false;
                    }

                    return true;
                } else {
                    if (ParameterMappings.Any(m => string.IsNullOrEmpty(m.Parameter)))
                        return false;

                    return true;
                }
            }
        }

        public void RaiseIsValidNotification() {
            OnPropertyChanged("IsValid");
        }

        [JsonIgnore]
        public ISystemMappingManager SystemMappingManager { get; set; }

        [JsonIgnore]
        public Element Element { get; set; }

        [JsonIgnore]
        public List<string> Materials {
            get {
                // Both the manager and the element are needed for the lookup; without either, an
                // empty list is returned rather than null.
                if(SystemMappingManager != null && Element != null) {
                    return SystemMappingManager.GetMaterialSpecificationNamesForType(System, this.Family, this.Element);
                }

                return new List<string>();
            }
        }

        // Constructor
        public SystemMapping() {
            ParameterMappings = new List<ParameterMapping>();
        }

        // Methods
        public SystemMapping Clone() {
            SystemMapping newMapping = new SystemMapping();

            // Copies by a JSON round trip, so the manager and element marked JsonIgnore come back
            // null and the clone's Materials stays empty until they are set. If serialization
            // throws, the error is logged and an empty mapping is returned.
            try {
                string jsonPostFilter = JsonConvert.SerializeObject(this, new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, TypeNameHandling = TypeNameHandling.Auto });
                newMapping = JsonConvert.DeserializeObject<SystemMapping>(jsonPostFilter, new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, TypeNameHandling = TypeNameHandling.Auto });
            }
            catch(Exception ex) {
                Log.Instance.Error(ex);
            }

            return newMapping;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null && !string.IsNullOrEmpty(propertyName)) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
