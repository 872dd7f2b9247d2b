/*
 * Saved settings for hanger renumbering: the name prefix, the next number to assign and the sort
 * direction, plus UI-facing properties that flag an invalid prefix. Setting Prefix re-runs
 * validation, which shows or hides the error text.
 */
using BradeLia.XMLSettings;
using System.ComponentModel;
using System.Windows;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    public class ReNumberSettings : BradeLia.ViewModels.IViewModel, ISettingsXML
    {
        #region ViewModels
        public string Prefix { get => Get<string>(); set { SetNotify(value); UpdateErrorMessage(); } }
        public int StartingNumber { get => Get<int>(); set => SetNotify(value); }
        /// <summary>
        /// Starts Hidden and changes only through UpdateErrorMessage or a direct set.
        /// </summary>
        public Visibility ErrorTextVisibility { get => Get(Visibility.Hidden); set => SetNotify(value); }
        public string ErrorText => "Prefix contains invalid character(s).";

        /// <summary>
        /// Defaults to LeftToRight until set; None maps to a zero direction vector in
        /// ReNumberDataModel.
        /// </summary>
        public Direction SelectedDirection { get => Get(Direction.LeftToRight); set => SetNotify(value); }
        public BRADELIA_Version SettingsVersion { get; set; }

        #endregion
        #region Internal Methods
        /// <summary>
        /// Reads the current Prefix through ContainsInvalidChar, so it must run after the new value
        /// is stored, as the Prefix setter does.
        /// </summary>
        internal void UpdateErrorMessage()
        {
            if (ContainsInvalidChar)
            {
                ErrorTextVisibility = Visibility.Visible;
            }
            else
            {
                ErrorTextVisibility = Visibility.Hidden;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// A null or empty prefix counts as valid; otherwise the fabrication name validator
        /// decides.
        /// </summary>
        private bool ContainsInvalidChar => !string.IsNullOrEmpty(Prefix) && BradeLia.Net.Utilities.StringValidators.BradeLiaFabClient_NameValidator.IsInvalid(Prefix);
        #endregion
        /// <summary>
        /// ReNumberDataModel.Direction switches on these member names; each Description attribute
        /// holds separate display text.
        /// </summary>
        public enum Direction
        {
            [Description("<None>")]
            None,
            [Description("Top Left")]
            LeftToRight,
            [Description("Top")]
            TopLeftToBottomRight,
            [Description("Top Right")]
            TopToBottom,
            [Description("Left")]
            TopRightToBottomLeft,
            [Description("Right")]
            RightToLeft,
            [Description("Bottom Left")]
            BottomRightToTopLeft,
            [Description("Bottom")]
            BottomToTop,
            [Description("Bottom Right")]
            BottomLeftToTopRight
        }
    }
}
