/*
 * Represents one entry in a list of settings files: either a real file path or one of three fixed
 * entries for always ask, create new and open existing. The constructor derives a short Name from
 * the path. The border, glyph, brushes and edit-button flag are chosen by comparing FullPath or
 * Name with the fixed strings. Equality depends on FullPath alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace CydeVio.UserControls.ViewModels
{
    public class SettingsPath_View : BradeLia.ViewModels.IViewModel, IEqualityComparer<SettingsPath_View>
    {
        public string FullPath { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Checks the file system on every read.
        /// </summary>
        public bool Exists => System.IO.File.Exists(FullPath);
        public bool AskEveryTime => FullPath == AlwaysAsk;

        public static string AlwaysAsk { get => "<Always Ask>"; }
        public static string CreateNew { get => " Create New . . ."; }
        public static string OpenExisting { get => " Open Existing . . ."; }

        /// <summary>
        /// Only action entries get a border: open existing gets "1,0,1,2", create new gets
        /// "1,1,1,0", and every other entry gets "0".
        /// </summary>
        public string BorderThickness
        {
            get
            {
                if (IsActionColumn && FullPath == OpenExisting)
                    return "1,0,1,2";
                else if (IsActionColumn)
                    return "1,1,1,0";
                return "0";
            }
        }

        public string Glyph
        {
            get
            {
                if (FullPath == AlwaysAsk)
                    return "";
                else if (FullPath == OpenExisting)
                    return "\uE8DA"; 
                else if (FullPath == CreateNew)
                    return "\xE710";
                return "\uE70F";
            }
        }

        /// <summary>
        /// Only a real path whose file is missing is shown in dark goldenrod. Action entries, the
        /// always-ask entry and existing files are shown in black.
        /// </summary>
        public Brush TextForegroundBrush => IsActionColumn ? Brushes.Black 
            : AskEveryTime ? Brushes.Black
            : Exists ? Brushes.Black
            : Brushes.DarkGoldenrod;

        public Brush GlyphForegroundBrush => FullPath == AlwaysAsk ? Brushes.Gray
            : FullPath == CreateNew ? Brushes.Green
            : FullPath == OpenExisting ? Brushes.DarkGoldenrod
            : Brushes.Black;

        /// <summary>
        /// Matches on Name, which equals FullPath for the fixed strings because they contain no
        /// backslash and no ".xml".
        /// </summary>
        public bool IsActionColumn => !string.IsNullOrWhiteSpace(Name) 
            && (Name == CreateNew || Name == OpenExisting);
        public bool HideEditButton => !string.IsNullOrWhiteSpace(Name)
            && (Name == AlwaysAsk || IsActionColumn);

        #region Constructors
        public SettingsPath_View() { }
        public SettingsPath_View(string fullpath)
        {
            // A null or blank path becomes the always-ask entry.
            var fp = (string.IsNullOrWhiteSpace(fullpath)) ?
                                AlwaysAsk
                                : fullpath;
            FullPath = fp;
            // Example: for "C:\Cfg\Walls.XML", ".xml" is found case-insensitively at index 12,
            // leaving "C:\Cfg\Walls", and the last backslash segment gives "Walls". An ".xml" at
            // index 0 is not stripped because the index must be above zero.
            var index = fp.ToLower().IndexOf(".xml");
            var tmpName = index > 0 ? fp.Substring(0, index) : fp;
            Name = tmpName.Split("\\".ToCharArray()[0]).LastOrDefault() ?? tmpName;
        }
        #endregion
        #region IEqualityComparer
        public bool Equals(SettingsPath_View x, SettingsPath_View y)
        {
            // Compares FullPath only, using ordinal, case-sensitive string equality.
            return x.FullPath == y.FullPath;
        }
        public override bool Equals(object obj)
        {
            return obj is SettingsPath_View view
                && FullPath == view.FullPath;
        }
        public int GetHashCode(SettingsPath_View obj)
        {
            // Gives every entry the same hash, so lookups through this comparer are decided by
            // Equals.
            return 0;
        }
        public override int GetHashCode()
        {
            // Hashes only FullPath, consistent with the Equals override.
            return 2018552787 + EqualityComparer<string>.Default.GetHashCode(FullPath);
        }
        #endregion
        /// <summary>
        /// Lets a plain path string be used wherever an entry is expected. Blank strings become the
        /// always-ask entry.
        /// </summary>
        public static implicit operator SettingsPath_View(string fullPath)
        {
            return new SettingsPath_View(fullPath);
        }
    }
}
