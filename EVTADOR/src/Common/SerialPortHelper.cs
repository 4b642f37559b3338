/*
 * Creates SerialPort objects without opening them; each shorter Create overload fills in its
 * missing settings with defaults (COM1, 115200 baud, no parity, 8 data bits, one stop bit) and
 * forwards to the five-argument overload.
 */
using System.IO.Ports;
using EVTADOR.Common;

namespace EVTADOR.Common
{
	public class SerialPortHelper : ISerialPortHelper
	{
		public SerialPort Create()
		{
			return Create("COM1", 115200, Parity.None, 8, StopBits.One);
		}

		public SerialPort Create(string portName)
		{
			return Create(portName, 115200, Parity.None, 8, StopBits.One);
		}

		public SerialPort Create(string portName, int baudRate)
		{
			return Create(portName, baudRate, Parity.None, 8, StopBits.One);
		}

		public SerialPort Create(string portName, int baudRate, Parity parity)
		{
			return Create(portName, baudRate, parity, 8, StopBits.One);
		}

		public SerialPort Create(string portName, int baudRate, Parity parity, int dataBits)
		{
			return Create(portName, baudRate, parity, dataBits, StopBits.One);
		}

		/// <summary>
		/// Only constructs the port; opening and disposing of it are left to the caller.
		/// </summary>
		public SerialPort Create(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
		{
			return new SerialPort(portName, baudRate, parity, dataBits, stopBits);
		}

		public string[] GetPortNames()
		{
			// Returns the port names the system reports; the array can be empty.
			return SerialPort.GetPortNames();
		}

		/// <summary>
		/// -1 is the value the SerialPort class uses to mean an infinite read or write timeout.
		/// </summary>
		public int InfiniteTimeout => -1;
	}
}
