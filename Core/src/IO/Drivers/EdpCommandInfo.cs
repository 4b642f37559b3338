/*
 * Carries a command string, a command type and a response timeout together as plain settable
 * properties.
 */
using System;
using Core.Model;

namespace Core.IO.Drivers
{
   public class EdpCommandInfo
   {
      #region - Constructors -

      /// <summary>
      /// Sets nothing, so CommandString starts null and ResponseTimeout starts at zero until
      /// assigned.
      /// </summary>
      public EdpCommandInfo()
      {
      }

      #endregion

      #region - Public Properties -

      public String CommandString { get; set; }

      public CommandType CommandType { get; set; }

      public TimeSpan ResponseTimeout { get; set; }

      #endregion
   }
}
