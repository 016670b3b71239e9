/*
 * Accepts a start date unless it falls after the EndDate property. A MinValue start, or an unset
 * or MinValue EndDate, always passes, and text that cannot be parsed fails with a format message.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace CommonControlsLibrary.ValidationRules
{
    public class StartDateValidation : ValidationRule
    {
        public DateTime? EndDate { get; set; }

        public override ValidationResult Validate(object value, CultureInfo ultureInfo)
        {
            try
            {
                // Parses with the thread's current culture, not the culture argument; only
                // FormatException is turned into a result.
                DateTime startDate = value == null ? DateTime.MinValue : DateTime.Parse(value.ToString());

                if (startDate == DateTime.MinValue)
                {
                    return new ValidationResult(true, null);
                }
                if (EndDate == null || EndDate == DateTime.MinValue)
                {
                    return new ValidationResult(true, null);
                }
                // Only the start is cut to its date, so equal days pass: a start of 5 March 14:00
                // becomes midnight, which is not after an EndDate of 5 March midnight.
                if (startDate.Date > EndDate)
                {
                    return GetMinValueError();
                }


            }
            catch (FormatException)
            {
                return GetError();
            }
            return new ValidationResult(true, null);
        }

        private ValidationResult GetMinValueError()
        {
            return new ValidationResult(false, "Start date must be less than end date");
        }
        private ValidationResult GetError()
        {
            return new ValidationResult(false, "Invalid date format");
        }
    }
}
