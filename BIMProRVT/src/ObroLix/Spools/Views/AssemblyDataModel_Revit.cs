/*
 * Represents one spool backed by a Revit AssemblyInstance. It caches the assembly's id, its valid
 * member ids, its document, settings path, print setting, area and upload time. Each setter queues
 * its model edit through ActionableEventHandler.Raise, which wraps it in a named transaction. The
 * edit therefore runs when the handler executes, not inline. Update sets the document, assembly
 * and handler that every setter uses, so it must run before any setter.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using BradeLia.Data;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.PropertyData;

using CydeVio.UserControls.ViewModels;

using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Parameters;
using System.Windows;
using BradeLia.Net.Utilities;

namespace ObroLix.Spools.Views {
    public class AssemblyDataModel_Revit : AssemblyDataModel {
       
        /// <summary>
        /// The assembly's document, which is both the handler target and the transaction host for
        /// every write.
        /// </summary>
        Document _doc;
        ActionableEventHandler _externalEventHandler;

        public AssemblyInstance Assembly { get; private set; }
        public ElementId AssemblyId { get; private set; }
        /// <summary>
        /// Rebuilt as a new list on each Update, with InvalidElementId entries removed.
        /// </summary>
        public IList<ElementId> MemberIds { get; private set; }

        /// <summary>
        /// Looked up by GUID. It is null when the assembly lacks the parameter, in which case
        /// SetSpoolSettingsPath writes nothing.
        /// </summary>
        public Parameter SettingsPathParameter { get; private set; }   

        /// <summary>
        /// The spool's members as BIMPro elements, read from the model on each call (no geometry).
        /// </summary>
        internal List<BIMProElement_Revit> AssemblyBIMProElements => Selections.GetBIMProElements(new BIMProElementPool(_doc), _doc, MemberIds, false);
        
        /// <summary>
        /// Leaves the assembly, document and handler unset until Update is called.
        /// </summary>
        public AssemblyDataModel_Revit() { }

        public AssemblyDataModel_Revit(AssemblyInstance assembly, ActionableEventHandler actionableEventHandler, string packageName, string packageID, bool hasSheet, bool isUpToDate, bool isPackageValid)
            : base(assembly.Name, packageName, packageID, hasSheet, isUpToDate, isPackageValid) {
            // The base receives the assembly name and flags, then Update reloads the state from
            // the live assembly.
            Update(assembly, actionableEventHandler, packageName, packageID, hasSheet, isUpToDate, isPackageValid);
        }

        public void Update(AssemblyInstance assembly, ActionableEventHandler actionableEventHandler, string packageName, string packageID, bool hasSheet, bool isUpToDate, bool isPackageValid) {
           
            Assembly = assembly;
            AssemblyId = Assembly.Id;
            MemberIds = new List<ElementId>();

            foreach (var id in Assembly.GetMemberIds()) {
                if (id == ElementId.InvalidElementId)
                    continue;

                MemberIds.Add(id);
            }

            _externalEventHandler = actionableEventHandler;

            _doc = assembly.Document;
            SpoolName = Assembly.Name;

            // The flag is turned off only around the SettingsPath assignment and turned back on
            // afterwards, so later assignments see it set again.
            _writeSettingsToModelOnSet = false;//Don't run preset logic
            SettingsPathParameter = Assembly.get_Parameter(KeyDefs.BIMPro.FpSpoolSettingsPath.GUID);
            SettingsPath = SettingsPathParameter?.GetParameterDisplayValue();
            _writeSettingsToModelOnSet = true;

            // The print setting keeps its current value when the property is missing or not a
            // string, but area and upload time become null in that case.
            PrintSetting = PropDefs.BIMPro.m_print_setting.GetProperty(Assembly)?.Value as string ?? PrintSetting;
            Area = PropDefs.BIMPro.m_area.GetProperty(Assembly)?.Value as string;
            UploadedDateTime = PropDefs.BIMPro.m_uploaded_time.GetProperty(Assembly)?.Value as string;
        }

        public override void SetIsUpToDate(bool isUpToDate) {
            // Up to date maps to (0, "No") and out of date to (1, "Yes"). Both forms are passed to
            // SetParameterValue.
            var _spoolOutOfDate = isUpToDate ? (0, "No") : (1, "Yes");
            _externalEventHandler.Raise(_doc, () => {
                _doc.WrapInTransaction(() => {
                    var spoolOutOfDateParam = Assembly.get_Parameter(KeyDefs.BIMPro.FpSpoolOutOfDate.GUID);
                    // If the assembly lacks the out-of-date parameter, the transaction still runs
                    // but changes nothing.
                    if (spoolOutOfDateParam != null) {
                        spoolOutOfDateParam.SetParameterValue(_spoolOutOfDate.Item1, _spoolOutOfDate.Item2, true);
                    }
                }, "Spool Manager");
            });
        }

        public override void SetSpoolSettingsPath(string path) {
            _externalEventHandler.Raise(_doc, () => {
                _doc.WrapInTransaction(() => {
                    SettingsPathParameter?.SetParameterValue(path);
                }, "Write Settings Path to Spool");
            });
        }

        public override void SetSpoolArea(string area) {
            _externalEventHandler.Raise(_doc, () => { 
                _doc.WrapInTransaction(() => {
                    SpoolManager.ChangeArea(Assembly, area);
                }, "Spool Manager");
            });
        }

        public override void SetPDFPathParameter(string PDFPath) {
            _externalEventHandler.Raise(_doc, () => {
                _doc.WrapInTransaction(() => {
                    SpoolManager.ChangePdfPath(Assembly, PDFPath);
                }, "PDF Path change");
            });
        }

        public override void SetMAJPathParameter(string MAJPath) {
            _externalEventHandler.Raise(_doc, () => {
                _doc.WrapInTransaction(() => {
                    SpoolManager.ChangeMAJPath(Assembly, MAJPath);
                }, "MAJ Path change");
            });
        }

        /// <summary>
        /// Returns the name the caller should show. A rejected name returns the current assembly
        /// name, and an accepted one returns newName at once, while the rename is only queued.
        /// Invalid characters are rejected silently, while a duplicate name also shows a message
        /// box.
        /// </summary>
        public override string SetSpoolName(string newName) {
            if (StringValidators.BradeLiaFabClient_NameValidator.IsInvalid(newName)) {
                return Assembly.Name;
            }

            var inUse = SpoolNameData.IsSpoolNameInUse(_doc, Assembly, newName);
            if (inUse) {
                MessageBox.Show("Spool Name Already Exists!  Please try again.", "Invalid Spool Name", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return Assembly.Name;
            }

            var change = new SpoolManagerChange(Assembly, ChangeType.NameChange) {
                NewValue = newName
            };

            _externalEventHandler.Raise(_doc, () => {
                _doc.WrapInTransaction(() => {
                    SpoolManager.ChangeSpoolName(Assembly, newName, false);
                }, "Spool Manager");
            });

            return newName;
        }
    }
}
