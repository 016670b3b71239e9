/*
 * Holds two input checks. EndDateValidation mirrors the start-date rule by rejecting an end date
 * before StartDate. MinValValidation accepts a blank entry, or an integer within LowerBound to
 * UpperBound that does not exceed Max.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace CommonControlsLibrary.ValidationRules
{
    public class EndDateValidation : ValidationRule
    {
        public DateTime? StartDate { get; set; }

        public override ValidationResult Validate(object value, CultureInfo ultureInfo)
        {
            try
            {
                DateTime endDate = value == null ? DateTime.MinValue : DateTime.Parse(value.ToString());

                if (endDate == DateTime.MinValue)
                {
                    return new ValidationResult(true, null);
                }

                if (StartDate == null || StartDate == DateTime.MinValue)
                {
                    return new ValidationResult(true, null);
                }

                // Both sides are cut to their dates, so an end on the same day as a StartDate
                // with a time of day, such as 5 March 09:00, is accepted.
                if (endDate.Date < StartDate.Value.Date)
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
            return new ValidationResult(false, "End date must be greater than start date");
        }

        private ValidationResult GetError()
        {
            return new ValidationResult(false, "Invalid date format");
        }
    }

    public class MinValValidation : ValidationRule
    {
        public int? Max { get; set; }
        public int? LowerBound { get; set; }
        public int? UpperBound { get; set; }

        public override ValidationResult Validate(object value, CultureInfo ultureInfo)
        {
            try
            {
                // A null value counts as blank. FormatException and OverflowException, raised for
                // numbers too large for int, are caught below and return the range error.
                if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                {
                    return new ValidationResult(true, null);
                }

                int num = int.Parse(value.ToString());
                // If either bound is null, the lifted comparison is false and every number gets
                // the range error. With bounds 1 and 10 and Max 5, 12 fails the range, 7 gets the
                // Max message, and 5 passes.
                if (!(num >= LowerBound && num <= UpperBound))
                {
                    return GetError();
                }

                if (Max == null)
                {
                    return new ValidationResult(true, null);
                }

                if (num > Max)
                {
                    return GetMinValueError();
                }
            }
            catch (FormatException)
            {
                return GetError();
            }
            catch (OverflowException)
            {
                return GetError();
            }
            return new ValidationResult(true, null);
        }

        private ValidationResult GetMinValueError()
        {
            return new ValidationResult(false, string.Format("Value must be less than {0}", Max));
        }

        private ValidationResult GetError()
        {
            return new ValidationResult(false, string.Format("Invalid value, valid (numerical) range is {0} to {1}", LowerBound, UpperBound));
        }
    }
}
