/*
 * Loads, saves and reconciles per-service color settings stored as XML, and defines two fixed
 * color settings. GetXmlOrDefaultSettings prefers the file for the document title and falls back
 * to the one built from an empty title, then to an empty set. It reads through DeSerializeFromXml,
 * which yields null when a file is missing or unreadable. It then adds a setting for each document
 * service that has none, marks each setting visible only if its service is in the document, and
 * sorts the list by service name. SerializeToXml writes the object back; reading and writing both
 * log exceptions instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using WinForms2 = System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.XMLSettings;
using ObroLix.HELPERS;
using BradeLia.Common.Interfaces;
using BradeLia.Logging;

namespace ObroLix.DrawingAndProductivity
{
    /// <summary>
    /// Serialize/DeserializeFromXml ServiceColorSetting
    /// </summary>
    public class ServiceColorSettings
    {
        /// <summary>
        /// List ServiceColorSetting
        /// </summary>
        public List<ServiceColorSetting> Settings { get; set; }

        /// <summary>
        /// The list is created here, so a new set starts empty instead of null. XmlSerializer also
        /// relies on this parameterless constructor.
        /// </summary>
        public ServiceColorSettings()
        {
            Settings = new List<ServiceColorSetting>();
        }

        internal static ServiceColorSettings DeSerializeFromXml(string filePathName)
        {
            ServiceColorSettings _sc = null;


            // Returns null when the file is absent or deserialization throws. The exception is
            // only logged, so callers must handle null, as GetXmlOrDefaultSettings does.
            if (File.Exists(filePathName))
            {
                try
                {
                    var _xml = new XmlSerializer(typeof(ServiceColorSettings));
                    using (TextReader tr = new StreamReader(filePathName))
                    {
                        _sc = (ServiceColorSettings)_xml.Deserialize(tr);
                        tr.Close();
                    }
                }
                catch (Exception _ex)
                {
                    Log.Instance.Error(_ex);
                }
            }

            return _sc;
        }

        internal void SerializeToXml(string filePathName)
        {
            try
            {
                // The folder is created first so the StreamWriter can open a path in a new
                // directory. Any failure is logged and the method returns normally.
                var _pathName = Path.GetDirectoryName(filePathName);
                if (!Directory.Exists(_pathName))
                {
                    Directory.CreateDirectory(_pathName);
                }

                var _xml = new XmlSerializer(typeof(ServiceColorSettings));
                using (TextWriter tw = new StreamWriter(filePathName))
                {
                    _xml.Serialize(tw, this);
                }
            }
            catch (Exception _ex)
            {
                Log.Instance.Error(_ex);
            }
        }

        internal static ServiceColorSettings GetXmlOrDefaultSettings(string documentTitle, IEnumerable<string> serviceNames)
        {
            ServiceColorSettings _returnValue = null;

            string _path = DocUtils.GetModelOrUserSettingsPathName(SettingsType.ColorServicesSettings, documentTitle);
            string _pathAll = DocUtils.GetModelOrUserSettingsPathName(SettingsType.ColorServicesSettings, string.Empty);

            // When both files exist, the document-specific one wins. The file built from an empty
            // title is read only when the document one is missing.
            if (!File.Exists(_path) && !File.Exists(_pathAll))
            {
                _returnValue = new ServiceColorSettings();
            }
            else if (File.Exists(_path))
            {
                _returnValue = DeSerializeFromXml(_path);
            }
            else if (File.Exists(_pathAll))
            {
                _returnValue = DeSerializeFromXml(_pathAll);
            }

            // Covers a file that exists but failed to deserialize.
            if (_returnValue == null)
            {
                _returnValue = new ServiceColorSettings();
            }

            _returnValue.Settings = _returnValue.Settings.Distinct().ToList();

            //make sure all services existing in doc.
            foreach (var _serviceName in serviceNames)
            {
                // Adds a new setting for each document service with no matching ServiceName. The
                // check runs against the growing list, so a name repeated in serviceNames is added
                // once.
                if (_returnValue.Settings.FirstOrDefault(p => p.ServiceName == _serviceName) == null)
                {
                    ServiceColorSetting _setting = new ServiceColorSetting(_serviceName);
                    _returnValue.Settings.Add(_setting);
                }
            }

            var _docServiceNames = new HashSet<string>(serviceNames);

            //make sure settings are visible for services existing in doc; otherwise set to hidden.
            foreach (var _setting in _returnValue.Settings)
            {
                // Settings for services absent from the document stay in the list, hidden, so they
                // are still written back on save. For example, saved A and B with document
                // services B and C gives A hidden, B and C visible.
                if (_docServiceNames.Contains(_setting.ServiceName))
                {
                    _setting.IsVisible = true;
                }
                else
                {
                    _setting.IsVisible = false;
                }
            }

            // Sorting by ServiceName gives a fixed order whatever the file order or the names
            // appended above.
            _returnValue.Settings = _returnValue.Settings.Distinct().OrderBy(p => p.ServiceName).ToList();
            return _returnValue;
        }
    }

    #region Colors
    /// <summary>
    /// Fixed pure blue with lines and surfaces colored and no transparency. The setters discard any
    /// assigned value, so every read returns these constants.
    /// </summary>
    public class ShowSpooledBlueColorSetting : IColorSetting
    {
        public int R { get { return 0; } set { } }
        public int G { get { return 0; } set { } }
        public int B { get { return 255; } set { } }
        public bool ColorLines { get { return true; } set { } }
        public bool ColorSurfaces { get { return true; } set { } }
        public bool Halftone { get { return false; } set { } }
        public int SurfaceTransparencyPercent { get { return 0; } set { } }
    }
    /// <summary>
    /// Same as the blue setting, but pure red (255, 0, 0).
    /// </summary>
    public class ShowSpooledRedColorSetting : IColorSetting
    {
        public int R { get { return 255; } set { } }
        public int G { get { return 0; } set { } }
        public int B { get { return 0; } set { } }
        public bool ColorLines { get { return true; } set { } }
        public bool ColorSurfaces { get { return true; } set { } }
        public bool Halftone { get { return false; } set { } }
        public int SurfaceTransparencyPercent { get { return 0; } set { } }
    }
    #endregion
}
