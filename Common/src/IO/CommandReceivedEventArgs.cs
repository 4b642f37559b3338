using System;

namespace Common.IO
{
   /// <summary>
   /// A complete command found by IProtocol in the received data.
   /// </summary>
   public class CommandReceivedEventArgs : EventArgs
   {
      public CommandReceivedEventArgs(string connectionInfo, string command)
      {
         ConnectionInfo = connectionInfo;
         Command = command;
      }

      public string ConnectionInfo { get; }

      public string Command { get; }
   }
}
