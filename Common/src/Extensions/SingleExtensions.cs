/*
 * Extension checks for floats. IsZero is true only for exact zero, since float.Epsilon is the
 * smallest positive float. IsGreaterThan compares strictly, so NaN gives false.
 */
using System;

namespace Common.Extensions
{
   public static class SingleExtensions
   {
      public static bool IsZero(this float value)
      {
         return Math.Abs(value - 0.0f) < float.Epsilon;
      }

      public static bool IsGreaterThan(this float value, float lessThanValue)
      {
         return lessThanValue < value;
      }
   }
}
