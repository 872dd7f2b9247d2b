using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using static BradeLia.Net.Utilities.StringValidators;

namespace ObroLix.Annotation.UI
{
    /// <summary>
    /// Validator to use with XAML. Will check that Rule Name isn't empty and doesn't contain invalid characters
    /// </summary>
    public class RuleNameValidation : ValidationRule
    {
        #region Methods

        /// <inheritdoc/>
        /// <summary>
        /// Simple validation to check that rule name is not empty and doesn't contain invalid characters
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Null is not a string, so null and non-string values both get the "empty" message.
            if (!(value is string text))
            {
                return new ValidationResult(false, $"Rule Name cannot be empty");
            }

            // Catches "". Whitespace-only names pass here and are left to the name validator.
            if (string.IsNullOrEmpty(text))
            {
                return new ValidationResult(false, $"Rule Name cannot be empty");
            }

            // Exactly 60 characters is still accepted.
            if (text.Length > 60)
            {
                return new ValidationResult(false, 
                    $"Rule Name cannot exceed 60 characters");
            }

            if (BradeLiaFabClient_NameValidator.IsInvalid(text))
            {
                // Lists each offending character, separated by spaces.
                return new ValidationResult(false, $"Cannot contain invalid characters " +
                    $"{string.Join(" ", BradeLiaFabClient_NameValidator.GetInvalidChars(text))}");
            }

            return new ValidationResult(true, null);
        }

        #endregion
    }
}
