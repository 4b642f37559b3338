namespace Common.IO
{
   /// <summary>
   /// Data received from a connection, handed to IProtocol.Receive.
   /// </summary>
   public class ReceivedData
   {
      public ReceivedData(string connectionInfo, string data)
      {
         ConnectionInfo = connectionInfo;
         Data = data;
      }

      public string ConnectionInfo { get; }

      public string Data { get; }
   }
}
