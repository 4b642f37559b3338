/*
 * Lists the two link types, RS-232 serial and TCP/IP, each tagged with a display description.
 */
namespace EVTADOR.Communications
{
	public enum CommunicationMethods
	{
		[EnumDescription("RS-232")]
		RS232,
		[EnumDescription("TCP/IP")]
		TCPIP
	}
}
