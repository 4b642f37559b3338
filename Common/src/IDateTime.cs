/*
 * Clock abstraction that supplies the current local time, the UTC time and today's date.
 */
using System;

namespace Common
{
   public interface IDateTime
   {
      DateTime Now { get; }

      DateTime UtcNow { get; }

      DateTime Today { get; }
   }
}
