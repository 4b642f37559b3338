/*
 * Lists the transports a connection can use, serial or TCP/IP, each with a display description.
 */
using Core.Common;

namespace Core.Communications
{
    public enum CommunicationMethods
    {
        [EnumDescription("Serial Port")] Serial,
        [EnumDescription("TCP/IP")] TCPIP
    }
}
