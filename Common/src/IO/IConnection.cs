/*
 * Connection contract that opens with a success flag, sends string data and closes.
 */
namespace Common.IO
{
   public interface IConnection
   {
      void Close();

      bool Open();

      void SendData(string data);
   }
}
