using System;
using System.Linq;

namespace Sollavo.Util.Extensions
{
    public static class TypeExtensions
    {
        private const int FLOAT_PRECISION_DIGITS = 7;

        /// <summary>
        /// Returns the number of digits a given integer has.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int NumOfDigits(this int value)
        {
            // Log10 of zero is negative infinity, so zero is handled separately.
            if (value == 0)
            {
                return 1;
            }
            // The sign is ignored: -345 gives floor(log10 345 + 1) = floor(3.54) = 3.
            return (int)Math.Floor(Math.Log10(Math.Abs(value)) + 1);
        }

        /// <summary>
        /// Returns a value indicating whether or not a reference value is between 2 other values.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="inclusive"></param>
        /// <returns></returns>
        public static bool Between<T>(this T source, T a, T b, bool inclusive = true) where T : IComparable<T>
        {
            // If we're excluding values at the border cases.
            if (!inclusive)
            {
                // The bounds are not swapped, so a must be the lower one, or no value lies between
                // them.
                return source.CompareTo(a) > 0 && source.CompareTo(b) < 0;
            }
            return source.CompareTo(a) >= 0 && source.CompareTo(b) <= 0;
        }

        /// <summary>
        /// Returns a 'System.Float' value truncated to a specified mantissa length.
        /// </summary>
        /// <param name="value">Value to truncate</param>
        /// <param name="digits">Length of the mantissa</param>
        /// <returns>Truncated value of the 'System.Float' type</returns>
        public static float Truncate(this float value, int digits)
        {
            if (digits < 0)
            {
                return value;
            }
            // Cuts toward zero. For example, 3.14159 with 2 digits becomes 314.159, then 314, then
            // 3.14. Negative digits return the value unchanged.
            double powered = Math.Pow(10, digits);
            return (float)(Math.Truncate(powered * value) / powered);
        }

        /// <summary>
        /// Returns the number of decimals allocated to the decimals of the float. I.E. 123.456789123 => 4 decimals..
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetDecimalDigits(this float value)
        {
            // Assumes 7 significant float digits: 123.45 has 3 integral digits, which leaves 4
            // decimals. 7 or more integral digits leave none.
            int integralDigits = NumOfDigits((int)value.Truncate(0));
            if (integralDigits >= FLOAT_PRECISION_DIGITS)
            {
                return 0;
            }
            return FLOAT_PRECISION_DIGITS - integralDigits;
        }

        /// <summary>
        /// Returns the digit value from a float type given a specified mantissa length.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static float Round(this float value, int digits)
        {
            if (digits < 0)
            {
                return value;
            }
            // Math.Round rounds to even in double, so 2.5 with 0 digits gives 2. More than 15
            // digits throws.
            return (float)Math.Round(value, digits);
        }
    }
}
