/*
 * Holds the rod and strut length rounding settings: a flag that turns each one on, and an
 * increment stored as text ending in an inch mark. The integer properties strip the mark and parse
 * what remains. Both increments default to "2\"", which gives RodRounding and StrutRounding of 2.
 */
using System;
using System.Linq;
using Autodesk.Revit.UI;
using System.Windows;
using FormatOption = Autodesk.Revit.DB.FormatOptions;

namespace DirectShapeManagement.Models
{
    [Serializable]
    public class RoundingConfiguration
    {
        #region Fields
        private string _rodLengthRounding = "2\"";
        private string _strutLengthRounding = "2\"";
        #endregion


        #region Properties
        public virtual bool IsRodLengthRounding { get; set; }
        public virtual bool IsStrutLengthRounding { get; set; }
        public virtual string RodLengthRounding
        {
            get => this._rodLengthRounding;
            set => this._rodLengthRounding = AddInchSymbol(value);
        }
        public virtual string StrutLengthRounding
        {
            get => this._strutLengthRounding;
            set => this._strutLengthRounding = AddInchSymbol(value);
        }
        /// <summary>
        /// int.Parse throws FormatException when the text left after removing quotes is not a whole
        /// number, for example "1.5".
        /// </summary>
        public virtual int RodRounding => int.Parse(this._rodLengthRounding.Replace("\"", ""));
        public virtual int StrutRounding => int.Parse(this._strutLengthRounding.Replace("\"", ""));
        #endregion

        #region Method
        /// <summary>
        /// Assigns through the setters, so the copied increments pass through AddInchSymbol again.
        /// They already end in an inch mark, so they stay the same.
        /// </summary>
        public void CopyFrom(RoundingConfiguration configuration)
        {
            this.IsRodLengthRounding = configuration.IsRodLengthRounding;
            this.IsStrutLengthRounding = configuration.IsStrutLengthRounding;
            this.RodLengthRounding = configuration.RodLengthRounding;
            this.StrutLengthRounding = configuration.StrutLengthRounding;
        }

        /// <summary>
        /// Text that is blank, or made only of quotes and spaces, becomes "0". A value not already
        /// ending in an inch mark gets one appended. So "3" becomes "3\"", "\"\"" becomes "0\"",
        /// and "4\"" stays as it is.
        /// </summary>
        private static string AddInchSymbol(string value)
        {
            if (string.IsNullOrEmpty(value.Replace("\"", "").Trim())) 
            { 
                value = "0";
            }

            char inchSymbol = '"';
            if (string.IsNullOrEmpty(value) || value.Last() == inchSymbol)
            {
                return value;
            }

            return $"{value}{inchSymbol}";
        }

        #endregion
    }
}
