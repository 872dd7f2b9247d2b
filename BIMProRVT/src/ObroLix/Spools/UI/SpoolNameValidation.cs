/*
 * A WPF validation rule for spool names. It rejects an empty value, a value over 30 characters, or
 * one with characters the fab-client name validator flags, listing those characters separated by
 * spaces. The checks run in that order and only the first failure is reported.
 */
using System.Windows.Controls;
using System.Globalization;
using BradeLia.Net.Utilities;

namespace ObroLix.Spools.UI {
    public class SpoolNameValidation : ValidationRule {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            // A non-string value becomes null through the cast and is reported as empty.
            string sValue = value as string;

            if (string.IsNullOrEmpty(sValue))
                return new ValidationResult(false, $"Spool Name cannot be empty");
            else if (sValue.Length > 30)
                return new ValidationResult(false, $"Spool Name cannot exceed 30 characters");
            else if (StringValidators.BradeLiaFabClient_NameValidator.IsInvalid(sValue)) {
                var invalidChars = StringValidators.BradeLiaFabClient_NameValidator.GetInvalidChars(sValue);
                return new ValidationResult(false, $"Cannot contain invalid characters {string.Join(" ", invalidChars)}");
            }

            return new ValidationResult(true, null);
        }
    }
}
