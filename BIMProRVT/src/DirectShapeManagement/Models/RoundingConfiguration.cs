/*
 * Holds rod and strut length rounding switches and steps, keeping each step as inch text that ends
 * in a quote and exposing it as a whole number.
 */
using System;
using System.Linq;

namespace DirectShapeManagement.Models
{
    [Serializable()]
    public class RoundingConfiguration
    {
        /// <summary>
        /// Both steps start at two inches.
        /// </summary>
        private string _rodLengthRounding = "2\"";
        private string _strutLengthRounding = "2\"";
        public virtual bool IsRodLengthRounding { get; set; }
        public virtual bool IsStrutLengthRounding { get; set; }
        public virtual string RodLengthRounding
        {
            get { return _rodLengthRounding; }
            set { _rodLengthRounding = AddInchSymbol(value); }
        }
        public virtual string StrutLengthRounding
        {
            get { return _strutLengthRounding; }
            set { _strutLengthRounding = AddInchSymbol(value); }
        }

        public virtual int RodRounding
        {
            // Strips the quotes and parses, so "2"" gives 2; a step that is not a whole number,
            // such as 1.5", makes Int32.Parse throw.
            get { return Int32.Parse(_rodLengthRounding.Replace("\"", "")); }
        }

        public virtual int StrutRounding
        {
            get { return Int32.Parse(_strutLengthRounding.Replace("\"", "")); }
        }

        public void CopyFrom(RoundingConfiguration configuration)
        {
            IsRodLengthRounding = configuration.IsRodLengthRounding;
            IsStrutLengthRounding = configuration.IsStrutLengthRounding;
            // Goes through the setters, so the copied steps are normalised again.
            RodLengthRounding = configuration.RodLengthRounding;
            StrutLengthRounding = configuration.StrutLengthRounding;
        }

        private static string AddInchSymbol(string value)
        {
            // Blank or quote-only input becomes "0"; for example "3" becomes "3"", "" becomes
            // "0"", and "4"" is kept as it is.
            if (string.IsNullOrEmpty(value.Replace("\"", "").Trim())) { value = "0"; }
            var quote = '\"';
            if (string.IsNullOrEmpty(value) || value.Last() == quote) { return value; }
            return value + quote;
        }
    }
}
