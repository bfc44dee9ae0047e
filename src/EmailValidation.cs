/*
 * Validation rule that accepts null, empty or non-string values and otherwise checks the text
 * against an email pattern, failing with a message on mismatch.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace GrapeCity.Bootstrapper
{
    public class EmailValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (!string.IsNullOrEmpty(value as string))
            {
                Regex reg = new Regex(@"^[0-9a-zA-Z]+[\w-\.]*\@[0-9a-zA-Z-]{1,}(\.[0-9a-zA-Z-]{1,}){0,}\.[a-zA-Z]{1,}$");
                if (!reg.IsMatch(value as string))
                {
                    return new ValidationResult(false, "Please input correct email address");
                }
            }
            return ValidationResult.ValidResult;
        }
    }
}
