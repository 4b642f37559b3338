/*
 * Factory contract that creates a serial connection for a given name.
 */
namespace Common.IO.Serial
{
   public interface ISerialConnectionFactory
   {
      ISerialConnection Create(string name);
   }
}
