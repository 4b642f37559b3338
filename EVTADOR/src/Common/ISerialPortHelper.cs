/*
 * Builds SerialPort objects from parameter lists of growing length, lists the available port names
 * and exposes the value used as an infinite timeout.
 */
using System.IO.Ports;

namespace EVTADOR.Common
{
	public interface ISerialPortHelper
	{
		SerialPort Create();
		SerialPort Create(string portName);
		SerialPort Create(string portName, int baudRate);
		SerialPort Create(string portName, int baudRate, Parity parity);
		SerialPort Create(string portName, int baudRate, Parity parity, int dataBits);
		SerialPort Create(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits);

		string[] GetPortNames();
		int InfiniteTimeout { get; }
	}
}
