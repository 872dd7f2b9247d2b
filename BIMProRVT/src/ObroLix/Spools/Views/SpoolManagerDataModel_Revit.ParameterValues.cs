/*
 * Writes a text setting into a Revit parameter after converting it to the parameter's storage
 * type, as part of the spool manager's Revit-side data model.
 */
using Forms = System.Windows.Forms;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using BradeLia;
using BradeLia.UI.Extensions;
using BradeLia.Logging;

namespace ObroLix.Spools.Views
{
    public partial class SpoolManagerDataModel_Revit
        : SpoolManagerDataModel, ITemporaryIsolateController, IViewController, INotifyPropertyChanged, IScopeBoxController, IGhostVisibilityController, IRetainVisibilityGraphicsController
    {
        #region Public Functions - Action

        /// <summary>
        /// A null parameter, or any storage type other than String, Integer or Double, skips every
        /// branch, so nothing is written or logged; Revit requires an open transaction around
        /// Parameter.Set.
        /// </summary>
        private void SetValues(Parameter parameter, string settingName)
        {
            if (parameter?.StorageType == StorageType.String)
                parameter.Set(settingName);
            else if (parameter?.StorageType == StorageType.Integer)
            {
                // Parsing follows the current culture: "12" stores 12, while "12.0" fails and is
                // logged with the call stack rather than thrown.
                if (int.TryParse(settingName, out int value))
                    parameter.Set(value);
                else
                    Log.Instance.Error($"Failed to set parameter {parameter.Definition.Name} because {settingName} is not an integer", new StackTrace());
            }
            else if (parameter?.StorageType == StorageType.Double)
            {
                // The decimal separator depends on the current culture, and the parsed number is
                // passed to Revit as is, so it is read in Revit's internal units.
                if (double.TryParse(settingName, out double value))
                    parameter.Set(value);
                else
                    Log.Instance.Error($"Failed to set parameter {parameter.Definition.Name} because {settingName} is not a double", new StackTrace());
            }
        }
        #endregion
    }
}
