/*
 * A WPF validation rule for a field point row's name. It rejects names that are blank, that
 * contain characters flagged by the name validator, or that match another item's name in the
 * wrapper's item source. A value that is not a binding expression on a FieldPointViewModel passes.
 */
using ObroLix.FieldPoints.PointManager.ViewModels;
using static BradeLia.Net.Utilities.StringValidators;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace ObroLix.FieldPoints.PointManager.UI
{
    public class FieldPointsNameValidation : ValidationRule
    {
        public FieldPointsWrapper Wrapper { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The row is read from the binding expression's data item; any other value gives null,
            // and validation passes.
            object item = (value as BindingExpression)?.DataItem;
            FieldPointViewModel validationInfo = item as FieldPointViewModel;
            if (validationInfo != null)
            {
                if (string.IsNullOrWhiteSpace(validationInfo.Name))
                    return new ValidationResult(false, "Field Point name cannot be empty.");

                if (BradeLiaFabClient_NameValidator.IsInvalid(validationInfo.Name))
                    return new ValidationResult(false, "Field Point name cannot contain invalid characters."+
                        string.Join(" ", BradeLiaFabClient_NameValidator.GetInvalidChars(validationInfo.Name).ToArray()));

                // Items with the same UniqueId are skipped so the row never clashes with itself,
                // and names compare ignoring case, so "FP1" and "fp1" conflict. Only the
                // PointValidationInfo entries in ItemsSource are checked.
                if (Wrapper != null && Wrapper.ItemsSource != null && Wrapper.ItemsSource.OfType<global::FieldPoints.PointManager.PointValidationInfo>().Any(f => !string.Equals(f.UniqueId, validationInfo.UniqueId) && !string.IsNullOrEmpty(f.Name) && !string.IsNullOrEmpty(validationInfo.Name) && string.Equals(f.Name, validationInfo.Name, System.StringComparison.OrdinalIgnoreCase)))
                {
                    return new ValidationResult(false, "Field Point name should be unique.");
                }                
            }

            return new ValidationResult(true, null);
        }
    }
}
