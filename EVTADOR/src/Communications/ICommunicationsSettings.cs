/*
 * Holds the settings for an indicator link: serial fields (CommPort, BaudRate, DataBits, Parity,
 * StopBits) and TCP fields (IpAddress, TcpPort), alongside CommMethod, which chooses RS-232 or
 * TCP/IP.
 */
using System.ComponentModel.DataAnnotations;
using System.IO.Ports;
using EVTADOR.Data.Entities.Base;
using EVTADOR.Settings;

namespace EVTADOR.Communications
{
	public interface ICommunicationsSettings : ISettingsBase
	{
		#region Properties

		int BaudRate { get; set; }
		CommunicationMethods CommMethod { get; set; }
		string CommPort { get; set; }
		int DataBits { get; set; }

		string IpAddress { get; set; }

		Parity Parity { get; set; }
		StopBits StopBits { get; set; }
		int TcpPort { get; set; }

		#endregion
	}
}
