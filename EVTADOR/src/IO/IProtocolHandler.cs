/*
 * Turns a request string plus a connection description into a reply string.
 */
namespace EVTADOR.IO
{
	public interface IProtocolHandler
	{
		string ProcessMessage(string connectionInfo, string request);
	}
}
