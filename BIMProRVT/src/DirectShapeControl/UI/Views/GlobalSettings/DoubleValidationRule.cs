/*
 * WPF validation rule that passes input only when it parses as a double and returns a fixed error
 * message otherwise.
 */
using System.Globalization;
using System.Windows.Controls;

namespace DirectShapeControl.UI.Views.GlobalSettings
{
    public class DoubleValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
           
            // A non-string value becomes null and fails to parse, so it is rejected.
            if(double.TryParse(value as string, out _))
            {
                return ValidationResult.ValidResult;
            }
            else
            {
                return new ValidationResult(false, "Value must be a number.");
            }
        }
    }
}
