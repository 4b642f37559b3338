/*
 * Serial connection contract that opens with a success flag, sends strings and closes.
 */
namespace Common.IO.Serial
{
   public interface ISerialConnection
   {
      void Close();

      bool Open();

      void SendData(string data);
   }
}
