/*
 * Holds color settings for ten numbered spools and loads, saves and completes them as XML.
 * SpoolColorSetting compares and hashes by SpoolId alone, which lets Distinct in
 * GetXmlOrDefaultSettings drop repeated ids. GetXmlOrDefaultSettings reads the document-specific
 * file if present, else the one built from an empty title, else the built-in defaults. It falls
 * back to the defaults again if reading fails. When the deduplicated list does not hold ten
 * entries, it appends the default for each missing id from 0 to 9. SerializeToXml writes the
 * object back, creating the folder if needed; both file methods log exceptions instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.XMLSettings;
using ObroLix.HELPERS;
using BradeLia.Common.Interfaces;
using BradeLia.Logging;

namespace ObroLix.DrawingAndProductivity
{
    #region SpoolColorSetting and Helpers

    /// <summary>
    /// Spool color setting
    /// </summary>
    public class SpoolColorSetting : IColorSetting
    {
        /// <summary>
        /// Spool Id
        /// </summary>
        public int SpoolId { get; set; }

        /// <summary>
        /// Red value 0-255.
        /// </summary>
        public int R { get; set; }

        /// <summary>
        /// Green value 0-255.
        /// </summary>
        public int G { get; set; }

        /// <summary>
        /// Blue value 0-255.
        /// </summary>
        public int B { get; set; }

        /// <summary>
        /// Color lines of element.
        /// </summary>
        public bool ColorLines { get; set; }

        /// <summary>
        /// Color surfaces of element.
        /// </summary>
        public bool ColorSurfaces { get; set; }
        /// <summary>
        /// Halftone flag. GetDefaultSettings never sets it, so every default entry has it false.
        /// </summary>
        public bool Halftone { get; set; }

        /// <summary>
        /// Surface transparency between 0-100;
        /// </summary>
        public int SurfaceTransparencyPercent { get; set; }

        /// <summary>
        /// Hashset of supported ids
        /// </summary>
        internal static HashSet<int> SupportedIds = new HashSet<int>
        {
            0, 1, 2, 3, 4, 5, 6, 7, 8, 9
        };

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Anything that is not a SpoolColorSetting, null included, is unequal.
            var _setting = obj as SpoolColorSetting;
            if (_setting == null)
            {
                return false;
            }
            // Only SpoolId is compared, so two settings with the same id but different colors
            // count as equal. Distinct in GetXmlOrDefaultSettings depends on this, together with
            // the matching GetHashCode.
            return this.SpoolId == _setting.SpoolId;
        }

        /// <summary>
        /// Hash of the SpoolId, the one value Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return this.SpoolId.GetHashCode();
        }
    }

    /// <summary>
    /// Serialize/DeserializeFromXml SpoolColorSetting
    /// </summary>
    public class SpoolColorSettings
    {
        /// <summary>
        /// List SpoolColorSetting
        /// </summary>
        public List<SpoolColorSetting> Settings { get; set; }

        /// <summary>
        /// Starts with an empty list. This parameterless constructor is also what XmlSerializer
        /// uses when reading.
        /// </summary>
        public SpoolColorSettings()
        {
            Settings = new List<SpoolColorSetting>();
        }

        /// <summary>
        /// Returns null when the file is absent or cannot be deserialized. The exception is logged,
        /// not rethrown, so callers must test for null.
        /// </summary>
        internal static SpoolColorSettings DeSerializeFromXml(string filePathName)
        {
            SpoolColorSettings _sc = null;


            if (File.Exists(filePathName))
            {
                try
                {
                    var _xml = new XmlSerializer(typeof(SpoolColorSettings));
                    using (TextReader tr = new StreamReader(filePathName))
                    {
                        _sc = (SpoolColorSettings)_xml.Deserialize(tr);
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
                // directory. Failures anywhere are logged and the method returns normally.
                var _pathName = Path.GetDirectoryName(filePathName);
                if (!Directory.Exists(_pathName))
                {
                    Directory.CreateDirectory(_pathName);
                }

                var _xml = new XmlSerializer(typeof(SpoolColorSettings));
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

        internal static SpoolColorSettings GetXmlOrDefaultSettings(string documentTitle)
        {
            SpoolColorSettings _returnValue = null;

            string _path = DocUtils.GetModelOrUserSettingsPathName(SettingsType.ColorSpoolsSettings, documentTitle);
            string _pathAll = DocUtils.GetModelOrUserSettingsPathName(SettingsType.ColorSpoolsSettings, string.Empty);

            // With neither file present, start from the built-in defaults. When both exist, the
            // document file takes precedence.
            if (!File.Exists(_path) && !File.Exists(_pathAll))
            {
                _returnValue = GetDefaultSettings();
            }
            else if (File.Exists(_path))
            {
                _returnValue = DeSerializeFromXml(_path);
            }
            else if (File.Exists(_pathAll))
            {
                _returnValue = DeSerializeFromXml(_pathAll);
            }

            // Reached when a chosen file existed but could not be read, so a bad file degrades to
            // defaults instead of null.
            if (_returnValue == null)
            {
                _returnValue = GetDefaultSettings();
            }

            // Equality is by SpoolId, so Distinct keeps the first entry for each id. For example,
            // a file holding ids 0, 0 and 3 becomes two entries, 0 and 3.
            _returnValue.Settings = _returnValue.Settings.Distinct().ToList();

            //make sure all settings are existing
            if (_returnValue.Settings.Count != 10) //has 10
            {
                // A fresh default set is built, so the entries appended are new objects not shared
                // with other callers. Continuing the example: with 0 and 3 present, defaults 1, 2
                // and 4 to 9 are appended in that order. That gives ten entries ordered 0, 3, 1,
                // 2, 4 … 9; the list is not re-sorted.
                var _defaultOnes = SpoolColorSettings.GetDefaultSettings();
                foreach (var _dsetting in _defaultOnes.Settings)
                {
                    if (_returnValue.Settings.FirstOrDefault(p => p.SpoolId == _dsetting.SpoolId) == null)
                    {
                        _returnValue.Settings.Add(_dsetting);
                    }
                }
            }

            return _returnValue;
        }

        /// <summary>
        /// Builds a new object on each call, so callers may change the result freely. Ids 0 to 9
        /// match SupportedIds. Each entry colors both lines and surfaces with zero transparency,
        /// and Halftone stays at its default false.
        /// </summary>
        internal static SpoolColorSettings GetDefaultSettings()
        {
            return new SpoolColorSettings()
            {
                Settings = new List<SpoolColorSetting>()
            {
                new SpoolColorSetting()
                {
                    SpoolId=0,
                    R=122,
                    G=94,
                    B=20,
                    ColorSurfaces = true,
                    ColorLines = true,
                    SurfaceTransparencyPercent = 0
                },
                new SpoolColorSetting()
                {
                    SpoolId=1,
                    R=37,
                    G=151,
                    B=125,
                        ColorSurfaces = true,
                    ColorLines = true,
                    SurfaceTransparencyPercent = 0
                },
                new SpoolColorSetting()
                {
                    SpoolId=2,
                    R=133,
                    G=47,
                    B=146,
                                ColorSurfaces = true,
                    ColorLines = true,
                    SurfaceTransparencyPercent = 0
                },
                new SpoolColorSetting()
                {
                    SpoolId=3,
                    R=208,
                    G=126,
                    B=40,
                                ColorSurfaces = true,
                    ColorLines = true,
                    SurfaceTransparencyPercent = 0
                },
                new SpoolColorSetting()
                {
                    SpoolId=4,
                    R=173,
                    G=48,
                    B=92,
                                ColorSurfaces = true,
                    ColorLines = true,
                    SurfaceTransparencyPercent = 0
                },
                new SpoolColorSetting()
                {
                    SpoolId=5,
                    R=25,
                    G=148,
                    B=216,
                                ColorSurfaces = true,
                    ColorLines = true,
                    SurfaceTransparencyPercent = 0
                },
                new SpoolColorSetting()
                {
                    SpoolId=6,
                    R=46,
                    G=164,
                    B=41,
                                ColorSurfaces = true,
                    ColorLines = true,
                    SurfaceTransparencyPercent = 0
                },
                new SpoolColorSetting()
                {
                    SpoolId=7,
                    R=63,
                    G=71,
                    B=170,
                                ColorSurfaces = true,
                    ColorLines = true,
                    SurfaceTransparencyPercent = 0
                },
                new SpoolColorSetting()
                {
                    SpoolId=8,
                    R=128,
                    G=0,
                    B=1,
                                ColorSurfaces = true,
                    ColorLines = true,
                    SurfaceTransparencyPercent = 0
                },
                new SpoolColorSetting()
                {
                    SpoolId=9,
                    R=186,
                    G=171,
                    B=26,
                                ColorSurfaces = true,
                    ColorLines = true,
                    SurfaceTransparencyPercent = 0
                }
            }
            };
        }
    }
    #endregion
}
