/*
 * Extension checks for doubles. IsZero is true only for exact zero, since double.Epsilon is the
 * smallest positive double. IsGreaterThan compares strictly, so NaN gives false.
 */
using System;

namespace Common.Extensions
{
   public static class DoubleExtensions
   {
      public static bool IsZero(this double value)
      {
         return Math.Abs(value - 0.0) < double.Epsilon;
      }

      public static bool IsGreaterThan(this double value, double lessThanValue)
      {
         return lessThanValue < value;
      }
   }
}
