/*
 * Validates WPF binding input as an integer. Null or blank input passes. Text that int.Parse
 * rejects, or a number outside LowerBound to UpperBound, fails with the range message from
 * GetError. A number inside the range but below Min fails with the message from GetMaxValueError.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace CommonControlsLibrary.ValidationRules
{
    public class MinMaxValidation : ValidationRule
    {
        public int? Min { get; set; }
        public int? LowerBound { get; set; }
        public int? UpperBound { get; set; }
        
        public override ValidationResult Validate(object value, CultureInfo ultureInfo)
        {
            try
            {
                if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                {
                    return new ValidationResult(true, null);
                }

                int convertedValue = int.Parse(value.ToString());
                // A comparison against a null bound is false, so unless both LowerBound and
                // UpperBound are set, every non-blank value goes to GetError. Both bounds are
                // inclusive: with 0 to 10, the value 10 passes.
                if ((convertedValue >= LowerBound) && (convertedValue <= UpperBound))
                {
                    if (!Min.HasValue)
                    {
                        return new ValidationResult(true, null);
                    }

                    // Min is checked only after the range check passes. With Min 5, the value 5
                    // passes and 4 fails.
                    if (convertedValue < Min)
                    {
                        return GetMaxValueError();
                    }

                    return new ValidationResult(true, null);
                }
                else
                {
                    return GetError();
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
        }

        private ValidationResult GetMaxValueError()
        {
            return new ValidationResult(false, string.Format("Value must be greater than {0}", Min));
        }

        private ValidationResult GetError()
        {
            return new ValidationResult(false, string.Format("Invalid value, valid (numerical) range is {0} to {1}", LowerBound, UpperBound));
        }
    }
}
