/*
 * Revit updater that checks changed elements for field points whose status reads as Field
 * Installed. It looks at each changed instance itself and at field point instances nested directly
 * inside a changed element, then shows one dialog for all of them. A true result resets those
 * points to None; any other result posts the failure message passed in at construction. The static
 * IsRunning flag is set for the whole pass and cleared in a finally block. Status text is read
 * from one of two shared parameters, chosen by family name, and matched against the
 * FieldPointStatus description map.
 */
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BRADELIA.WPF.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ObroLix.HELPERS.Creation;
using FieldPoints.Revit.FieldPointsControl.Utils;

namespace FieldPoints.Revit.FieldPointsControl.Updaters
{
    /// <summary>
    /// Updater that protects field installed points from being modified.
    /// </summary>
    internal class InstalledPointsUpdater : IUpdater
    {
        /// <summary>
        /// Revit reads this value both as the updater name and as its additional information.
        /// </summary>
        private const string FieldPointsUpdaterName = "DALRONO BRADELIA Field Points";
        private const string WarningPrimaryMessage = "Some selected elements contain locked field points and cannot be modified due to their 'Field Installed' status.";
        /// <summary>
        /// Names the two button captions passed to the dialog in update.
        /// </summary>
        private const string WarningSecondaryMessage = "Choose 'OK' to acknowledge or 'Override and Move' to change the status and proceed.";

        // Prevents infinite loop when self-triggered
        internal static bool IsRunning { get; private set; } = false;

        /// <summary>
        /// Posted only when the user does not choose to override; if it is null, nothing is posted
        /// and the points keep their status.
        /// </summary>
        private readonly FailureMessage _failureMessage;
        private readonly UpdaterId _updaterId;
        private static readonly Dictionary<FieldPointStatus, string> _statusMap;

        static InstalledPointsUpdater()
        {
            _statusMap = EnumExtensions.GetDescriptionMap<FieldPointStatus>();
        }

        /// <summary>
        /// The updater id joins the add-in id with a fixed Guid, so the same id is produced for
        /// every instance. FieldPointsController depends on this when it checks registration, adds
        /// triggers and removes triggers.
        /// </summary>
        internal InstalledPointsUpdater(FailureMessage failureMessage, AddInId appId)
        {
            _failureMessage = failureMessage;
            //Unique Update Id
            _updaterId = new UpdaterId(appId, new Guid("92B709DE-413A-4DD7-B6B3-416259CA17B6"));
        }

        #region IUpdater

        /// <summary>
        /// Any exception from update is rethrown unchanged to Revit.
        /// </summary>
        public void Execute(UpdaterData data)
        {
            try
            {
                update(data);
            }
            catch (Exception)
            {
                throw;
            }
        }

        //Return a description of the updater
        public string GetAdditionalInformation()
        {
            return FieldPointsUpdaterName;
        }

        //Set how much priority this updater has
        public ChangePriority GetChangePriority()
        {
            return ChangePriority.Casework;
        }

        //Return the updater Id
        public UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        //Get Updater Name 
        public string GetUpdaterName()
        {
            return FieldPointsUpdaterName;
        }

        #endregion IUpdater

        /// <summary>
        /// Checks the modified elements for field installed points and asks the user whether to override their status.
        /// </summary>
        /// <param name="data"></param>
        private void update(UpdaterData data)
        {
            //Prevents infinite loop when self-triggered
            if (IsRunning)
            {
                // While the flag is set, the whole call is skipped, so changes made during a pass
                // are never examined.
                return;
            }

            var doc = data.GetDocument();
            if (doc == null)
            {
                return;
            }

            // The flag is set only after the null check, so an early return never leaves it set.
            IsRunning = true;

            try
            {
                ICollection<ElementId> modifiedElementIds = data.GetModifiedElementIds();
                var validModifiedElements = new List<Element>();
                // All field point instances are collected once per call and reused for the nested
                // lookup of every modified element.
                var allInstances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).OfType<FamilyInstance>()
                    .Where(p => p.IsFieldPoint()).ToList();

                foreach (ElementId id in modifiedElementIds)
                {
                    var modifiedElement = doc.GetElement(id);
                    if (modifiedElement == null)
                    {
                        continue;
                    }

                    var currentInstance = modifiedElement as FamilyInstance;
                    // A modified field point that is installed is added and the loop moves on. A
                    // field point that is not installed falls through to the nested search.
                    if (currentInstance != null && currentInstance.IsFieldPoint() && isFieldInstalledStatus(currentInstance))
                    {
                        validModifiedElements.Add(currentInstance);
                        continue;
                    }

                    // This keeps only instances whose SuperComponent is the modified element. It
                    // compares ids as integers and finds direct children only. If a point and its
                    // parent both changed, the point can be added twice; it is then reset twice to
                    // the same value.
                    var nestedInstances = allInstances.Where(p =>
                    {
                        var parentInstance = p.SuperComponent as FamilyInstance;
                        return parentInstance != null && parentInstance.Id.GetValue_Integer() == modifiedElement.Id.GetValue_Integer();
                    });

                   if (nestedInstances.Any())
                   {
                       foreach(var nested in nestedInstances)
                       {
                           if(isFieldInstalledStatus(nested))
                           {
                               validModifiedElements.Add(nested);
                           }
                       }
                   }
                }

                if (validModifiedElements.Any())
                {
                    // A single dialog covers every point that was found, however many elements
                    // changed.
                    var showWarningResult = BradeLiaMessageDlg.Show("DALRONO BRADELIA",
                        WarningPrimaryMessage, "Warning",
                        WarningSecondaryMessage, "Override and Move", "OK");
                    // A null result, as well as false, takes the else branch, and the points keep
                    // Field Installed.
                    if (showWarningResult.GetValueOrDefault())
                    {
                        foreach (var element in validModifiedElements)
                        {
                            if (element is FamilyInstance familyInstance)
                            {
                                // A None status makes isFieldInstalledStatus return false for
                                // these points on later passes.
                                changePointStatus(familyInstance, FieldPointStatus.None);
                            }
                        }
                    }
                    else
                    {
                        if (_failureMessage != null)
                        {
                            // FieldPointsController defines this message. Its FailuresProcessing
                            // handler deletes warnings that carry this definition id.
                            doc.PostFailure(_failureMessage);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Cleared even when an exception escapes, so later changes are still checked.
                IsRunning = false;
            }
        }
        
        private FieldPointStatus getPointStatus(string pointStatusString)
        {
            // Blank text maps to None without searching the map.
            if (string.IsNullOrWhiteSpace(pointStatusString))
            {
                return FieldPointStatus.None;
            }

            // The search compares against each status's description text and ignores case.
            var result = _statusMap.FirstOrDefault(s => string.Equals(s.Value, pointStatusString, StringComparison.OrdinalIgnoreCase));
            if(result.Equals(null))
            {
                return FieldPointStatus.None;
            }

            return result.Key;
        }

        private bool isFieldInstalledStatus(FamilyInstance familyInstance)
        {
            if (familyInstance == null)
            {
                return false;
            }

            // The m_FieldPoint and m_BrateRio_Robotics_Point families keep their status in the new
            // shared parameter; every other family uses the older one.
            var parameter = familyInstance.Symbol.FamilyName == "m_FieldPoint" || familyInstance.Symbol.FamilyName == "m_BrateRio_Robotics_Point"
                ? familyInstance.get_Parameter(PropDefs.BIMPro.m_point_status_new.Guid)
                : familyInstance.get_Parameter(PropDefs.BIMPro.m_point_status.Guid);

            // A family that lacks the chosen parameter gives null here and counts as not
            // installed.
            var pointStatusString = parameter?.AsString();
            if (string.IsNullOrWhiteSpace(pointStatusString))
            {
                return false;
            }

            return getPointStatus(pointStatusString) == FieldPointStatus.FieldInstalled;
        }

        private void changePointStatus(FamilyInstance familyInstance, FieldPointStatus status)
        {
            if (familyInstance is null)
            {
                return;
            }

            // The parameter must be chosen the same way as in isFieldInstalledStatus, so the value
            // written here is the one read back.
            var statusParameter = familyInstance.Symbol.FamilyName == "m_FieldPoint" || familyInstance.Symbol.FamilyName == "m_BrateRio_Robotics_Point"
                ? familyInstance.get_Parameter(PropDefs.BIMPro.m_point_status_new.Guid)
                : familyInstance.get_Parameter(PropDefs.BIMPro.m_point_status.Guid);

            // A missing parameter means the instance is left unchanged, with no error.
            if (statusParameter is null)
            {
                return;
            }

            // The description text is written so that getPointStatus can map it back. The enum
            // name is used when there is no description.
            statusParameter.SetParameterValue(status.GetDescription() ?? status.ToString());
        }
    }
}
