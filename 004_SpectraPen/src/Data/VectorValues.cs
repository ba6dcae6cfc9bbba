/*
 * Holds a sampled curve as X and Y arrays and reads values from it in three ways: exact lookup,
 * linear interpolation between neighbouring samples, and a trapezoid integral between two X
 * values. The searches assume X rises from index 0, and interpolation works only strictly inside
 * the first and last X. Static helpers cut a number to a given number of decimals and count the
 * decimals in a number's text.
 */
using SpectraPen.Data.ExportClasses;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SpectraPen.Data
{
    public class VectorValues
    {
        /// <summary>
        /// Index i of ValuesX and ValuesY together form one sample, so both arrays need the same
        /// length.
        /// </summary>
        public double[] ValuesX { get; set; }
        public double[] ValuesY { get; set; }

        public VectorValues(double[] X, double[] Y)
        {
            ValuesX = X;
            ValuesY = Y;
        }

        public double FindYValue(double xValue)
        {
            var result = double.NaN;
            var intResult = int.MaxValue;

            // The scan does not stop at a match, so with repeated X values the last one wins. With
            // no match the value is interpolated, which gives NaN at or beyond either end.
            for (int i = 0; i < ValuesX.Length; i++)
            {
                if (ValuesX[i] == xValue)
                    intResult = i;
            }

            if (int.MaxValue == intResult)
                result = Interpolation(xValue);
            else
                result = ValuesY[intResult];

            return result;
        }

        public double FindYValueRounded(double xValue)
        {
            var result = double.NaN;
            var intResult = int.MaxValue;

            for (int i = 0; i < ValuesX.Length; i++)
            {
                // Each X is rounded before the comparison, so the caller passes the already
                // rounded x.
                if (ExportExtension.RoundToOneDecimal(ValuesX[i]) == xValue)
                    intResult = i;
            }

            if (int.MaxValue == intResult)
                result = Interpolation(xValue);
            else
                result = ValuesY[intResult];

            return result;
        }

        public double Interpolation(double xValue)
        {
            var result = double.NaN;

            // Endpoints are excluded: an x equal to the first or last X yields NaN even though it
            // is a sample.
            if (CheckXValue(xValue))
            {
                var index = GetXValueIndex(xValue);
                result = LinearInterpolation(xValue, index);
            }

            return result;
        }

        public Tuple<double, int> InterpolationWithIndex(double xValue)
        {
            // There is no range check. For an x outside the open range the index is int.MaxValue,
            // and the array access in LinearInterpolation throws.
            var index = GetXValueIndex(xValue);

            return new Tuple<double, int>(LinearInterpolation(xValue, index), index);
        }

        private double LinearInterpolation(double xValue, int xValueIndex)
        {
            // Draws a straight line through samples i and i+1. For example, X 400 and 410 with Y
            // 1.0 and 2.0 give m = 0.1, and x = 405 gives 1.0 + 0.1 * 5 = 1.5.
            var m = (ValuesY[xValueIndex + 1] - ValuesY[xValueIndex]) /
                (ValuesX[xValueIndex + 1] - ValuesX[xValueIndex]);

            return ValuesY[xValueIndex] + (m * (xValue - ValuesX[xValueIndex]));
        }

        public int GetXValueIndex(double xValue)
        {
            var xValueIndex = int.MaxValue;

            if (CheckXValue(xValue))
            {
                // Keeps the last index whose X is below x and stops at the first X that is not.
                // For X 400, 410, 420, an x of 415 gives 1. An x of 410 gives 0, whose segment
                // ends at 410 and so yields Y[1].
                for (int i = 0; i < ValuesX.Length; i++)
                {
                    if (xValue > ValuesX[i])
                        xValueIndex = i;
                    else
                        break;
                }
            }

            return xValueIndex;
        }

        private bool CheckXValue(double xValue)
        {
            // Both comparisons are strict, so the endpoints themselves fail.
            return ValuesX[0] < xValue && ValuesX[ValuesX.Length - 1] > xValue;
        }

        /// <summary>
        /// Truncs the number
        /// </summary>
        /// <param name="countDecimal"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public static double TruncNumber(int countDecimal, double number)
        {
            // The invariant culture fixes "." as the separator used to split. For example, 3.14159
            // with four decimals splits into "3" and "14159" and is rebuilt as 3.1415, cut rather
            // than rounded.
            string sNumber = number.ToString(CultureInfo.InvariantCulture.NumberFormat);
            char separator = Convert.ToChar(CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
            string[] parts = sNumber.Split(separator);

            if (sNumber.Contains("E") || sNumber.Contains("e"))
            {
                // For exponent text the mantissa is formatted to countDecimal decimals, which
                // rounds instead of cutting, and the result is parsed back in the current culture.
                return Convert.ToDouble(number.ToString($"E{countDecimal}"));
            }
            else
            {
                if (parts.Count() > 1 && parts[1].Length > countDecimal)
                {
                    sNumber = parts[1].Remove(countDecimal, parts[1].Count() - countDecimal);
                    return Convert.ToDouble($"{parts[0]}{separator}{sNumber}", CultureInfo.InvariantCulture.NumberFormat);
                }

                // A number with countDecimal or fewer decimals comes back unchanged.
                return number;
            }
        }

        /// <summary>
        /// This function calculates the integral of the curve between two absolute x values. Calculation works like the excel addon
        /// Simplex
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public double ContentCurve(double from, double to)
        {
            double calc = 0.0;
            //Find list index from x-value from
            var indexFrom = this.InterpolationWithIndex(from);

            if (indexFrom == null)
                return 0.0;

            var indexFromIndex = indexFrom.Item2;
            //find element in value list
            var valueFromIndex = indexFrom.Item2 + 1;

            var valueFrom = from;
            var yValueFrom = indexFrom.Item1;

            //Find list index from x-value to
            var indexTo = this.InterpolationWithIndex(to);

            if (indexTo == null)
                return 0.0;

            var indexToIndex = indexTo.Item2;
            //find element in value list
            var valueToIndex = indexTo.Item2 - 1;

            var valueTo = to;
            var yValueTo = indexTo.Item1;

            //main calculation
            double valueTmp = 0;

            //Between Points
            for (int i = valueFromIndex; i < indexToIndex; i++)
            {
                valueTmp = (this.ValuesY[i] + this.ValuesY[i + 1]) * 0.5;
                calc += valueTmp * (this.ValuesX[i + 1] - this.ValuesX[i]);
            }

            //Start
            valueTmp = (yValueFrom + this.ValuesY[valueFromIndex]) * 0.5;
            calc += (valueTmp * (this.ValuesX[valueFromIndex] - valueFrom));

            //End
            valueTmp = (this.ValuesY[indexToIndex] + yValueTo) * 0.5;
            calc += (valueTmp * (valueTo - this.ValuesX[indexToIndex]));

            return calc;
        }

        public static int DecimalNumbers(double number)
        {
            // The separator is looked up from the current culture's currency settings, and the
            // digits are counted in the decimal's text. For example, 2.5 gives 1, 3 gives 0 and
            // 0.00001 gives 5.
            var separator = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
            var numberDecimal = Convert.ToDecimal(number);
            var sNumber = numberDecimal.ToString();

            if (sNumber.Contains(separator))
            {
                var splitNumber = sNumber.Split(separator);
                return splitNumber[1].Length;
            }

            return 0;
        }

        public static int DecimalNumbersCount(double number)
        {
            int countDecimal = 0;
            char separator = Convert.ToChar(
                CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);

            // Uses the double's own text, so 0.00001, printed as 1E-05, has no separator and
            // counts 0, where DecimalNumbers gives 5.
            string sNumber = number.ToString();

            if (sNumber.Contains(separator))
                countDecimal = sNumber.Split(separator)[1].Length;

            return countDecimal;
        }

        public bool CheckInterpolationValue(double xvalue, double[] xarray)
        {
            bool result = true;

            // The result is true only when xvalue lies strictly between the first and last element
            // of xarray. For an array running from 400 to 700, both 400 and 700 give false.
            if (xarray[0] >= xvalue)
            {
                result = false;
            }

            if (xarray[xarray.Length - 1] <= xvalue)
            {
                result = false;
            }

            return result;
        }
    }
}
