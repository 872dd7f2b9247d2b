/*
 * Holds the colour palette as hex strings in static properties, and the themed ones switch on the
 * static DarkMode flag. Derived properties read DarkMode on every access, so a value reflects the
 * flag only when it is read again.
 */
using BradeLia.ViewModels;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace CydeVio
{
    public class Theme : INotifyPropertyChanged
    {
        public static bool DarkMode { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public static string DarkGray => "#5A6067";
        public static string LightGray => "#D3D3D3";
        public static string Black => "#000000";
        public static string White => "#FFFFFF";
        /// <summary>
        /// Background and foreground swap between black and white together, so the foreground is
        /// always the opposite of the background.
        /// </summary>
        public static string BackgroundPrimary => DarkMode ? Black : White;
        public static string ForegroundPrimary => DarkMode ? White : Black;

        public static string PrimaryColor => "#3775f7";
        /// <summary>
        /// Each PrimaryColor_N picks the Darker_N shade in dark mode and Lighter_N otherwise; for
        /// example, PrimaryColor_80 returns "#0A1731" with DarkMode true and "#D7E3FD" with it
        /// false.
        /// </summary>
        public static string PrimaryColor_80 => DarkMode ? PrimaryColor_Darker_80 : PrimaryColor_Lighter_80;
        public static string PrimaryColor_60 => DarkMode ? PrimaryColor_Darker_60 : PrimaryColor_Lighter_60;
        public static string PrimaryColor_40 => DarkMode ? PrimaryColor_Darker_40 : PrimaryColor_Lighter_40;
        public static string PrimaryColor_20 => DarkMode ? PrimaryColor_Darker_20 : PrimaryColor_Lighter_20;
        public static string PrimaryColor_Darker_20 => "#2C5DC5";
        public static string PrimaryColor_Darker_40 => "#214694";
        public static string PrimaryColor_Darker_60 => "#162E62";
        public static string PrimaryColor_Darker_80 => "#0A1731";
        public static string PrimaryColor_Lighter_20 => "#5F90F8";
        public static string PrimaryColor_Lighter_40 => "#87ACFA";
        public static string PrimaryColor_Lighter_60 => "#AFC7FB";
        public static string PrimaryColor_Lighter_80 => "#D7E3FD";
    }
}
