/*
 * Factory contract that turns an ICustomTcpClient into an ITcpConnection.
 */
namespace Common.IO.Net
{
   public interface ITcpConnectionFactory
   {
      ITcpConnection Create(ICustomTcpClient client);
   }
}
